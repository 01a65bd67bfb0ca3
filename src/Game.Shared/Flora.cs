/*
 * Decides what grows or lies on one cell of ground. ZoneAt turns a height and a biome value into
 * one of eight zones. Pick then walks that zone's candidates for one of three layers, weights each
 * by slope, shade and a patchy noise from Drift, and returns the first kind whose running total
 * passes the caller's pick value. The rule table is built once by Build into a static
 * [zone][layer][candidate] array, and Pick and RulesFor read it. Pack and Unpack fit a kind and
 * its local position into one int, and Ids, Names, Find and Name map kind numbers to text and
 * back.
 */
using System;
using System.Runtime.CompilerServices;

namespace Game.Shared;

/// <summary>
/// One candidate. Chance is its base weight. Flat and Steep are multipliers blended by slope.
/// MaxSteep is a hard slope cap. Shade is signed: above zero favours shade, below zero favours
/// light. Patch is the noise cell size, with 0 turning patches off. Low and High bound the height
/// it accepts.
/// </summary>
public readonly struct FloraRule(
    FloraKind kind,
    float chance,
    float flat = 1f, float steep = 1f, float maxSteep = 0.19f,
    float shade = 0f, float patch = 0f,
    float low = -99f, float high = 999f)
{
    public readonly FloraKind Kind = kind;
    public readonly float Chance = chance;
    public readonly float Flat = flat, Steep = steep, MaxSteep = maxSteep;
    public readonly float Shade = shade, Patch = patch;
    public readonly float Low = low, High = high;
}

/// <summary>
/// Everything that grows or lies on the ground. Three stacked layers, so the heather that
/// belongs in the grass is not meant to sit in the rocks, and the stones that fit every biome
/// are not meant to look the same in all of them. Every weight here is a candidate's
/// probability per cell, and the layers never compete.
/// </summary>
public static class Flora
{
    /// <summary>
    /// Build and Pick index the rule array with (int)zone, so these eight values must stay in step
    /// with the eight slots filled in Build.
    /// </summary>
    public enum Zone { Meadow, Desert, Tundra, Alpine, Beach, Shore, Shallows, Deep }

    public const int Layers = 3;
    public const int MaxPlaced = 500;
    public const int BareCells = 32;

    /// <summary>
    /// The slope cap for rock and for the wet zones. Above 0.34, no rule that uses it can place
    /// anything.
    /// </summary>
    private const float Cliff = 0.34f;

    // [zone][layer][candidate]
    private static readonly FloraRule[][][] Rules = Build();

    public static readonly int[] Grid = [40, 26, 22];

    /// <summary>Smooth value noise between 0 and 1 over cells of the given size, so one kind
    /// gathers in patches.</summary>
    public static float Drift(float x, float z, float size, int seed)
    {
        // Takes the low 16 bits of a lattice-corner hash as a value from 0 to 1, so the same
        // corner and seed always give the same value.
        static float V(int i, int j, int s) => (Hash.H2(i, j, s) & 0xFFFF) / 65535f;
        var fx = x / size;
        var fz = z / size;
        var ix = (int)MathF.Floor(fx);
        var iz = (int)MathF.Floor(fz);
        var ux = fx - ix;
        var uz = fz - iz;
        // Smoothstep fade (3u² - 2u³), which flattens the blend at cell edges so neighbouring
        // cells meet without a crease.
        ux = ux * ux * (3 - 2 * ux);
        uz = uz * uz * (3 - 2 * uz);
        var a = V(ix, iz, seed);
        var b = V(ix + 1, iz, seed);
        var c = V(ix, iz + 1, seed);
        var d = V(ix + 1, iz + 1, seed);
        // Bilinear blend of the four corners, written out. At ux = uz = 0.5 it reduces to (a + b +
        // c + d) / 4.
        return a + (b - a) * ux + (c - a) * uz + (a - b - c + d) * ux * uz;
    }

    /// <summary>The ids of the plants and objects, indexed by kind.</summary>
    public static readonly string[] Ids =
        ["grass", "tall_grass", "dry_grass", "frost_grass", "fern", "clover",
        "flower_yellow", "flower_white", "flower_red", "flower_violet", "flower_blue", "flower_pink",
        "heather", "shrub", "sapling", "reeds", "water_weed", "lily", "scrub", "sage", "desert_bloom",
        "bones", "toadstools", "pebbles", "stone", "flat_stone", "mossy_stone", "standing_stone",
        "twigs", "log", "stump", "ice_shard", "snow_drift", "lichen", "moss", "driftwood", "shells"];

