using System.Numerics;
namespace Game.Shared;

// One weather state. Every difference a weather makes is a number here, not behaviour, and
// Next is its row of the transition weights.
public sealed record WeatherDef(WeatherKind Kind, string Id, string Name, float Cloud, float Rain, float Dark, float Wind, float Sun, double MinMinutes, double MaxMinutes, int[] Next)
{
    // True when it is raining.
    public bool Wet => Rain > 0f;
}

// The weather states, how one follows another, and the numbers for lightning, rain on fires
// and fishing in the rain.
[Tunable("weather", "Weather: lightning, rain on fires, fishing in the rain")]
public static class Weathers
{
    public const double MaxMinutes = 1440;   // a ceiling, in minutes

    public const float RainFrom = 0.12f;

    public const float SeekRadius = 16f;

    public const float AimRadius = 2.5f;

    // How high a stroke's cloud sits.
    public const float CloudHeight = 150f;

    // How fast sound travels, in metres a second: the rumble reaches you this much later than its flash.
    public const float SoundSpeed = 340f;

    // How far off thunder can still be heard.
    public const float HearRange = 3000f;

    public const float BoltView = 1400f;

    // How often a burning fire is checked against the rain.
    public const double FireCheckSeconds = 5;

    // The states themselves, indexed by the wire value.
    public static readonly WeatherDef[] All =
    {
        new(WeatherKind.Clear, "clear", "Clear", 0.12f, 0f, 0f, 0.30f, 1.00f, 60, 150,
            new[] { 0, 100,  0, 0 }),
        new(WeatherKind.Cloudy, "cloudy", "Cloudy", 0.62f, 0f, 0.22f, 0.50f, 0.60f, 4, 10,
            new[] { 58, 0, 32, 10 }),
        new(WeatherKind.Rain, "rain", "Rain", 0.88f, 0.60f, 0.42f, 0.70f, 0.35f, 4, 9,
            new[] { 30, 56, 0, 14 }),
        new(WeatherKind.Storm, "storm", "Storm", 1.00f, 1.00f, 0.62f, 1.00f, 0.20f, 3, 6,
            new[] { 0, 55, 45, 0 }),
    };

    /// <summary>
    /// All's order must follow WeatherKind's numbering, and Find below also picks rows by position.
    /// A kind outside the table clamps to the nearest end, so a bad value never throws.
    /// </summary>
    public static WeatherDef Of(WeatherKind kind) => All[Math.Clamp((int)kind, 0, All.Length - 1)];
    public static WeatherDef Of(int kind) => All[Math.Clamp(kind, 0, All.Length - 1)];

    // A name a player can type for the weather, back to what they named; null when it isn't one.
    public static WeatherDef? Find(string word) => (word ?? "").Trim().ToLowerInvariant() switch
    {
        "clear" or "sunny" or "sun" or "fair" => All[0],
        "cloud" or "cloudy" or "clouds" or "overcast" => All[1],
        "rainy" or "rain" or "raining" => All[2],
        "storm" or "thunder" or "thunderstorm" or "lightning" => All[3],
        _ => null,
    };

    // What the weather becomes when a spell runs out, read through its own row of the transition
    // weights. The weights of wet states are scaled by `wet`; when nothing is left, it clears.
    public static WeatherKind After(WeatherKind now, double roll, double wet = 1)
    {
        // Worked from Cloudy, whose row is 58, 0, 32, 10: with wet 1, a roll of 0.5 picks 50,
        // which falls under 58, so Clear follows. With wet 0, Rain and Storm weigh nothing and
        // Cloudy always clears.
        int[] row = Of(now).Next;
        Span<double> w = stackalloc double[All.Length];
        double sum = 0;
        // A row shorter than the table counts the missing states as zero, and a negative wet
        // counts as zero.
        for (int i = 0; i < w.Length; i++) { w[i] = i < row.Length ? row[i] * (All[i].Wet ? Math.Max(0, wet) : 1) : 0; sum += w[i]; }
        if (sum <= 0) return WeatherKind.Clear;
        // The roll is kept just under 1 so pick stays below sum and the walk below lands on a
        // state.
        double pick = Math.Clamp(roll, 0, 0.999999) * sum;
        for (int i = 0; i < w.Length; i++) { if (pick < w[i]) return (WeatherKind)i; pick -= w[i]; }
        return WeatherKind.Clear;
    }

