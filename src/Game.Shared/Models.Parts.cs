using System.Collections.Generic;
using System.Numerics;

namespace Game.Shared;

/// <summary>
/// The small finished things: water works, crops, and the creatures.
/// Split from <see cref="ItemModels"/> as those things came — a stew of
/// everything wanted tidying.  Same builders: proportion to the joint
/// grid puts them in the hand.
/// </summary>
internal static class WaterModels
{
    /// <summary>
    /// Colours shared by every model in this class. ItemBox takes them as plain uint values, so
    /// changing one recolours each part that names it.
    /// </summary>
    private const uint Plank = 0xAA7A4A, PlankDark = 0x765232;
    private const uint Iron = 0x46484E, Steel = 0x7C8088;
    private const uint Copper = 0xD9924B, CopperDark = 0x9A5E2C;
    private const uint Water = 0x3F9BD6, WaterLight = 0x8FD0F0;
    private const uint Glass = 0xBFE4EA, GlassEdge = 0x8FC4CE;
    private const uint Teal = 0x57C2B8, TealDark = 0x2C7A78;
    private const uint Soil = 0x5A4030, SoilDark = 0x3E2C20, Leaf = 0x4C9A52;

    /// <summary>
    /// B is the only builder made here. The rest pass their arguments straight to ItemModels, so a
    /// part drawn here and one drawn there come out alike. In every call x, y, z place the part and
    /// w, h, d size it; most models centre on z 0.12.
    /// </summary>
    private static ItemBox B(float x, float y, float z, float w, float h, float d, uint c) =>
        new(x, y, z, w, h, d, c);
    /// <summary>
    /// Unlike the others, W has no default taper, so every call must give one. Plot passes 0.8 and
    /// -0.8 for its two leaves.
    /// </summary>
    private static ItemBox W(float x, float y, float z, float w, float h, float d, uint c, float taper) =>
        ItemModels.W(x, y, z, w, h, d, c, taper);
    /// <summary>
    /// Round defaults to 1 unless a call says otherwise; Battery passes 0.4.
    /// </summary>
    private static ItemBox Rn(float x, float y, float z, float w, float h, float d, uint c, float round = 1f) =>
        ItemModels.Rn(x, y, z, w, h, d, c, round);
    /// <summary>
    /// Taper and round default to 0 for Cx, Cy and Cz, so a call that names neither passes zeros on
    /// to ItemModels.
    /// </summary>
    private static ItemBox Cx(float x, float y, float z, float w, float h, float d, uint c, float taper = 0f, float round = 0f) =>
        ItemModels.Cx(x, y, z, w, h, d, c, taper, round);
    private static ItemBox Cy(float x, float y, float z, float w, float h, float d, uint c, float taper = 0f, float round = 0f) =>
        ItemModels.Cy(x, y, z, w, h, d, c, taper, round);
    private static ItemBox Cz(float x, float y, float z, float w, float h, float d, uint c, float taper = 0f, float round = 0f) =>
        ItemModels.Cz(x, y, z, w, h, d, c, taper, round);

    /// <summary>A wooden pail, open top.</summary>
    public static List<ItemBox> Bucket(bool full)
    {
        // The body spans y -0.105 to 0.075 (centre -0.015, height 0.18). The rim band and the disc
        // added below sit just over that top, so the open mouth is covered whether full or empty.
        // Only the disc and the glint differ between the two states; everything in this list is
        // shared.
        var r = new List<ItemBox> {
            Cy(0, -0.015f, 0.12f, 0.20f, 0.18f, 0.20f, Plank, taper: -0.26f),
            Cy(0, -0.10f, 0.12f, 0.15f, 0.014f, 0.15f, PlankDark),
            Cy(0, -0.055f, 0.12f, 0.17f, 0.016f, 0.17f, Iron),
            Cy(0, 0.04f,  0.12f, 0.20f, 0.016f, 0.20f, Iron),
            Cy(0, 0.076f, 0.12f, 0.205f, 0.010f, 0.205f, PlankDark),
            // The handle runs over the open top from rim to rim.
            Cy( 0.10f, 0.10f, 0.12f, 0.012f, 0.07f, 0.012f, Iron),
            Cy(-0.10f, 0.10f, 0.12f, 0.012f, 0.07f, 0.012f, Iron),
            Cx(0, 0.135f, 0.12f, 0.21f, 0.012f, 0.014f, Iron),
            Cx(0, 0.135f, 0.12f, 0.07f,  0.024f, 0.024f, Plank),   // the grip
        };
        // Full or empty: the water shows as a disc at the rim.
        r.Add(full
            ? Cy(0, 0.078f, 0.12f, 0.18f, 0.012f, 0.18f, Water)
            : Cy(0, 0.078f, 0.12f, 0.18f, 0.010f, 0.18f, 0x4E3626));
        // The glint's centre is the water disc's top face, 0.078 + 0.012 / 2 = 0.084, so it lies
        // on the surface. An empty bucket gets none.
        if (full) r.Add(Rn(0.03f, 0.084f, 0.10f, 0.05f, 0.004f, 0.03f, WaterLight));
        // Built fresh on each call, as every model here is, so a caller may change the list
        // without touching another.
        return r;
    }