    /// <summary>
    /// Parallel to Ids, index for index. Find reads Names[i] for every i below Ids.Length, so Names
    /// must be at least as long as Ids.
    /// </summary>
    public static readonly string[] Names =
        ["Grass", "Tall Grass", "Dry Grass", "Frost Grass", "Fern", "Clover",
        "Yellow Flowers", "White Flowers", "Red Flowers", "Violet Flowers", "Blue Flowers", "Pink Flowers",
        "Heather", "Shrub", "Sapling", "Reeds", "Water Weed", "Lily Pad", "Dry Scrub", "Sagebrush", "Desert Bloom",
        "Old Bones", "Toadstools", "Pebbles", "Stone", "Flat Stone", "Mossy Stone", "Standing Stone",
        "Twigs", "Fallen Log", "Stump", "Ice Shard", "Snow Drift", "Lichen", "Moss", "Driftwood", "Shells"];

    public static int Count => Ids.Length;

    /// <summary>
    /// Any kind outside the table, including -1 from Pick or Find, reads as the generic "Plant".
    /// </summary>
    public static string Name(int kind) => kind >= 0 && kind < Names.Length ? Names[kind] : "Plant";

    public static int Find(string id)
    {
        if (string.IsNullOrWhiteSpace(id)) return -1;
        // Spaces and hyphens become underscores, so "Tall Grass", "tall-grass" and "tall_grass"
        // all reach the same key.
        var key = id.Trim().Replace(' ', '_').Replace('-', '_');
        for (var i = 0; i < Ids.Length; i++)
        {
            // Matches either the id or the display name with its spaces turned to underscores,
            // ignoring case. The first match wins, and blank or unknown text gives -1.
            if (Ids[i].Equals(key, StringComparison.OrdinalIgnoreCase)
                || Names[i].Replace(' ', '_').Equals(key, StringComparison.OrdinalIgnoreCase)) return i;
        }
        return -1;
    }

    /// <summary>Lily pads lie on the water surface rather than on the ground.</summary>
    public static bool Floats(int kind) => kind == (int)FloraKind.Lily;

    /// <summary>Eight bits of plant, twelve each of local position in steps of 1/64 m:
    /// kind lives in the top byte.</summary>
    public static int Pack(int kind, float lx, float lz) =>
        (kind << 24) | (Math.Clamp((int)(lx * 64), 0, 4095) << 12) | Math.Clamp((int)(lz * 64), 0, 4095);

    /// <summary>
    /// Reverses Pack. The kind is bits 24 to 31, x is bits 12 to 23 and z is bits 0 to 11, each in
    /// 1/64 m steps up to 4095/64 m. Pack(5, 10.5, 3.2) stores 672 and 204, which come back as 10.5
    /// and 3.1875. Negative positions are clamped to 0.
    /// </summary>
    public static (int Kind, float LocalX, float LocalZ) Unpack(int packed) =>
        ((packed >> 24) & 0xFF, ((packed >> 12) & 0xFFF) / 64f, (packed & 0xFFF) / 64f);

    /// <summary>
    /// Water bands go by height alone, whatever the biome. Example: h 0.8 with biome 0 is Beach,
    /// but with biome -0.5 it is cold, skips the sand and ends as Tundra.
    /// </summary>
    public static Zone ZoneAt(float h, float biome)
    {
        // Depth bands for the wet, everything up here is the land's own flora.
        if (h < -1.8f) return Zone.Deep;
        if (h < -0.4f) return Zone.Shallows;
        if (h < 0.3f) return Zone.Shore;
        // Biome values between -0.32 and 0.32 are neither warm nor cold, and land that is not
        // alpine falls to Meadow.
        var warm = biome > 0.32f;
        var cold = biome < -0.32f;
        // Low ground that is not cold is sand.
        if (h < 1.2f && !cold) return Zone.Beach;
        // Height above 29 is Alpine before warmth is looked at, so a warm summit is Alpine, not
        // Desert.
        if (h > 29) return Zone.Alpine;
        if (!warm) return cold ? Zone.Tundra : Zone.Meadow;
        return Zone.Desert;
    }

    /// <summary>
    /// Shorthand for the struct constructor with the same defaults, to keep the tables below short.
    /// </summary>
    private static FloraRule R(
        FloraKind kind, float chance,
        float flat = 1f, float steep = 1f, float maxSteep = 0.19f,
        float shade = 0f, float patch = 0f,
        float low = -99f, float high = 999f) => new(kind, chance, flat, steep, maxSteep, shade, patch, low, high);