    // How long a spell of `kind` lasts: a point in its range, in seconds, by a roll.
    public static double Stay(WeatherKind kind, double roll)
    {
        // Rain runs 4 to 9 minutes, so a roll of 0.5 gives 6.5 minutes, 390 seconds. Rolls outside
        // 0 to 1 are clamped to the ends.
        var d = Of(kind);
        return (d.MinMinutes + (d.MaxMinutes - d.MinMinutes) * Math.Clamp(roll, 0, 1)) * 60;
    }

    // Seconds between a flash and its rumble for a strike `metres` off.
    public static float ThunderDelay(float metres) => MathF.Max(0, metres) / SoundSpeed;

    // Fading from one weather to the next takes this many seconds.
    public static double BlendSeconds = 60;

    // Time between bolts, in seconds.
    public static double StrikeGapMin = 6;
    public static double StrikeGapMax = 14;
    public static float CloseShare = 0.12f;             // sometimes one lands close
    public static float CloseMin = 8f, CloseMax = 45f;
    public static float FarMin = 120f, FarMax = 900f;

    // A strike within this of you hurts you.
    public static float StrikeRadius = 3f;
    public static float StrikeDamage = 40f;

    // Rain puts a lit fire out over this long rather than in a blink.
    public static double DouseSeconds = 75;
    public static double RelightSeconds = 40;

    // How much easier a bite comes in the rain.
    public static double BiteWet = 0.75;
}

// The day and night clock. A day is this many minutes end to end, day and night together.
// DayShare is the part of it that's day.
[Tunable("time", "Time of day: how long a day and night take, and how much of it is daylight")]
public static class Clock
{
    /// <summary>
    /// With these values a day runs 42 minutes of daylight and 18 of night.
    /// </summary>
    public static double DayMinutes = 60.0;
    public static double DayShare = 0.70;
}

// What a weather does to the air, as ready numbers. The client can keep two of these and move
// one toward the other, so the mood changes gradually.
public struct Sky
{
    public float Cloud, Rain, Dark, Wind, Sun;

    public static Sky Of(WeatherDef d) => new() { Cloud = d.Cloud, Rain = d.Rain, Dark = d.Dark, Wind = d.Wind, Sun = d.Sun };

    // Moves toward `to` by `step`, each value at its own rate.
    public void Towards(in Sky to, float step)
    {
        // At a step of 0.1, wind moves 0.06 a call against rain's 0.1, so wind lags the other
        // values when the weather turns.
        Cloud = Go(Cloud, to.Cloud, step * 0.9f);
        Rain = Go(Rain, to.Rain, step * 1.0f);
        Dark = Go(Dark, to.Dark, step * 0.8f);
        Wind = Go(Wind, to.Wind, step * 0.6f);
        Sun = Go(Sun, to.Sun, step * 0.8f);
    }

    // Moves `from` toward `to` by at most `step`, without overshooting.
    private static float Go(float from, float to, float step)
        => from < to ? MathF.Min(to, from + step) : MathF.Max(to, from - step);
}

// A thing that stands in the world and can be spent down: a tree gives wood, a rock gives
// stone, ore gives that ore's metal, a bush gives food.
public struct ResourceNode
{
    /// <summary>
    /// Index sorts stones by place: 100 to 243 lie in caves and 244 to 259 are buried, and MaxHp
    /// gives ore from 244 up its grade's hits.
    /// </summary>
    public int Index;              // the slot
    public NodeKind Kind;          // tree, rock, ore, bush
    public byte Variant;           // which of that kind; rock 3 is sharp rocks
    /// <summary>
    /// Scale multiplies Radius and Height: a Great Oak at scale 1.5 has a radius of 0.9 metres and
    /// stands 9.9 metres tall.
    /// </summary>
    public float X, Y, Z, Scale, Rot;