    /// <summary>
    /// Glass, meant to be a windowpane: most of a cube across, thin, with a
    /// darker edge at top and bottom and a pale square off the middle,
    /// because a perfect blank slab reads as a hole.
    /// </summary>
    public static List<ItemBox> Pane() => new()
    {
        B(0f, 0f,      0.12f, 0.22f, 0.22f, 0.02f, Glass),
        B(0f, 0.105f,  0.12f, 0.24f, 0.016f, 0.03f, GlassEdge),
        B(0f, -0.105f, 0.12f, 0.24f, 0.016f, 0.03f, GlassEdge),
        // An off-centre square of paler glass, a glint.
        B(0.045f, 0.04f, 0.132f, 0.05f, 0.09f, 0.004f, 0xEAF8FA),
    };

    /// <summary>
    /// The wooden pipe: an open trough of planks on the body axis with
    /// the water showing, bound in iron at both ends.  Z carries the
    /// direction, so the attitudes turn it the way they turn every long piece.
    /// </summary>
    public static List<ItemBox> WoodPipe() => new()
    {
        B(0, -0.035f, 0.12f, 0.13f, 0.02f, 0.34f, PlankDark),
        B( 0.065f, 0, 0.12f, 0.022f, 0.09f, 0.34f, Plank),
        B(-0.065f, 0, 0.12f, 0.022f, 0.09f, 0.34f, Plank),
        B(0, -0.012f, 0.12f, 0.108f, 0.03f, 0.33f, Water),    // the water showing
        B(0, 0, -0.03f, 0.16f, 0.10f, 0.02f, Iron),
        B(0, 0,  0.27f, 0.16f, 0.10f, 0.02f, Iron),
    };

    /// <summary>
    /// The glass pipe: all of it glass — the whole of it sees the water
    /// pass — with a copper collar at each end, where the pipe meets a body.
    /// </summary>
    public static List<ItemBox> GlassPipe() => new()
    {
        Cz(0, 0, 0.12f, 0.10f, 0.10f, 0.34f, Glass),
        Cz(0, 0, 0.12f, 0.06f, 0.06f, 0.344f, Water),
        Cz(0, 0, -0.03f, 0.13f, 0.13f, 0.03f, Copper),
        Cz(0, 0,  0.27f, 0.13f, 0.13f, 0.03f, Copper),
        Cz(0, 0, 0.12f, 0.12f, 0.12f, 0.015f, CopperDark),    // the seam line
    };

    /// <summary>
    /// Heavy wire: a dark braided core in teal insulation, iron clamps at
    /// the ends; carries more.
    /// </summary>
    public static List<ItemBox> HeavyWire() => new()
    {
        Cz(0, 0,  0.03f, 0.22f, 0.22f, 0.02f, Iron),     // the clamp an end either side
        Cz(0, 0,  0.21f, 0.22f, 0.22f, 0.02f, Iron),
        Cz(0, 0, 0.12f, 0.06f, 0.06f, 0.20f, 0x2B2F36),  // the braid down the lane
        Cz(0, 0, 0.12f, 0.17f, 0.17f, 0.16f, Teal),      // the insulation, short of the clamps
        Cz(0, 0, 0.12f, 0.176f, 0.176f, 0.014f, TealDark),
        Cz(0, 0, 0.075f, 0.176f, 0.176f, 0.012f, TealDark),
        Cz(0, 0, 0.165f, 0.176f, 0.176f, 0.012f, TealDark),
        Cy(0.09f, -0.06f, 0.12f, 0.016f, 0.10f, 0.016f, 0x8FE0D8),   // the grip
    };

    /// <summary>
    /// The water tank: a glass drum on an iron foot, a copper lid with a
    /// cap, and copper ribs around it; the water shows inside.
    /// </summary>
    public static List<ItemBox> Tank() => new()
    {
        Cy(0, -0.12f, 0.12f, 0.24f, 0.03f, 0.24f, Iron),
        Cy(0, 0, 0.12f, 0.20f, 0.22f, 0.20f, Glass),
        Cy(0, -0.03f, 0.12f, 0.204f, 0.15f, 0.204f, Water),
        Cy(0, 0.12f, 0.12f, 0.24f, 0.03f, 0.24f, Copper),
        Cy(0, 0.145f, 0.12f, 0.10f, 0.03f, 0.10f, CopperDark, taper: 0.3f),
        Cy( 0.105f, 0, 0.12f, 0.020f, 0.24f, 0.020f, Copper),
        Cy(-0.105f, 0, 0.12f, 0.020f, 0.24f, 0.020f, Copper),
        Cy(0, 0, 0.015f, 0.020f, 0.24f, 0.020f, Copper),
        Cy(0, 0, 0.225f, 0.020f, 0.24f, 0.020f, Copper),
    };

