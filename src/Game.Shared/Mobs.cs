/*
 * Defines creature types and the helpers that place riders and build hit boxes for them, plus
 * seeded randomness, integer hashing, simplex noise and ore tuning values. A MobType carries
 * serialized properties and JSON-ignored tuning fields whose initializers act as defaults, and the
 * Builtin table overrides only what each creature needs. Mobs.Seat and Mobs.SeatAt turn a type's
 * authored boxes, or a per-body fallback, into rider offsets scaled by Mobs.Scale. Mobs.Boxes
 * builds hit boxes once and stores them on the type. Simplex2 shuffles its permutation with Rng,
 * so equal seeds give equal noise.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;

namespace Game.Shared;

/// <summary>One possible drop from a mob's table.</summary>
public sealed record MobDrop(string Item, int Min, int Max, float Chance = 1f);

/// <summary>A creature type as loaded from content/mobs/*.toml.</summary>
public sealed class MobType
{
    public string Id { get; set; } = "";
    public string Name { get; set; } = "";
    public int Kind { get; set; }
    /// <summary>
    /// Drives the body-name switches in Size, Seat and Boxes; a name none of them list falls to
    /// each switch's default arm.
    /// </summary>
    public string Body { get; set; }
    /// <summary>
    /// Read only through Mobs.Scale, which treats zero or a negative value as 1.
    /// </summary>
    public float Scale { get; set; }
    public uint Color { get; set; }
    public uint Color2 { get; set; }
    public float Health { get; set; }
    /// <summary>
    /// Each box is read as a centre (X, Y, Z) with full extents (W, H, D), so its faces lie at
    /// centre plus or minus half the extent. Null or empty means the type uses the per-body tables.
    /// </summary>
    public List<ItemBox> Boxes { get; set; }
    /// <summary>
    /// Seat spreads riders over Math.Max(1, Seats) slots, so 0 still lays out one seat.
    /// </summary>
    public int Seats { get; set; }
    public bool Saddle { get; set; }
    public bool Floats { get; set; }
    public float Speed { get; set; }
    public string Fleece { get; set; }
    public string Packs { get; set; }
    public bool Swims { get; set; }
    /// <summary>
    /// The JSON-ignored fields below are left out of JSON serialization, so their initializers are
    /// the values a type keeps unless code sets them, as the Builtin entries do.
    /// </summary>
    [System.Text.Json.Serialization.JsonIgnore]
    public float Walk = 1.6f;
    [System.Text.Json.Serialization.JsonIgnore]
    public float Run = 6f;
    [System.Text.Json.Serialization.JsonIgnore]
    public float Reach = 1.7f;
    [System.Text.Json.Serialization.JsonIgnore]
    public float Cooldown = 1f;
    [System.Text.Json.Serialization.JsonIgnore]
    public float Sight = 12f;
    [System.Text.Json.Serialization.JsonIgnore]
    public int Group = 1;
    [System.Text.Json.Serialization.JsonIgnore]
    public int Weight = 1;
    [System.Text.Json.Serialization.JsonIgnore]
    public System.Collections.Generic.List<MobDrop> Drops = new();
    [System.Text.Json.Serialization.JsonIgnore]
    public float Depth = 1f;

    /// <summary>
    /// True for swimmers and for shore creatures alike.
    /// </summary>
    [System.Text.Json.Serialization.JsonIgnore]
    public bool Sea => Swims || Shore;
    /// <summary>
    /// Kind is clamped before the cast, so a Kind of 5 yields the same Temper as 2, and a negative
    /// Kind yields the same as 0.
    /// </summary>
    [System.Text.Json.Serialization.JsonIgnore]
    public Temper Temper => (Temper)Math.Clamp(Kind, 0, 2);
    [System.Text.Json.Serialization.JsonIgnore]
    public float Damage;
    [System.Text.Json.Serialization.JsonIgnore]
    public bool Night;
    [System.Text.Json.Serialization.JsonIgnore]
    public bool Cave;
    [System.Text.Json.Serialization.JsonIgnore]
    public int Coins;
    [System.Text.Json.Serialization.JsonIgnore]
    public bool Custom;
    [System.Text.Json.Serialization.JsonIgnore]
    public bool Lands;
    [System.Text.Json.Serialization.JsonIgnore]
    public bool Shore;

    /// <summary>Hit boxes computed once by <see cref="Mobs.Boxes"/>: the hit test asks per swing.</summary>
    [System.Text.Json.Serialization.JsonIgnore]
    public HitBox[] HitCache;
}

/// <summary>Everything clients and HUDs need for one living mob.</summary>
public sealed class MobInfo
{
    public int I { get; set; }
    public string Type { get; set; } = "";
    public string Name { get; set; }
    public float X { get; set; }
    public float Y { get; set; }
    public float Z { get; set; }
    public float Yaw { get; set; }
    public int H { get; set; }
    public int A { get; set; }
    public List<int> R { get; set; }
    public string O { get; set; }
}

/// <summary>Compact snapshot of one mob's position and state.</summary>
public sealed class MobSnap
{
    /// <summary>
    /// Holds the position and state fields of MobInfo without the type, name, R or O.
    /// </summary>
    public int I { get; set; }
    public float X { get; set; }
    public float Y { get; set; }
    public float Z { get; set; }
    public float Yaw { get; set; }
    public int H { get; set; }
    public int A { get; set; }
}

public static class Mobs
{
    /// <summary>
    /// Every name here has an arm in Size. Boxes has an arm for each name except wolf, which gets
    /// WolfBoxes through its default arm.
    /// </summary>
    public static readonly string[] Bodies = { "rabbit", "deer", "boar", "wolf", "bear", "stalker", "horse", "pig", "sheep", "boat", "fish", "turtle", "shark", "crab" };

    public const float Hips = 0.86f;

    /// <summary>
    /// Entries rely on the field initializers for anything they skip. The rabbit, for example,
    /// keeps Reach 1.7 and Cooldown 1 and has Damage 0. The boat sets Walk, Run, Sight and Weight
    /// to 0.
    /// </summary>
    public static readonly MobType[] Builtin =
    {
        new() { Id="rabbit", Name="Rabbit", Kind=0, Body="rabbit", Color=0xb9a68a, Color2=0xece4d4, Health=8, Walk=1.5f, Run=6.6f, Sight=6f, Group=2, Weight=5, Drops={new("meat",1,1), new("hide",0,1)} },
        new() { Id="deer", Name="Deer", Kind=0, Body="deer", Color=0xa8713f, Color2=0xe6d2ae, Health=30, Walk=1.7f, Run=7.4f, Sight=9f, Group=3, Weight=5, Drops={new("meat",2,3), new("hide",1,2)} },
        new() { Id="boar", Name="Boar", Kind=1, Body="boar", Color=0x5b4636, Color2=0xd9cdb4, Health=45, Walk=1.4f, Run=5.6f, Damage=9, Reach=1.7f, Cooldown=1.1f, Sight=12, Group=2, Weight=4, Coins=2, Drops={new("meat",2,3), new("hide",1,1), new("boar_tusk",1,1,0.4f)} },
        new() { Id="bear", Name="Bear", Kind=1, Body="bear", Color=0x4a3524, Color2=0x8a6a48, Health=120, Walk=1.3f, Run=5.9f, Damage=20, Reach=2.2f, Cooldown=1.4f, Sight=12, Group=1, Weight=1, Coins=8, Drops={new("meat",4,6), new("hide",2,3), new("bear_claw",1,1,0.6f)} },
        new() { Id="wolf", Name="Wolf", Kind=2, Body="wolf", Color=0x70757a, Color2=0xd8dadb, Health=36, Walk=1.9f, Run=6.3f, Damage=6, Reach=1.7f, Cooldown=1.2f, Sight=15, Group=2, Weight=4, Coins=3, Drops={new("hide",1,1), new("meat",0,1), new("wolf_fang",1,1,0.45f), new("tonic_fleet",1,1,0.03f)} },
        new() { Id="stalker", Name="Night Stalker", Kind=2, Body="stalker", Color=0x2e3a36, Color2=0xe4552b, Health=55, Walk=1.3f, Run=5.3f, Damage=13, Reach=1.9f, Cooldown=1.2f, Sight=20, Night=true, Cave=true, Group=2, Weight=3, Coins=8, Drops={new("teleport_ball",1,1,0.1f), new("gloom_dust",1,2,0.5f), new("stalker_eye",1,1,0.3f), new("tonic_owleyes",1,1,0.04f), new("burst_venom",1,1,0.04f)} },
        new() { Id="horse", Name="Horse", Kind=0, Body="horse", Color=0x8a5a32, Color2=0x2e2420, Health=90, Walk=1.8f, Run=8.5f, Sight=2.4f, Group=3, Weight=2, Seats=1, Saddle=true, Speed=12.5f, Drops={new("meat",2,3), new("hide",1,2)} },
        new() { Id="pig", Name="Pig", Kind=0, Body="pig", Color=0xe2a69c, Color2=0xc8847c, Health=30, Walk=1.3f, Run=5.2f, Sight=2, Group=3, Weight=4, Seats=1, Saddle=true, Speed=8.4f, Drops={new("meat",3,4)} },
        new() { Id="sheep", Name="Sheep", Kind=0, Body="sheep", Color=0xede8dc, Color2=0x3a3230, Health=28, Walk=1.3f, Run=5, Sight=1.8f, Group=4, Weight=4, Fleece="wool", Drops={new("meat",1,2), new("wool",1,1)} },

        new() { Id="boat", Name="Boat", Kind=0, Body="boat", Color=0xaa7a4a, Color2=0x5e4026, Health=150, Walk=0, Run=0, Sight=0, Group=1, Weight=0, Seats=2, Floats=true, Speed=9, Packs="boat", Drops={new("wood",6,10)} },
        new() { Id="fish", Name="Fish", Kind=0, Body="fish", Color=0x6fa0bc, Color2=0xe8eef0, Health=6, Walk=1.1f, Run=5.6f, Sight=4.5f, Group=6, Weight=7, Swims=true, Depth=1.1f, Drops={new("fish",1,1)} },
        new() { Id="turtle", Name="Turtle", Kind=0, Body="turtle", Color=0x5e7a4a, Color2=0xc9b98a, Health=40, Walk=0.9f, Run=2.4f, Sight=3, Group=2, Weight=2, Swims=true, Lands=true, Depth=0.9f, Drops={new("turtle_shell",1,1), new("meat",1,2)} },
        new() { Id="shark", Name="Shark", Kind=2, Body="shark", Color=0x5b6b78, Color2=0xe4e8ea, Health=110, Walk=2.1f, Run=6.2f, Damage=16, Reach=2.1f, Cooldown=1.3f, Sight=18, Group=1, Weight=1, Coins=10, Swims=true, Depth=3.2f, Drops={new("meat",3,5), new("hide",1,2), new("shark_fin",1,1,0.75f), new("tonic_gills",1,1,0.05f)} },
        new() { Id="crab", Name="Crab", Kind=0, Body="crab", Color=0xc8552e, Color2=0xedc29a, Health=10, Walk=0.9f, Run=3.6f, Sight=4, Group=3, Weight=3, Shore=true, Drops={new("meat",1,1)} },
    };

    /// <summary>
    /// Both values are forwarded from Living rather than stored here.
    /// </summary>
    public static double FleeceSeconds => Living.FleeceSeconds;
    public static int MaxOwned => Living.MaxOwned;

    /// <summary>Width and height of the catch box per body.</summary>
    public static (float Width, float Height) Size(string body) => body switch
    {
        "rabbit" => (0.25f, 0.45f), "deer" => (0.5f, 1.45f), "boar" => (0.5f, 0.9f),
        "wolf" => (0.45f, 0.95f), "bear" => (0.75f, 1.5f), "stalker" => (0.4f, 2f),
        "horse" => (0.6f, 1.75f), "pig" => (0.42f, 0.8f), "sheep" => (0.48f, 1.0f),
        "boat" => (1.1f, 0.6f), "fish" => (0.2f, 0.26f), "turtle" => (0.42f, 0.42f),
        "shark" => (0.6f, 1f), "crab" => (0.3f, 0.26f),
        _ => (0.45f, 1f)
    };

    /// <summary>Offset of a rider-seat above the ground, before scaling and yaw. 0 is who drives.</summary>
    public static System.Numerics.Vector3 Seat(MobType type, int seat)
    {
        // A mob with an authored body says where its people sit, from the same numbers it is drawn with.
        var list = type.Boxes;
        // A null or empty box list skips this branch and uses the fixed per-body offsets below.
        if (list is { Count: > 0 })
        {
            // The seat height is the highest top face among the authored boxes.
            var top = list.Max(b => b.Y + b.H / 2f);
            // Back and front are the lowest and highest Z faces, giving the body's length along Z.
            var back = list.Min(b => b.Z - b.D / 2f);
            var front = list.Max(b => b.Z + b.D / 2f);
            var seats = Math.Max(1, type.Seats);
            // One seat sits midway along the length. With several seats the length is split into
            // equal slots, and seat 0 takes the slot at the front face. With front 1, back -1 and
            // 2 seats, seat 0 lands at z 0.5 and seat 1 at z -0.5.
            float seatZ = seats == 1 ? (front + back) / 2f : front + (back - front) * (seat + 0.5f) / seats;
            // Authored offsets are in unscaled body units, so the type's scale is applied to all
            // three axes.
            return new System.Numerics.Vector3(0, top, seatZ) * Mobs.Scale(type);
        }
        // In the fallback table the boat puts seat 0 at z -0.62 and any other seat at 0.5.
        // Unlisted bodies sit at 95% of their catch-box height and move 0.5 further back for each
        // seat index.
        System.Numerics.Vector3 at = type.Body switch
        {
            "horse" => new System.Numerics.Vector3(0f, 1.68f, -0.12f),
            "pig" => new System.Numerics.Vector3(0f, 0.92f, -0.06f),
            "boat" => new System.Numerics.Vector3(0f, 0.34f, seat == 0 ? -0.62f : 0.5f),
            "fish" => new System.Numerics.Vector3(0f, 0.18f, 0.12f),
            _ => new System.Numerics.Vector3(0f, Size(type.Body).Height * 0.95f, -0.1f - seat * 0.5f)
        };
        return at * Mobs.Scale(type);
    }

    /// <summary>
    /// A non-positive Scale means unset, so the mount is drawn at unit size.
    /// </summary>
    public static float Scale(MobType type) => type.Scale > 0 ? type.Scale : 1f;

    /// <summary>Where rider <paramref name="seat"/> sits after the mount's turn - not baked, because yaw moves every frame.</summary>
    public static System.Numerics.Vector3 SeatAt(MobType type, int seat, float yaw)
    {
        var at = Seat(type, seat);
        // Rotation is about the vertical axis only, so the seat height is left unchanged.
        float s = MathF.Sin(yaw), c = MathF.Cos(yaw);
        // With yaw = π/2 (s = 1, c = 0), an offset of (0, 1, 1) becomes (1, 1, 0): the forward
        // offset swings onto +X.
        return new System.Numerics.Vector3(at.X * c + at.Z * s, at.Y, -at.X * s + at.Z * c);
    }

    /// <summary>Hit boxes from the authored body, or a per-body shape when none is authored.</summary>
    public static HitBox[] Boxes(MobType type)
    {
        var list = type.Boxes;
        // Cached the first time a swing asks: the boxes do not change while the process runs.
        if (type.HitCache != null) return type.HitCache;
        // Up to 24 authored boxes each become a hit box grown by 0.04 on every face, with the
        // bottom clamped at 0; a box at X 0 with W 0.5 spans -0.29..0.29. A list over 24 collapses
        // into one padded bounding box. With no list, a per-body table is used.
        var hit = list is { Count: > 0 and <= 24 }
            ? list.Select(b => new HitBox(b.X - b.W / 2 - 0.04f, b.X + b.W / 2 + 0.04f,
                Math.Max(0f, b.Y - b.H / 2 - 0.04f), b.Y + b.H / 2 + 0.04f,
                b.Z - b.D / 2 - 0.04f, b.Z + b.D / 2 + 0.04f)).ToArray()
            : list is { Count: > 0 }
            ? new[]
            {
                new HitBox(list.Min(b => b.X - b.W / 2) - 0.04f, list.Max(b => b.X + b.W / 2) + 0.04f,
                    Math.Max(0f, list.Min(b => b.Y - b.H / 2) - 0.04f), list.Max(b => b.Y + b.H / 2) + 0.04f,
                    list.Min(b => b.Z - b.D / 2) - 0.04f, list.Max(b => b.Z + b.D / 2) + 0.04f)
            }
            : type.Body switch
            {
                "rabbit" => RabbitBoxes, "deer" => DeerBoxes, "boar" => BoarBoxes, "bear" => BearBoxes,
                "stalker" => StalkerBoxes, "horse" => HorseBoxes, "pig" => PigBoxes, "sheep" => SheepBoxes,
                "boat" => BoatBoxes, "fish" => FishBoxes, "turtle" => TurtleBoxes,
                "shark" => SharkBoxes, "crab" => CrabBoxes,
                _ => WolfBoxes
            };
        // For built-in bodies the stored array is the shared static table, so every type with that
        // body holds the same array instance.
        return type.HitCache = hit;
    }
    /// <summary>
    /// Arguments are ordered min X, max X, min Y, max Y, min Z, max Z, matching how authored boxes
    /// are converted above. Y starts at the ground and +Z reaches toward the head.
    /// </summary>
    static readonly HitBox[] RabbitBoxes =
    {
        new(-0.17f, 0.17f, 0f, 0.36f, -0.27f, 0.20f),   // body
        new(-0.14f, 0.14f, 0.14f, 0.58f, 0.10f, 0.40f), // head, reaching forward
    };
    static readonly HitBox[] DeerBoxes =
    {
        new(-0.25f, 0.25f, 0f, 1.24f, -0.68f, 0.58f),
        new(-0.2f, 0.2f, 1.0f, 1.76f, 0.38f, 1.06f),
    };
    static readonly HitBox[] BoarBoxes =
    {
        new(-0.3f, 0.3f, 0f, 0.98f, -0.60f, 0.52f),
        new(-0.24f, 0.24f, 0.34f, 0.9f, 0.45f, 0.99f),
    };
    static readonly HitBox[] WolfBoxes =
    {
        new(-0.23f, 0.23f, 0f, 0.92f, -0.62f, 0.50f),
        new(-0.19f, 0.19f, 0.58f, 1.14f, 0.40f, 0.93f),
    };
    static readonly HitBox[] BearBoxes =
    {
        new(-0.43f, 0.43f, 0f, 1.46f, -0.78f, 0.76f),
        new(-0.3f, 0.3f, 0.7f, 1.4f, 0.66f, 1.31f),
    };
    static readonly HitBox[] HorseBoxes =
    {
        new(-0.33f, 0.33f, 0f, 1.60f, -0.95f, 0.85f),
        new(-0.2f, 0.2f, 1.25f, 2.2f, 0.60f, 1.55f),
    };
    static readonly HitBox[] PigBoxes =
    {
        new(-0.3f, 0.3f, 0f, 0.8f, -0.56f, 0.5f),
        new(-0.22f, 0.22f, 0.22f, 0.8f, 0.4f, 0.98f),
    };
    static readonly HitBox[] SheepBoxes =
    {
        new(-0.36f, 0.36f, 0f, 1.0f, -0.6f, 0.52f),
        new(-0.18f, 0.18f, 0.5f, 1.12f, 0.42f, 0.92f),
    };
    /// <summary>
    /// The boat and fish boxes start below Y 0, unlike the ground creatures whose boxes start at 0.
    /// </summary>
    static readonly HitBox[] BoatBoxes = { new(-0.72f, 0.72f, -0.15f, 0.5f, -1.55f, 1.55f) };
    static readonly HitBox[] FishBoxes = { new(-0.16f, 0.16f, -0.08f, 0.34f, -0.40f, 0.38f) };
    static readonly HitBox[] TurtleBoxes =
    {
        new(-0.36f, 0.36f, 0f, 0.44f, -0.48f, 0.42f),
        new(-0.13f, 0.13f, 0.10f, 0.40f, 0.36f, 0.74f),
    };
    /// <summary>
    /// The third box is narrow and sits above the body span in Y.
    /// </summary>
    static readonly HitBox[] SharkBoxes =
    {
        new(-0.36f, 0.36f, 0f, 0.74f, -1.45f, 0.90f),
        new(-0.30f, 0.30f, 0.06f, 0.64f, 0.85f, 1.55f),
        new(-0.09f, 0.09f, 0.66f, 1.1f, -0.35f, 0.2f),
    };
    static readonly HitBox[] CrabBoxes = { new(-0.34f, 0.34f, 0f, 0.30f, -0.22f, 0.24f) };
    /// <summary>
    /// Three boxes stack from 0 to 2.1 in Y, close to the 2-unit height Size gives this body.
    /// </summary>
    static readonly HitBox[] StalkerBoxes =
    {
        new(-0.25f, 0.25f, 0f, 1.0f, -0.17f, 0.22f),
        new(-0.37f, 0.37f, 0.6f, 1.76f, -0.04f, 0.52f),
        new(-0.21f, 0.21f, 1.6f, 2.10f, 0.24f, 0.72f),
    };
}

/// <summary>Seeded 32-bit generator; deliberately platform-stable, unlike <see cref="System.Random"/>.</summary>
public struct Rng
{
    /// <summary>
    /// Rng is a struct, so a copy carries the same state and repeats the same sequence from that
    /// point.
    /// </summary>
    uint _state;

    public Rng(uint seed) => _state = seed;

    public double Next()
    {
        // Each call advances the state by a fixed odd step. Arithmetic here is unchecked, so uint
        // overflow wraps.
        _state += 0x6D2B79F5;
        uint t = _state;
        // Xor-shifts and multiplies scramble the stepped state, so consecutive states give
        // unrelated outputs.
        t = (t ^ (t >> 15)) * (t | 1);
        t ^= t + ((t ^ (t >> 7)) * (t | 61));
        // Dividing a 32-bit value by 2^32 gives a result in [0, 1); the largest value is (2^32 -
        // 1) / 2^32.
        return (t ^ (t >> 14)) / 4294967296.0;
    }

    /// <summary>
    /// Same draw as Next, narrowed to float precision.
    /// </summary>
    public float NextF() => (float)Next();
}

/// <summary>Integer-hash noise, stable across platforms.</summary>
public static class Hash
{
    public static uint H2(int x, int y, int seed)
    {
        // The int products overflow and wrap in the default unchecked context, which is part of
        // the mixing.
        int h = x * 374761393 + y * 668265263 + seed * 1274126177;
        // Casting to uint makes the shift logical, so the sign bit is not copied into the high
        // bits before the xor.
        h = (h ^ (int)((uint)h >> 13)) * 1274126177;
        return (uint)(h ^ (int)((uint)h >> 16));
    }
}

/// <summary>2D simplex noise over a seeded permutation, in -1..1.</summary>
public sealed class Simplex2
{
    /// <summary>
    /// Eight 2D gradient directions stored as x,y pairs; a corner picks pair g/2 through the
    /// permutation mod 8.
    /// </summary>
    static readonly double[] Grad = { 1, 1, -1, 1, 1, -1, -1, -1, 1, 0, -1, 0, 0, 1, 0, -1 };
    /// <summary>
    /// F2 skews input coordinates onto the triangular simplex grid, and G2 undoes that skew.
    /// </summary>
    const double F2 = 0.3660254037844386;
    const double G2 = 0.21132486540518713;

    /// <summary>
    /// Doubled to 512 entries so lookups such as ii + 1 + _perm[jj + 1], which can reach 511, need
    /// no extra wrap.
    /// </summary>
    readonly byte[] _perm = new byte[512];

    public Simplex2(uint seed)
    {
        var rng = new Rng(seed);
        var table = new byte[256];
        for (int i = 0; i < 256; i++) table[i] = (byte)i;
        // A Fisher-Yates shuffle from the top down. Next is below 1, so j stays within 0..i, and
        // equal seeds give equal tables.
        for (int i = 255; i > 0; i--)
        {
            int j = (int)(rng.Next() * (i + 1));
            (table[i], table[j]) = (table[j], table[i]);
        }

        // The second half repeats the first, keeping an index i and i + 256 equivalent.
        for (int i = 0; i < 512; i++) _perm[i] = table[i & 255];
    }

    public double Noise(double xin, double yin)
    {
        double s = (xin + yin) * F2;
        // Skewing finds the cell whose first corner is (i, j).
        int i = (int)Math.Floor(xin + s), j = (int)Math.Floor(yin + s);
        double t = (i + j) * G2;
        double x0 = xin - (i - t), y0 = yin - (j - t);
        // Whichever of x0 and y0 is larger picks the middle corner of the triangle: (1, 0) when x0
        // > y0, otherwise (0, 1).
        int i1 = x0 > y0 ? 1 : 0, j1 = 1 - i1;
        double x1 = x0 - i1 + G2, y1 = y0 - j1 + G2;
        double x2 = x0 - 1 + 2 * G2, y2 = y0 - 1 + 2 * G2;
        int ii = i & 255, jj = j & 255;
        double n = 0;
        // A corner contributes only within squared distance 0.5, weighted by (0.5 - d²)^4 times
        // its gradient's dot product with the offset.
        double t0 = 0.5 - x0 * x0 - y0 * y0;
        if (t0 > 0) { int g = _perm[ii + _perm[jj]] % 8 * 2; t0 *= t0; n += t0 * t0 * (Grad[g] * x0 + Grad[g + 1] * y0); }
        double t1 = 0.5 - x1 * x1 - y1 * y1;
        if (t1 > 0) { int g = _perm[ii + i1 + _perm[jj + j1]] % 8 * 2; t1 *= t1; n += t1 * t1 * (Grad[g] * x1 + Grad[g + 1] * y1); }
        double t2 = 0.5 - x2 * x2 - y2 * y2;
        if (t2 > 0) { int g = _perm[ii + 1 + _perm[jj + 1]] % 8 * 2; t2 *= t2; n += t2 * t2 * (Grad[g] * x2 + Grad[g + 1] * y2); }
        // The sum is scaled toward -1..1. At input (0, 0) the first corner's offset is zero and
        // the other two lie beyond the radius, so the result is 0.
        return 70.0 * n;
    }
}

/// <summary>Ore in the ground: how tough each kind is, where it belongs, and when it comes back.</summary>
[Tunable("ores", "Ore in the ground")]
public static class OreRules
{
    /// <summary>Hammer hits per stage for an ore variant, kept within 1..200.</summary>
    public static int Hits(int variant) => Math.Clamp(variant switch { 1 => TawniteHits, 2 => VeldriteHits, _ => EmberglassHits }, 1, 200);

    /// <summary>Loose stones left at this depth, blended from <see cref="TraceStones"/> to <see cref="TraceStonesDeep"/>.</summary>
    public static int Stones(float depth)
    {
        // Only the bands' own span says how deep a find is, so the curve names that span instead of a constant.
        float span = MathF.Max(1, EmberglassDepthMax - TawniteDepthMin);
        // The fraction runs from TawniteDepthMin to EmberglassDepthMax. With defaults (span 28),
        // depth 16 gives f 0.5 and 7 + (2 - 7) × 0.5 = 4.5, which MathF.Round takes to the even
        // value 4. Depth 2 or less gives 7, and 30 or more gives 2.
        float f = Math.Clamp((depth - TawniteDepthMin) / span, 0, 1);
        // The final count is held within 0..24 whatever the tuning values are.
        return Math.Clamp((int)MathF.Round(TraceStones + (TraceStonesDeep - TraceStones) * f), 0, 24);
    }

    public static float TawniteShare = 0.12f;
    public static float VeldriteShare = 0.08f;
    public static float EmberglassShare = 0.04f;

    public static float TawniteMinGround = 3f, VeldriteMinGround = 8f, EmberglassMinGround = 16f;

    public static float AboveSea = 0.6f, SpawnClear = 40f;

    public static float SurfaceTawniteKept = 0.5f;

    /// <summary>
    /// TawniteDepthMin and EmberglassDepthMax also bound the span Stones blends over, so changing
    /// them shifts stone counts at every depth.
    /// </summary>
    public static float TawniteDepthMin = 2f, TawniteDepthMax = 5f, VeldriteDepthMin = 6f, VeldriteDepthMax = 14f, EmberglassDepthMin = 15f, EmberglassDepthMax = 30f, ShowWithin = 0.35f;

    /// <summary>
    /// Read by Hits, which clamps each value into 1..200.
    /// </summary>
    public static int TawniteHits = 8, VeldriteHits = 9, EmberglassHits = 7;

    public static float RegrowMinutes = 180f;

    public static float UncoverXp = 2f, DigHarder = 0.2f;

    /// <summary>
    /// TraceStones applies at the shallowest depth and TraceStonesDeep at the deepest, with a
    /// linear blend between them in Stones.
    /// </summary>
    public static int TraceStones = 7, TraceStonesDeep = 2;
    public static float TraceSpread = 2.4f;
}
