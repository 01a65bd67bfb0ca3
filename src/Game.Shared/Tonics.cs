/*
 * Sets up the tonic effects and builds every flask, tonic and burst item and every brew that links
 * them. Effects holds the effect ids, the per-level figure tables, the built-in effect
 * descriptions and some text and colour helpers. Tonics turns its Kinds table into Items and Brews
 * once, when its static fields are initialised. Each brew takes a base item plus parts: water
 * becomes a tonic, a tonic becomes its stronger or longer form, and either form becomes a thrown
 * burst. Finished reads those brews against a store to decide whether an item is an end product.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Game.Shared;

/// <summary>The effects a tonic can give, and their figures.</summary>
[Tunable("tonics", "Tonics and effects")]
public static class Effects
{
    /// <summary>
    /// These ids are the keys that Builtin, Kinds and the item ids share; for example, Fleet gives
    /// "tonic_fleet" and "burst_fleet_2" through TonicId and BurstId.
    /// </summary>
    public const string Fleet = "fleet";
    public const string Might = "might";
    public const string Stoneskin = "stoneskin";
    public const string Renew = "renew";
    public const string Spring = "spring";
    public const string Gills = "gills";
    public const string OwlEyes = "owleyes";
    public const string Hearth = "hearth";
    public const string Lightfoot = "lightfoot";
    public const string Venom = "venom";
    public const string Mire = "mire";
    public const string Frail = "frail";

    public const float BurstShare = 0.75f;
    public const float DrinkSlack = 0.2f;
    public const float MaxSeconds = 86400f;
    public const int MaxLevel = 10;
    public const double SlowGrace = 1.5;
    public const double MotesEvery = 3;
    public const float PlainJump = 1.18f;

    public static readonly float[] FleetSpeed = { 1.2f, 1.4f };
    public static readonly float[] MightBlow = { 1.3f, 1.6f };
    public static readonly float[] StoneskinTakes = { 0.75f, 0.55f };
    public static readonly float[] RenewPerSecond = { 1f, 2.5f };
    public static readonly float[] SpringJump = { 1.25f, 1.45f };
    public static readonly float[] GillsBreath = { 0.25f, 0f };
    public static readonly float[] VenomPerSecond = { 1f, 2f };
    public static readonly float[] MireSpeed = { 0.75f, 0.55f };
    public static readonly float[] FrailBlow = { 0.7f, 0.4f };

    /// <summary>
    /// These are read when Tonics builds its items, so SplashRadius is baked into the burst blurbs
    /// at that moment and later changes do not rewrite them.
    /// </summary>
    public static float OwlSight = 0.85f;
    public static float SplashRadius = 4f;
    public static float SplashEdge = 0.5f;
    public static float DrinkSeconds = 0.8f;

    /// <summary>
    /// Colours are 0xRRGGBB, Levels is how many strengths the effect has, and Bad marks the harmful
    /// ones. Every effect named in Tonics.Kinds needs an entry here, because Build uses the Find
    /// result without a null check.
    /// </summary>
    public static readonly EffectInfo[] Builtin =
    {
        new() { Id = Fleet, Name = "Fleet", Icon = "FL", Color = 0x5FB4E6, Levels = 2, Blurb = "Walk and run faster" },
        new() { Id = Might, Name = "Might", Icon = "MI", Color = 0xD9453A, Levels = 2, Blurb = "Blows and throws land harder" },
        new() { Id = Stoneskin, Name = "Stoneskin", Icon = "ST", Color = 0x8E9498, Levels = 2, Blurb = "Every hurt is smaller" },
        new() { Id = Renew, Name = "Renew", Icon = "RE", Color = 0xE8709A, Levels = 2, Blurb = "Health mends by itself" },
        new() { Id = Spring, Name = "Spring", Icon = "SP", Color = 0x7FCB5A, Levels = 2, Blurb = "Jump higher" },
        new() { Id = Gills, Name = "Gills", Icon = "GI", Color = 0x2FA6A0, Levels = 1, Blurb = "Breath lasts four times as long" },
        new() { Id = OwlEyes, Name = "Owl Eyes", Icon = "OW", Color = 0xE8C24A, Levels = 1, Blurb = "See in the dark" },
        new() { Id = Hearth, Name = "Hearth", Icon = "HE", Color = 0xF0843C, Levels = 1, Blurb = "The cold of the night does not bite" },
        new() { Id = Lightfoot, Name = "Lightfoot", Icon = "LI", Color = 0xD8E6F0, Levels = 1, Blurb = "No fall hurts" },
        new() { Id = Venom, Name = "Venom", Icon = "VE", Color = 0x6C8E2E, Levels = 2, Bad = true, Blurb = "Health drains away" },
        new() { Id = Mire, Name = "Mire", Icon = "MR", Color = 0x6E5A44, Levels = 2, Bad = true, Blurb = "Walk and run slower" },
        new() { Id = Frail, Name = "Frail", Icon = "FR", Color = 0x9A86B8, Levels = 2, Bad = true, Blurb = "Blows land softer" },
    };

    /// <summary>The figure for a level, capped at the table's last; none when there is no level.</summary>
    public static float At(float[] table, int level, float none = 1f) => level > 0 ? table[Math.Min(level, table.Length) - 1] : none;

    /// <summary>
    /// Does a linear search by exact id and returns null when nothing matches.
    /// </summary>
    public static EffectInfo? Find(string id) => Array.Find(Builtin, e => e.Id == id);

    /// <summary>A colour taken halfway to white.</summary>
    public static uint Lighter(uint c)
    {
        // Each channel moves halfway to 255 with integer division, and bits above the low 24 are
        // dropped. For example, 0x5FB4E6 gives r 95→175, g 180→217 and b 230→242.
        uint r = (c >> 16) & 0xFF, g = (c >> 8) & 0xFF, b = c & 0xFF;
        return ((r + (255 - r) / 2) << 16) | ((g + (255 - g) / 2) << 8) | (b + (255 - b) / 2);
    }

    /// <summary>
    /// Rounds up to whole seconds and clamps negatives to zero. 0.2 becomes "1s", 45 stays "45s",
    /// 90 becomes "1:30" and 300 becomes "5:00". From 600 up it gives rounded minutes, so 720
    /// becomes "12 min" and 630 becomes "11 min".
    /// </summary>
    public static string Clock(float seconds)
    {
        int s = (int)MathF.Ceiling(MathF.Max(0, seconds));
        if (s >= 60) return s >= 600 ? ((s + 30) / 60) + " min" : $"{s / 60}:{s % 60:00}";
        return s + "s";
    }

    public static string Roman(int level) => level == 2 ? "II" : level == 3 ? "III" : level == 4 ? "IV" : level == 5 ? "V" : level <= 1 ? "" : level.ToString();
}

/// <summary>A tonic one flask holds, what it is made of, and how long the brew takes.</summary>
public static class Tonics
{
    /// <summary>
    /// Item ids and stack sizes for flasks and the still.
    /// </summary>
    public const string Flask = "flask";
    public const string Water = "water_flask";
    public const string StillPiece = "still";
    public const int FlaskStack = 64;
    public const int TonicStack = 16;
    public const int FillAtOnce = 32;
    public const float FillReach = 4f;
    /// <summary>
    /// FillDepth also serves as a box size in the models below, so changing it reshapes them too.
    /// </summary>
    public const float FillDepth = 0.05f;

    /// <summary>
    /// Part ids that BuildBrews adds, one of each, to turn a tonic into its better form or into a
    /// burst. The two times below are those brews' durations.
    /// </summary>
    public const string Stronger = "emberglass";
    public const string Burster = "cinder";
    public const float UpgradeSeconds = 60f;
    public const float BurstSeconds = 15f;
    public const float BurstThrown = 1f;

    /// <summary>
    /// Flask model colours in 0xRRGGBB.
    /// </summary>
    const uint Glass = 0xC6D6D4;
    const uint GlassDark = 0x9FB2B0;
    const uint Cork = 0x9A6E44;
    const uint Wax = 0xB5372C;
    const uint Bone = 0xEDE3CC;

    /// <summary>
    /// Strong chooses what the better form gives: level 2 with a shorter BetterSeconds (Fleet 90 s
    /// → 60 s), or level 1 with a longer one (Hearth 300 s → 720 s). Part and PartN are what the
    /// first brew from water needs, and BrewSeconds is how long it takes.
    /// </summary>
    public sealed record Kind(string Effect, float Seconds, bool Strong, float BetterSeconds, string Part, int PartN, float BrewSeconds);

    /// <summary>One tonic per effect; stronger and longer are their own brews.</summary>
    public static readonly Kind[] Kinds =
    {
        new(Effects.Renew, 30, true, 20, "berries", 4, 20),
        new(Effects.Hearth, 300, false, 720, "wool", 2, 20),
        new(Effects.Frail, 45, true, 30, "woodcap", 3, 20),
        new(Effects.Fleet, 90, true, 60, "wolf_fang", 1, 30),
        new(Effects.Spring, 90, true, 60, "big_fish", 1, 30),
        new(Effects.Mire, 30, true, 20, "boar_tusk", 1, 30),
        new(Effects.Venom, 20, true, 15, "gloom_dust", 1, 30),
        new(Effects.Might, 90, true, 60, "bear_claw", 1, 40),
        new(Effects.Stoneskin, 90, true, 60, "turtle_shell", 1, 40),
        new(Effects.Gills, 180, false, 480, "shark_fin", 1, 40),
        new(Effects.OwlEyes, 240, false, 600, "stalker_eye", 1, 40),
        new(Effects.Lightfoot, 120, false, 300, "pearl", 1, 40),
    };

    public static readonly string[] Trophies = { "wolf_fang", "bear_claw", "boar_tusk", "shark_fin", "stalker_eye", "gloom_dust" };

    /// <summary>
    /// Build and BuildBrews both use these ids, so items and brews match only through them. For
    /// example, ("fleet", true) gives "tonic_fleet_2".
    /// </summary>
    public static string TonicId(string effect, bool better = false) => "tonic_" + effect + (better ? "_2" : "");
    public static string BurstId(string effect, bool better = false) => "burst_" + effect + (better ? "_2" : "");

    static ItemBox B(float x, float y, float z, float w, float h, float d, uint c) => new(x, y, z, w, h, d, c);

    /// <summary>A flask, empty or full, or the round one that is thrown.</summary>
    public static List<ItemBox> FlaskModel(uint drink, bool full, bool burst)
    {
        // A full flask uses the drink colour, with a band brightened by a 1.18 factor through
        // ItemModels.Mul. An empty one falls back to the two glass tones, so drink is ignored.
        uint liquid = full ? drink : Glass, lit = full ? ItemModels.Mul(drink, 1.18f) : GlassDark;
        var b = new List<ItemBox>();
        // The burst is a round body with a wax seal and a small dark tip; the plain flask is a
        // cylinder with base, neck, lip and cork.
        if (burst)
        {
            b.Add(ItemModels.Rn(0, -0.02f, 0.08f, 0.15f, 0.15f, 0.15f, liquid));
            b.Add(ItemModels.Cy(0, -0.02f, 0.08f, 0.156f, 0.02f, 0.156f, ItemModels.Mul(liquid, 0.86f)));
            b.Add(ItemModels.Cy(0, 0.06f, 0.08f, 0.085f, 0.04f, 0.085f, lit, 0.45f));
            b.Add(ItemModels.Cy(0, 0.09f, 0.08f, 0.045f, FillDepth, 0.045f, Glass));
            b.Add(ItemModels.Cy(0, 0.118f, 0.08f, 0.06f, 0.03f, 0.06f, Wax, 0.4f, 1));
            b.Add(ItemModels.Cy(0.012f, 0.145f, 0.08f, 0.01f, 0.03f, 0.01f, 0x3A3230));
        }
        else
        {
            b.Add(ItemModels.Cy(0, -0.04f, 0.08f, 0.12f, 0.1f, 0.12f, liquid));
            b.Add(ItemModels.Cy(0, -0.094f, 0.08f, 0.1f, 0.012f, 0.1f, GlassDark));
            b.Add(ItemModels.Cy(0, 0.035f, 0.08f, 0.12f, 0.06f, 0.12f, lit, 0.6f, 1));
            b.Add(ItemModels.Cy(0, 0.08f, 0.08f, 0.045f, 0.06f, 0.045f, Glass));
            b.Add(ItemModels.Cy(0, 0.108f, 0.08f, 0.06f, 0.014f, 0.06f, GlassDark));
            b.Add(ItemModels.Cy(0, 0.128f, 0.08f, 0.036f, 0.03f, 0.036f, Cork, 0.2f));
        }
        // Only full flasks get this small white box, placed off to one side.
        if (full) b.Add(ItemModels.Rn(FillDepth, -0.02f, 0.1f, 0.012f, 0.06f, 0.02f, 0xFFFFFF));
        return b;
    }

    /// <summary>The tonic still.</summary>
    public static List<ItemBox> StillModel() =>
        new()
        {
            ItemModels.Cy(0, -0.03f, 0.1f, 0.20f, 0.12f, 0.20f, 0x6E6E6C, -0.2f),
            ItemModels.Cy(0, 0.04f, 0.1f, 0.24f, 0.03f, 0.24f, 0x989892),
            B(-0.08f, -0.11f, 0.03f, 0.04f, FillDepth, 0.04f, 0x55504C),
            B(0.08f, -0.11f, 0.03f, 0.04f, FillDepth, 0.04f, 0x55504C),
            B(0, -0.11f, 0.18f, 0.04f, FillDepth, 0.04f, 0x55504C),
            ItemModels.Cy(0, 0.062f, 0.1f, 0.20f, 0.02f, 0.20f, 0x6FB08A),
            ItemModels.Cy(0.07f, 0.12f, 0.1f, 0.03f, 0.12f, 0.03f, 0xD9924B),
            ItemModels.Cx(0.02f, 0.18f, 0.1f, 0.13f, 0.03f, 0.03f, 0xD9924B, 0, 1),
            ItemModels.Cy(-0.05f, 0.14f, 0.1f, 0.03f, 0.08f, 0.03f, 0xD9924B),
        };

    /// <summary>
    /// The first box sets the item's colour, so a call needs at least one box.
    /// </summary>
    static ItemInfo Thing(string id, string name, string blurb, params ItemBox[] boxes) =>
        new() { Id = id, Name = name, Kind = (int)ItemType.Material, Blurb = blurb,
            Boxes = boxes.ToList(), Color = boxes[0].C };

    /// <summary>
    /// Known parts get fixed names. Any other id gets a capital first letter and spaces for
    /// underscores, so "woodcap" becomes "Woodcap"; an empty id would fail at id[0].
    /// </summary>
    static string PartName(string id) => id switch
    {
        "wolf_fang" => "Wolf Fang",
        "bear_claw" => "Bear Claw",
        "boar_tusk" => "Boar Tusk",
        "shark_fin" => "Shark Fin",
        "stalker_eye" => "Stalker Eye",
        "gloom_dust" => "Gloom Dust",
        "turtle_shell" => "Turtle Shell",
        "big_fish" => "Raw Longfin",
        _ => char.ToUpperInvariant(id[0]) + id[1..].Replace('_', ' '),
    };

    /// <summary>
    /// Builds the flask and water flask first, then the six creature parts, then a tonic and a
    /// burst for each Kind in plain and better form: 8 + 12 × 4 = 56 items.
    /// </summary>
    static ItemInfo[] Build()
    {
        var list = new List<ItemInfo>();
        list.Add(new ItemInfo { Id = Flask, Name = "Flask", Kind = (int)ItemType.Tool,
            Blurb = "Right-click at water to fill it. Tonics are brewed in it",
            Acts = "fill", Boxes = FlaskModel(0, false, false), Color = Glass, Stack = FlaskStack });
        list.Add(new ItemInfo { Id = Water, Name = "Water Flask", Kind = (int)ItemType.Tool,
            Blurb = "Put it in a still with one thing more", Boxes = FlaskModel(0x4FA3D8, true, false),
            Color = 0x4FA3D8, Stack = FlaskStack });

        // Parts that are not creature drops, such as berries or pearl, get no item here, only the
        // six built below.
        list.Add(Thing("wolf_fang", "Wolf Fang", "From a wolf. Brews a Fleet Tonic",
            B(0, -0.02f, 0.08f, FillDepth, 0.07f, FillDepth, Bone),
            B(0, 0.035f, 0.085f, 0.036f, FillDepth, 0.036f, 0xF6F0E0),
            B(0, 0.075f, 0.092f, 0.02f, 0.035f, 0.02f, 0xFFFFFF),
            B(0, -0.062f, 0.08f, 0.058f, 0.018f, 0.058f, 0xB8A890)));
        list.Add(Thing("bear_claw", "Bear Claw", "From a bear. Brews a Might Tonic",
            B(0, -0.03f, 0.06f, FillDepth, 0.06f, 0.06f, 0x3A2E28),
            B(0, 0.01f, 0.09f, 0.04f, 0.045f, 0.06f, 0x2B2320),
            B(0, 0.03f, 0.13f, 0.028f, 0.03f, FillDepth, 0x1E1816),
            B(0, 0.035f, 0.165f, 0.016f, 0.018f, 0.03f, 0x4A403A),
            B(0, -0.062f, 0.055f, 0.062f, 0.02f, 0.07f, 0x6E4A2C)));
        list.Add(Thing("boar_tusk", "Boar Tusk", "From a boar. Brews a Mire Tonic",
            B(0, -0.04f, 0.04f, 0.055f, 0.055f, 0.09f, 0xE2D8BE),
            B(0, -0.01f, 0.1f, 0.045f, 0.045f, 0.08f, Bone),
            B(0, 0.03f, 0.15f, 0.032f, 0.04f, 0.06f, 0xF6F0E0),
            B(0, 0.07f, 0.175f, 0.02f, 0.045f, 0.024f, 0xFFFFFF),
            B(0, -0.04f, -0.01f, 0.062f, 0.062f, 0.02f, 0xA89878)));
        list.Add(Thing("shark_fin", "Shark Fin", "From a shark. Brews a Gills Tonic",
            B(0, -0.06f, 0.09f, 0.03f, 0.04f, 0.20f, 0x5B6B78),
            B(0, -0.02f, 0.075f, 0.026f, 0.04f, 0.15f, 0x64747F),
            B(0, 0.02f, 0.06f, 0.022f, 0.04f, 0.10f, 0x6C7C88),
            B(0, 0.06f, 0.045f, 0.018f, 0.04f, 0.055f, 0x74848F),
            B(0, -0.085f, 0.09f, 0.034f, 0.012f, 0.21f, 0xE4E8EA)));
        list.Add(Thing("stalker_eye", "Stalker Eye", "From a Night Stalker. Brews an Owl Eyes Tonic",
            B(0, 0, 0.08f, 0.11f, 0.11f, 0.11f, 0x2E3A36),
            B(0, 0, 0.08f, 0.135f, 0.075f, 0.075f, 0x26302D),
            B(0, 0, 0.08f, 0.075f, 0.075f, 0.135f, 0x26302D),
            B(0, 0.01f, 0.142f, 0.06f, 0.06f, 0.012f, 0xE4552B),
            B(0, 0.01f, 0.15f, 0.024f, 0.04f, 0.008f, 0x1A1412),
            B(0.016f, 0.026f, 0.151f, 0.012f, 0.012f, 0.006f, 0xFFD0A0)));
        list.Add(Thing("gloom_dust", "Gloom Dust", "From a Night Stalker. Brews a Venom Tonic",
            B(0, -0.06f, 0.08f, 0.17f, 0.03f, 0.17f, 0x2A2632),
            B(0, -0.035f, 0.08f, 0.11f, 0.03f, 0.11f, 0x352F40),
            B(0, -0.012f, 0.08f, FillDepth, 0.022f, FillDepth, 0x443C52),
            B(0.04f, -0.04f, FillDepth, 0.014f, 0.014f, 0.014f, 0x9A86D8),
            B(-0.035f, -0.02f, 0.1f, 0.012f, 0.012f, 0.012f, 0xB8A6F0),
            B(0.01f, 0.002f, 0.085f, 0.012f, 0.012f, 0.012f, 0x9A86D8)));

        foreach (var k in Kinds)
        {
            // Every Kind's effect is present in Builtin, so e is never null here.
            var e = Effects.Find(k.Effect);
            foreach (bool better in new[] { false, true })
            {
                // Only a Strong kind's better form reaches level 2. Fleet's better form is "Strong
                // Fleet" at level 2 for 60 s, with blurb "Walk and run faster, more so, for 1:00".
                // Hearth's is "Long Hearth" at level 1 for 720 s, with "… for 12 min".
                int level = better && k.Strong ? 2 : 1;
                float seconds = better ? k.BetterSeconds : k.Seconds;
                string title = (better ? (k.Strong ? "Strong " : "Long ") : "") + e.Name;
                string blurb = e.Blurb + (level > 1 ? ", more so" : "") + ", for " + Effects.Clock(seconds);
                list.Add(new ItemInfo { Id = TonicId(k.Effect, better), Name = title + " Tonic", Kind = (int)ItemType.Tool,
                    Blurb = blurb + ". Right-click to drink", Effect = k.Effect, EffectSecs = seconds, EffectLevel = level,
                    Leaves = Flask, Stack = TonicStack, Boxes = FlaskModel(e.Color, true, false), Color = e.Color });
                // MathF.Round rounds halves to even. Fleet gets 90 × 0.75 = 67.5 → 68, Renew gets
                // 30 × 0.75 = 22.5 → 22, and Venom gets 20 → 15.
                float burstSeconds = MathF.Round(seconds * Effects.BurstShare);
                // A level 2 burst shows its numeral. Strong Fleet Burst reads "Throw it: everybody
                // within 4 m gets Fleet II for up to 45s".
                list.Add(new ItemInfo { Id = BurstId(k.Effect, better), Name = title + " Burst", Kind = (int)ItemType.Tool,
                    Blurb = $"Throw it: everybody within {Effects.SplashRadius:0} m gets {e.Name}{(level > 1 ? " " + Effects.Roman(level) : "")} for up to {Effects.Clock(burstSeconds)}",
                    Effect = k.Effect, EffectSecs = burstSeconds, EffectLevel = level, Bursts = true, Stack = TonicStack,
                    Thrown = BurstThrown, Boxes = FlaskModel(e.Color, true, true), Color = e.Color });
            }
        }
        return list.ToArray();
    }

    /// <summary>Every tonic in its three steps: drink, better, burst.</summary>
    static BrewInfo[] BuildBrews()
    {
        // Makes three groups in order: 12 brews from water, 12 upgrades with one emberglass, and
        // 24 bursts with one cinder, built from both tonic forms. Each brew's Id equals its Item,
        // so each product has exactly one brew.
        var list = new List<BrewInfo>();
        foreach (var k in Kinds)
            list.Add(new BrewInfo { Id = TonicId(k.Effect), Item = TonicId(k.Effect), Base = Water,
                Parts = { [k.Part] = k.PartN }, Seconds = k.BrewSeconds });
        foreach (var k in Kinds)
            list.Add(new BrewInfo { Id = TonicId(k.Effect, true), Item = TonicId(k.Effect, true), Base = TonicId(k.Effect),
                Parts = { [Stronger] = 1 }, Seconds = UpgradeSeconds });
        foreach (var k in Kinds)
            foreach (bool better in new[] { false, true })
                list.Add(new BrewInfo { Id = BurstId(k.Effect, better), Item = BurstId(k.Effect, better),
                    Base = TonicId(k.Effect, better), Parts = { [Burster] = 1 }, Seconds = BurstSeconds });
        return list.ToArray();
    }

    /// <summary>
    /// Static initialisers run in textual order, and both of these read Kinds, so Kinds must stay
    /// declared above them or Build would loop over null.
    /// </summary>
    public static readonly ItemInfo[] Items = Build();
    public static readonly BrewInfo[] Brews = BuildBrews();

    /// <summary>False while the item goes into a brew, or is the base of a brew the store could still make.</summary>
    public static bool Finished(IReadOnlyDictionary<string, int> store, IReadOnlyList<BrewInfo> brews, string id)
    {
        // The first pass notes whether any brew produces id. An id that never comes out of a brew
        // but is a base, like water_flask, is never finished.
        bool brewed = false;
        foreach (var b in brews) if (b.Item == id) { brewed = true; break; }
        foreach (var b in brews)
        {
            // Anything used as a part counts as unfinished, whatever the store holds. For example,
            // emberglass, cinder and wolf_fang all return false.
            if (b.Parts.ContainsKey(id)) return false;
            if (b.Base != id) continue;
            if (!brewed) return false;
            bool all = true;
            // A part counts as stocked on any positive count; PartN is not compared. For example,
            // tonic_fleet with {emberglass: 1} returns false, while with an empty store it returns
            // true.
            foreach (var p in b.Parts.Keys)
                if (!store.TryGetValue(p, out int n) || n <= 0) { all = false; break; }
            if (all) return false;
        }
        return true;
    }

    /// <summary>A brew as a recipe: the tonic and what it is made with.</summary>
    public static string Line(BrewInfo b, Func<string, string> name)
    {
        // Parts appear in the order the dictionary enumerates them. With an identity name
        // function, Renew's first brew reads "water_flask + 4 berries, 20 s".
        string parts = string.Join(" + ", b.Parts.Select(p => p.Value + " " + name(p.Key)));
        return $"{name(b.Base)} + {parts}, {b.Seconds:0} s";
    }
}