    /// <summary>
    /// The hand pump: a plank base, a steel column with an iron cap, and an iron spout that runs
    /// out to z 0.235 and turns down there. The handle lies along Z above the cap, from z -0.05 to
    /// 0.17 (centre 0.06, length 0.22), on the iron post at y 0.10 beneath it.
    /// </summary>
    public static List<ItemBox> HandPump() => new()
    {
        B(0, -0.13f, 0.12f, 0.20f, 0.03f, 0.20f, PlankDark),
        Cy(0, -0.02f, 0.12f, 0.075f, 0.20f, 0.075f, Steel),
        Cy(0, 0.085f, 0.12f, 0.10f, 0.03f, 0.10f, Iron, taper: 0.2f),
        // The spout reaches to +Z and turns down at its end.
        Cz(0, 0.03f, 0.19f, 0.045f, 0.045f, 0.10f, Iron),
        Cy(0, 0, 0.235f, 0.04f, 0.05f, 0.04f, Iron),
        Cz(0, 0.12f, 0.06f, 0.026f, 0.03f, 0.22f, Plank),     // the handle
        Cy(0, 0.10f, 0.12f, 0.03f, 0.06f, 0.03f, Iron),
    };

    /// <summary>The electric pump: a teal motor on an iron foot, steel
    /// ends, a copper outlet on top.</summary>
    public static List<ItemBox> Pump() => new()
    {
        B(0, -0.10f, 0.12f, 0.26f, 0.04f, 0.22f, Iron),
        Cz(0, -0.01f, 0.12f, 0.19f, 0.16f, 0.18f, TealDark),   // the motor
        Cz(0, -0.01f, 0.12f, 0.20f, 0.17f, 0.030f, Teal),      // the trim line
        Cx( 0.125f, -0.02f, 0.12f, 0.05f, 0.085f, 0.085f, Steel),
        Cx(-0.125f, -0.02f, 0.12f, 0.05f, 0.085f, 0.085f, Steel),
        Cy(0, 0.085f, 0.12f, 0.05f, 0.04f, 0.05f, Copper),
        Cz(0, -0.01f, 0.215f, 0.10f, 0.10f, 0.015f, Steel), // the start
    };

    /// <summary>The waterwheel: iron axle along X on a wooden stand, two
    /// plank discs, bars both ways and a bucket at each bar's end.</summary>
    public static List<ItemBox> Wheel() => new()
    {
        B(0f, -0.13f, 0.12f, 0.26f, 0.03f, 0.20f, PlankDark),      // the foot
        B( 0.11f, -0.03f, 0.12f, 0.025f, 0.20f, 0.04f, PlankDark),
        B(-0.11f, -0.03f, 0.12f, 0.025f, 0.20f, 0.04f, PlankDark),
        Cx(0f, 0.02f, 0.12f, 0.25f, 0.03f, 0.03f, Iron),           // the axle
        Cx( 0.065f, 0.02f, 0.12f, 0.014f, 0.20f, 0.20f, Plank),
        Cx(-0.065f, 0.02f, 0.12f, 0.014f, 0.20f, 0.20f, Plank),
        B(0f, 0.02f, 0.12f, 0.12f, 0.24f, 0.02f, Plank),           // the X bars,
        B(0f, 0.02f, 0.12f, 0.12f, 0.02f, 0.24f, Plank),           // two flat strips
        B(0f, 0.14f, 0.12f, 0.15f, 0.02f, 0.07f, Plank),           // the buckets:
        B(0f, -0.10f, 0.12f, 0.15f, 0.02f, 0.07f, Plank),          // four square troughs
        B(0f, 0.02f, 0.24f, 0.15f, 0.07f, 0.02f, Plank),           // hung at the ends
        B(0f, 0.02f, 0f, 0.15f, 0.07f, 0.02f, Plank),
        Cx(0f, 0.02f, 0.12f, 0.16f, 0.05f, 0.05f, Copper),         // the hub
    };