    /// <summary>The candidates of one layer in one zone.</summary>
    public static FloraRule[] RulesFor(Zone zone, int layer) => Rules[(int)zone][layer];

    /// <summary>
    /// Each zone holds three arrays in layer order: ground cover, undergrowth, then stones and
    /// wood. Pick uses the layer number to choose among them, so the order cannot change without
    /// changing callers.
    /// </summary>
    private static FloraRule[][][] Build()
    {
        // Eight slots, one per Zone value, each filled below.
        var byZone = new FloraRule[8][][];

        // Meadow: the one that has to read as a field, not just have some grass on it.
        byZone[(int)Zone.Meadow] = [
            [ // ground cover
                R(FloraKind.Grass, 0.56f, flat: 1f, steep: 0.75f, shade: -0.35f),
                R(FloraKind.TallGrass, 0.16f, flat: 0.25f, steep: 1.6f, maxSteep: 0.24f, patch: 18),
                R(FloraKind.Clover, 0.10f, steep: 0.2f, maxSteep: 0.10f, shade: -0.6f, patch: 9),
                R(FloraKind.Moss, 0.14f, shade: 1f, patch: 7),
            ],
            [ // undergrowth, and the flowers that belong in it all at once
                R(FloraKind.Fern, 0.14f, shade: 1f, steep: 1.2f, maxSteep: 0.22f),
                R(FloraKind.FlowerYellow, 0.20f, steep: 0.5f, maxSteep: 0.12f, shade: -1f, patch: 13),
                R(FloraKind.FlowerWhite, 0.18f, steep: 0.5f, maxSteep: 0.12f, shade: -0.6f, patch: 16),
                R(FloraKind.FlowerRed, 0.16f, steep: 0.4f, maxSteep: 0.12f, shade: -1f, patch: 21),
                R(FloraKind.FlowerViolet, 0.16f, flat: 0.6f, steep: 1.2f, maxSteep: 0.16f, patch: 17),
                R(FloraKind.FlowerBlue, 0.14f, steep: 0.3f, maxSteep: 0.10f, shade: 0.4f, patch: 12),
                R(FloraKind.FlowerPink, 0.14f, steep: 0.4f, maxSteep: 0.12f, shade: -1f, patch: 25),
                R(FloraKind.Heather, 0.30f, flat: 0f, steep: 1.5f, maxSteep: 0.26f, shade: -0.5f, patch: 15),
                R(FloraKind.Shrub, 0.07f, flat: 0.7f, steep: 1.4f, maxSteep: 0.22f),
                R(FloraKind.Sapling, 0.035f, steep: 0.6f, maxSteep: 0.14f, shade: 0.7f),
                R(FloraKind.Toadstools, 0.05f, shade: 1f),
            ],
            [ // the stones that turn up anywhere, rock and fallen wood
                R(FloraKind.Pebbles, 0.07f, flat: 0.5f, steep: 2.4f, maxSteep: Cliff),
                R(FloraKind.Stone, 0.035f, flat: 0.3f, steep: 3.2f, maxSteep: Cliff),
                R(FloraKind.MossyStone, 0.05f, flat: 0.6f, steep: 2f, maxSteep: 0.28f, shade: 1f),
                R(FloraKind.FlatStone, 0.02f, steep: 1.5f, maxSteep: 0.2f),
                R(FloraKind.Lichen, 0.50f, flat: 0f, maxSteep: Cliff, low: 4f),
                R(FloraKind.Twigs, 0.09f, steep: 0.7f, shade: 1f),
                R(FloraKind.Log, 0.022f, steep: 0.5f, shade: 1f, maxSteep: 0.13f),
                R(FloraKind.Stump, 0.016f, steep: 0.5f, shade: 0.6f, maxSteep: 0.13f),
            ]];

        // Chances here are small. Pick returns -1 whenever the pick value is at or beyond the
        // summed weights, so low chances leave more bare ground.
        byZone[(int)Zone.Desert] = [
            [R(FloraKind.DryGrass, 0.07f, steep: 2.6f, maxSteep: 0.24f, patch: 14)],
            [ // the low scrub is about the only thing that grows here
                R(FloraKind.Sage, 0.05f, flat: 0.5f, steep: 2.8f, maxSteep: 0.24f, patch: 22),
                R(FloraKind.Scrub, 0.06f, steep: 1.8f, maxSteep: 0.24f),
                R(FloraKind.DesertBloom, 0.04f, steep: 0.3f, maxSteep: 0.1f, patch: 11),
            ],
            [ // rock, dry wood and the bones the ground gives up
                R(FloraKind.Pebbles, 0.06f, flat: 0.6f, steep: 2.2f, maxSteep: Cliff),
                R(FloraKind.Stone, 0.03f, flat: 0.4f, steep: 3f, maxSteep: Cliff),
                R(FloraKind.FlatStone, 0.03f, steep: 1f, maxSteep: 0.16f, patch: 19),
                R(FloraKind.Bones, 0.012f, steep: 0.2f, maxSteep: 0.1f),
                R(FloraKind.Twigs, 0.02f, steep: 1f),
            ]];

        // Lichen's 0.45 with flat 0 gives nothing on level ground and grows only as the slope
        // rises toward Cliff.
        byZone[(int)Zone.Tundra] = [
            [
                R(FloraKind.FrostGrass, 0.10f, flat: 0.6f, steep: 2.2f, maxSteep: 0.24f, patch: 12),
                R(FloraKind.SnowDrift, 0.05f, steep: 0.2f, maxSteep: 0.09f, patch: 9),
            ],
            [
                R(FloraKind.Heather, 0.10f, flat: 0.1f, steep: 1.8f, maxSteep: 0.24f, patch: 14),
                R(FloraKind.FlowerWhite, 0.05f, steep: 0.4f, maxSteep: 0.1f, patch: 10),
                R(FloraKind.FlowerBlue, 0.04f, steep: 0.6f, maxSteep: 0.12f, patch: 8),
                R(FloraKind.Shrub, 0.03f, flat: 0.5f, steep: 1.2f, maxSteep: 0.2f, shade: 0.5f),
            ],
            [ // standing stones turn up in the cold lands
                R(FloraKind.Pebbles, 0.06f, flat: 0.5f, steep: 2.2f, maxSteep: Cliff),
                R(FloraKind.Stone, 0.04f, flat: 0.4f, steep: 2.8f, maxSteep: Cliff),
                R(FloraKind.StandingStone, 0.015f, flat: 0.6f, steep: 2f, maxSteep: 0.26f),
                R(FloraKind.IceShard, 0.03f, steep: 1.5f, maxSteep: 0.2f, patch: 10),
                R(FloraKind.Lichen, 0.45f, flat: 0f, maxSteep: Cliff),
                R(FloraKind.Twigs, 0.03f, steep: 1f, shade: 0.6f),
            ]];

        // Low and High split the heights: frost grass stops at 36, heather at 35 and lichen at 38,
        // while ice shards appear only from 33 up.
        byZone[(int)Zone.Alpine] = [
            [
                R(FloraKind.FrostGrass, 0.05f, flat: 0.4f, steep: 1.6f, maxSteep: 0.2f, low: -99f, high: 36f),
                R(FloraKind.SnowDrift, 0.07f, steep: 0.3f, maxSteep: 0.1f),
            ],
            [R(FloraKind.Heather, 0.05f, flat: 0f, steep: 1.2f, maxSteep: 0.22f, low: -99f, high: 35f)],
            [ // just rock, and ice up high
                R(FloraKind.Stone, 0.07f, flat: 0.5f, steep: 2.4f, maxSteep: Cliff),
                R(FloraKind.Pebbles, 0.08f, flat: 0.6f, steep: 2f, maxSteep: Cliff),
                R(FloraKind.StandingStone, 0.03f, flat: 0.6f, steep: 1.6f, maxSteep: 0.28f),
                R(FloraKind.IceShard, 0.04f, steep: 1f, maxSteep: 0.2f, low: 33f),
                R(FloraKind.Lichen, 0.30f, flat: 0f, maxSteep: Cliff, low: -99f, high: 38f),
            ]];

        // Beach undergrowth is one sparse scrub, so most beach cells in that layer stay bare.
        byZone[(int)Zone.Beach] = [
            [R(FloraKind.DryGrass, 0.05f, steep: 2f, maxSteep: 0.2f, patch: 9)],
            [R(FloraKind.Scrub, 0.015f, steep: 1f)],
            [ // shells and broken logs, and stone where the land has some
                R(FloraKind.Shells, 0.05f, steep: 0.5f, maxSteep: 0.12f, patch: 8),
                R(FloraKind.Driftwood, 0.02f, steep: 0.5f, maxSteep: 0.12f),
                R(FloraKind.Pebbles, 0.07f, flat: 0.8f, steep: 2f, maxSteep: Cliff),
                R(FloraKind.Stone, 0.015f, flat: 0.5f, steep: 2.5f, maxSteep: Cliff),
            ]];

        // Reeds sit in two layers, so a cell can get a dense cover of reeds and then a second,
        // sparser reed on top.
        byZone[(int)Zone.Shore] = [
            [R(FloraKind.Reeds, 0.45f, steep: 0.5f, maxSteep: 0.16f, patch: 10)],
            [R(FloraKind.Reeds, 0.12f, steep: 0.5f, maxSteep: 0.16f)],
            [
                R(FloraKind.Pebbles, 0.10f, steep: 1.5f, maxSteep: Cliff),
                R(FloraKind.MossyStone, 0.03f, steep: 1.5f, maxSteep: Cliff),
                R(FloraKind.Driftwood, 0.02f, steep: 0.4f, maxSteep: 0.12f),
            ]];

        // Lily is the one kind Floats reports as floating, so these candidates sit on the water
        // surface.
        byZone[(int)Zone.Shallows] = [
            [
                R(FloraKind.WaterWeed, 0.15f, maxSteep: Cliff),
                R(FloraKind.Lily, 0.07f, maxSteep: Cliff, patch: 9),
            ],
            [R(FloraKind.Lily, 0.05f, maxSteep: Cliff, patch: 12)],
            [
                R(FloraKind.Pebbles, 0.08f, maxSteep: Cliff),
                R(FloraKind.Stone, 0.02f, maxSteep: Cliff),
            ]];

        // The undergrowth layer is empty, so Pick always returns -1 for layer 1 here. Water weed
        // also needs h of at least -7, and stones need at least -5.
        byZone[(int)Zone.Deep] = [
            [R(FloraKind.WaterWeed, 0.15f, maxSteep: Cliff, low: -7f)],
            [],
            [R(FloraKind.Pebbles, 0.04f, maxSteep: Cliff, low: -5f),
                R(FloraKind.Stone, 0.015f, maxSteep: Cliff, low: -5f)],
        ];

        return byZone;
    }