    /// <summary>
    /// Rocks above scale 1.7 take ten hits, and Name calls the same rocks boulders, so the two
    /// thresholds have to stay equal.
    /// </summary>
    public readonly int MaxHp => Kind switch
    {
        // A Great Oak or Spire Pine takes eight swings, other trees five.
        NodeKind.Tree => Variant is 6 or 7 ? 8 : 5,
        NodeKind.Rock => Variant == 3 ? 4 : (Scale > 1.7f ? 10 : 6),
        // Buried seams take their own grade's hits.
        NodeKind.Ore => Index >= 244 ? OreRules.Hits(Variant)
            : Variant switch { 0 => 4, 1 => 5, 2 => 6, _ => 4 },
        _ => 1,
    };

    // The trunk or body's plan footprint, in metres, the Great Oak's the widest of the trees.
    public readonly float Radius => Kind switch
    {
        NodeKind.Tree => (Variant == 6 ? 0.6f : (Variant == 4 || Variant == 5 ? 0.32f : 0.42f)) * Scale,
        NodeKind.Rock => (Variant == 3 ? 0.75f : 0.85f) * Scale,
        NodeKind.Ore => 0.8f * Scale,
        _ => (Variant == 2 ? 0.35f : 0.55f) * Scale,
    };

    // How tall the thing stands, in metres.
    public readonly float Height => Kind switch
    {
        NodeKind.Tree => (Variant == 1 ? 5.3f : Variant == 4 ? 6f : Variant == 5 ? 5.6f : Variant == 6 ? 6.6f : Variant == 7 ? 8.6f : 6.2f) * Scale,
        NodeKind.Rock => (Variant == 3 ? 1.15f : 0.95f) * Scale,
        NodeKind.Ore => 1.05f * Scale,
        _ => (Variant == 1 ? 2.6f : Variant == 2 ? 0.5f : 1.1f) * Scale,
    };

    /// <summary>
    /// Ore variants past 2 all give emberglass, matching the name Name gives them.
    /// </summary>
    public readonly string Gives => Kind switch
    {
        NodeKind.Tree => "wood",
        NodeKind.Rock => "stone",
        NodeKind.Ore => Variant switch
        {
            0 => "cinder",
            1 => "tawnite_ore",
            2 => "veldrite_ore",
            _ => "emberglass",
        },
        _ => Variant == 2 ? "woodcap" : "berries",
    };

    // The grade of an ore lode; zero for anything else.
    public readonly int Tier => Kind == NodeKind.Ore ? Math.Max(1, (int)Variant) : 0;

    // A rock of the sharp kind.
    public readonly bool Sharp => Kind == NodeKind.Rock && Variant == 3;
    // A stone in one of the caves.
    public readonly bool InCave => Index >= 100 && Index < 244;
    // The buried slots.
    public readonly bool Buried => Index >= 244 && Index < 260;

    // The plain noun for the kind.
    public readonly string KindName => Kind switch { NodeKind.Tree => "tree", NodeKind.Rock => "rock", NodeKind.Ore => "ore", _ => "bush" };

    public readonly string Name => Kind switch
    {
        NodeKind.Tree => Variant switch
        {
            1 => "Tree",
            2 => "Snowy Pine",
            3 => "Dead Tree",
            4 => "Silverbark",
            5 => "Palm",
            6 => "Great Oak",
            7 => "Spire Pine",
            _ => "Pine",
        },
        NodeKind.Rock => Variant == 3 ? "Sharp Rocks" : (Scale > 1.7f ? "Boulder" : "Rock"),
        NodeKind.Ore => Variant switch
        {
            0 => "Cinder Seam",
            1 => "Tawnite Ore",
            2 => "Veldrite Ore",
            _ => "Emberglass",
        },
        _ => Variant switch
        {
            1 => "Cactus",
            2 => "Woodcaps",
            _ => "Berry Bush",
        },
    };
}

// Loose stone across the overworld: how many rocks lie about the land.
[Tunable("stone", "Loose stone: how many rocks lie about the land")]
public static class StoneRules
{
    // How much of the stone is actually used: 1 all of it, 0.5 half, 0 none.
    public static double Share = 1;

    // How common loose stone is on each kind of ground.
    public static double Meadow = 0.30;
    public static double Bare = 0.42;
    public static double Hills = 0.50;
    public static double Boulders = 0.15;
}