    /// <summary>A sprinkler: a short pipe up, a copper head, and a cross
    /// bar with water at its jet ends.</summary>
    public static List<ItemBox> Sprinkler() => new()
    {
        Cy(0, -0.13f, 0.12f, 0.14f, 0.03f, 0.14f, Iron),
        Cy(0, -0.03f, 0.12f, 0.035f, 0.20f, 0.035f, Steel),
        Cy(0, 0.085f, 0.12f, 0.07f, 0.05f, 0.07f, Copper, taper: 0.4f, round: 1f),
        Cx(0f, 0.10f, 0.12f, 0.26f, 0.02f, 0.022f, Steel),
        Cz(0f, 0.10f, 0.12f, 0.022f, 0.02f, 0.26f, Steel),
        Rn(0.125f, 0.112f, 0.12f, 0.022f, 0.022f, 0.022f, WaterLight),
        Rn(-0.125f, 0.112f, 0.12f, 0.022f, 0.022f, 0.022f, WaterLight),
    };

    /// <summary>A spout: a wooden upright with a copper bend over the
    /// plot, its mouth down, with a droplet forming at the lip.</summary>
    public static List<ItemBox> Spout() => new()
    {
        B(0, -0.13f, 0.12f, 0.14f, 0.03f, 0.14f, PlankDark),    // the stand
        Cy(0, -0.02f, 0.12f, 0.05f, 0.20f, 0.05f, Plank),       // the upright, square-ish
        // The short bend, bowing out over the plot: a copper tube along +Z,
        // so a spout has an axis and turns the way the body's does.
        Cz(0, 0.07f, 0.17f, 0.05f, 0.045f, 0.14f, CopperDark),
        Cy(0, 0.04f, 0.23f, 0.045f, 0.06f, 0.045f, Copper, taper: -0.2f),   // the mouth
        Cy(0, -0.03f, 0.23f, 0.020f, 0.06f, 0.020f, Water, taper: 0.7f, round: 1f),   // the drop
    };

    /// <summary>The battery: iron feet, a rounded dark body with a teal
    /// band, a copper and a steel terminal on top, and a charge gauge of
    /// four cells on its face.</summary>
    public static List<ItemBox> Battery() => new()
    {
        B(0f, -0.11f, 0.12f, 0.26f, 0.03f, 0.20f, Iron),           // the feet
        Rn(0f, -0.01f, 0.12f, 0.24f, 0.17f, 0.18f, 0x2B2F36, 0.4f),  // the cladding;
        Rn(0f, -0.01f, 0.12f, 0.25f, 0.03f, 0.19f, TealDark, 0.4f),  // its band
        Cy(-0.07f, 0.09f, 0.12f, 0.04f, 0.04f, 0.04f, Copper),     // the two
        Cy( 0.07f, 0.09f, 0.12f, 0.04f, 0.04f, 0.04f, Steel),      // terminals
        // Three rungs of charge on the face.
        B(-0.075f, 0.03f, 0.212f, 0.04f, 0.03f, 0.006f, 0x6EE682),
        B(-0.025f, 0.03f, 0.212f, 0.04f, 0.03f, 0.006f, 0x6EE682),
        B( 0.025f, 0.03f, 0.212f, 0.04f, 0.03f, 0.006f, 0x6EE682),
        B( 0.075f, 0.03f, 0.212f, 0.04f, 0.03f, 0.006f, 0x3A4048),  // and the empty slot
    };
    /// <summary>A garden plot: a low wooden frame holding soil, graded so
    /// it reads as loose rather than as a pad on the ground.</summary>
    public static List<ItemBox> Plot() => new()
    {
        B(0f, -0.05f, 0.12f, 0.30f, 0.04f, 0.30f, PlankDark),      // the frame
        B(0f, -0.03f, 0.12f, 0.26f, 0.03f, 0.26f, Soil),           // the soil
        Rn(0.04f, -0.012f, 0.10f, 0.10f, 0.012f, 0.08f, SoilDark, 1f),  // a clump
        B( 0.15f, -0.035f, 0.12f, 0.02f, 0.07f, 0.32f, Plank),     // the four
        B(-0.15f, -0.035f, 0.12f, 0.02f, 0.07f, 0.32f, Plank),     // boards of
        B(0f, -0.035f, -0.03f, 0.30f, 0.07f, 0.02f, Plank),        // the border
        B(0f, -0.035f, 0.27f, 0.30f, 0.07f, 0.02f, Plank),

        // A sprout: a stalk and two leaves.
        Cy(0f, 0.02f, 0.12f, 0.016f, 0.07f, 0.016f, Leaf),      // the stalk
        W(0.035f, 0.05f, 0.12f, 0.07f, 0.012f, 0.03f, Leaf, 0.8f),
        W(-0.035f, 0.04f, 0.12f, 0.07f, 0.012f, 0.03f, Leaf, -0.8f),
    };
}