    /// <summary>The candidate that occupies a cell, or -1 when empty ground is the winner.</summary>
    public static int Pick(
        Zone zone, int layer, float pick, float h, float steep, float shade,
        float x, float z, int seed)
    {
        // Rules is indexed without bounds checks of its own, so zone must be one of the eight and
        // layer 0 to 2.
        var rules = Rules[(int)zone][layer];
        var pos = 0f;
        for (var i = 0; i < rules.Length; i++)
        {
            ref readonly var rule = ref rules[i];
            // Hard filters first: a rule that is too steep or outside its height band adds no
            // weight at all.
            if (steep > rule.MaxSteep || h < rule.Low || h > rule.High) continue;

            // The slope factor t is steep / 0.16, clamped to 0..1. For meadow grass at steep 0.08,
            // t is 0.5, the factor is 1 + (0.75 - 1) × 0.5 = 0.875, and w is 0.56 × 0.875 = 0.49.
            var w = rule.Chance * (rule.Flat + (rule.Steep - rule.Flat) * Math.Clamp(steep / 0.16f, 0f, 1f));
            // With positive Shade S, the factor is 1 - S at shade 0 and 1 at shade 1, so moss (S =
            // 1) disappears at shade 0. With negative S the factor is 1 + S × shade, so yellow
            // flowers (S = -1) disappear at shade 1.
            if (rule.Shade > 0) w *= 1f - rule.Shade + rule.Shade * shade;
            else if (rule.Shade < 0) w *= 1f + rule.Shade * shade;
            if (rule.Patch > 0)
            {
                // Mixing the kind into the seed gives each kind its own patch layout over the same
                // ground.
                var p = Drift(x, z, rule.Patch, seed ^ (0x3C6EF372 + (byte)rule.Kind * 7919));
                // Noise below 0.42 removes the candidate. At 0.5 the factor is 0.56, and it
                // reaches 1 near 0.563. The cap of 2.6 is reached at about 0.79.
                w *= Math.Clamp((p - 0.42f) * 7f, 0f, 2.6f);
            }
            // Skipping non-positive weights keeps the running total from shrinking, so the
            // cumulative ranges stay in order.
            if (w <= 0) continue;

            pos += w;
            // Cumulative selection: each candidate owns the range from the previous total to the
            // new one. Build order therefore decides which kind an equal pick value lands on.
            if (pick < pos) return (byte)rule.Kind;
        }
        // The pick value fell past every candidate's weight, so the cell stays empty in this
        // layer.
        return -1;
    }
}
