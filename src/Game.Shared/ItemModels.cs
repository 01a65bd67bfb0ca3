/*
 * Builds item and decoration models as lists of ItemBox values, each made by one of the short
 * factory helpers that set position, size and a packed colour and, depending on the helper, the T,
 * R or A fields. Model methods mix a small shared palette of constants with colours passed in by
 * the caller, and use Mul to derive lighter or darker shades. Axe, Pick and Spade start from the
 * six-box Handle list and append their head parts before converting to an array; the other
 * builders write their boxes directly and return a new array or a new List on every call. Variants
 * come from bool or level parameters or from loops over -1 and 1 that mirror parts.
 */
namespace Game.Shared;

/// <summary>Runtime model builders: flat box lists for every item that
/// isn't hand-hexed (tools, weapons, food, decoration pieces).</summary>
internal static class ItemModels
{
    /// <summary>
    /// Shared palette used by several models. Each value packs three 8-bit channels in bits 16-23,
    /// 8-15 and 0-7, the layout Mul unpacks, so changing one of these shades every model that uses
    /// the constant.
    /// </summary>
    const uint Haft = 0x7E5834;
    const uint HaftDark = 0x5E4026;
    const uint Cord = 0xE2CEA0;
    const uint Leather = 0x4E3626;
    const uint Bone = 0xEDE3CC;
    const uint Iron = 0x46484E;
    const uint Flint = 0x9EA09C;

    /// <summary>
    /// B builds a box from position, size and colour only, leaving T, R and A at whatever ItemBox
    /// gives them. W and Rn below each set one extra field through an object initializer.
    /// </summary>
    internal static ItemBox B(float x, float y, float z, float w, float h, float d, uint c) => new(x, y, z, w, h, d, c);
    internal static ItemBox W(float x, float y, float z, float w, float h, float d, uint c, float taper) => new(x, y, z, w, h, d, c) { T = taper };
    /// <summary>
    /// Rn's round defaults to 1, so calls that leave it out, such as the sword's quillon balls, get
    /// R = 1. Cx, Cy and Cz below default both taper and round to 0 instead.
    /// </summary>
    internal static ItemBox Rn(float x, float y, float z, float w, float h, float d, uint c, float round = 1) => new(x, y, z, w, h, d, c) { R = round };
    /// <summary>
    /// Cx, Cy and Cz differ only in writing 1, 2 or 3 into A. Callers such as the leather pommels
    /// pass taper and round by position, as 0 and 1f, to set R while leaving T at 0.
    /// </summary>
    internal static ItemBox Cx(float x, float y, float z, float w, float h, float d, uint c, float taper = 0, float round = 0) => new(x, y, z, w, h, d, c) { A = 1, T = taper, R = round };
    internal static ItemBox Cy(float x, float y, float z, float w, float h, float d, uint c, float taper = 0, float round = 0) => new(x, y, z, w, h, d, c) { A = 2, T = taper, R = round };
    internal static ItemBox Cz(float x, float y, float z, float w, float h, float d, uint c, float taper = 0, float round = 0) => new(x, y, z, w, h, d, c) { A = 3, T = taper, R = round };

    /// <summary>
    /// Multiplies each of the three channels by k, clamps the result to 0..255 and truncates it. A
    /// k above 1 lightens and a k below 1 darkens. For example, a channel of 88 with k = 1.22 gives
    /// 107.36, so 107, while 220 with k = 1.3 gives 286, clamped to 255.
    /// </summary>
    public static uint Mul(uint c, float k)
    {
        // Shifting before masking isolates one channel per line. The float product is clamped
        // before the cast, so a negative k gives 0 and a large k saturates rather than leaving the
        // uint range.
        uint r = (uint)System.Math.Clamp((c >> 16 & 255) * k, 0, 255);
        uint g = (uint)System.Math.Clamp((c >> 8 & 255) * k, 0, 255);
        uint b = (uint)System.Math.Clamp((c & 255) * k, 0, 255);
        // Reassembles the channels in the same layout. Any bits above bit 23 in the input are
        // dropped from the result.
        return r << 16 | g << 8 | b;
    }

    /// <summary>Pommel-out grip shared by every handheld weapon or tool.</summary>
    static System.Collections.Generic.List<ItemBox> Handle(float length = 0.66f)
    {
        // The haft's centre is set to -0.13 + length / 2 so that, with its depth equal to length,
        // its near end sits at -0.13 for any length. The default 0.66 gives centre 0.20 and a span
        // of -0.13 to 0.53, while Spade's 0.6 gives centre 0.17 and a far end at 0.47. The sleeve,
        // pommel and cord rings use fixed z values and do not move with length.
        float cz = -0.13f + length / 2;
        // A new six-box List is built on each call, so Axe, Pick and Spade can append to it with
        // Add or AddRange without affecting one another.
        return new System.Collections.Generic.List<ItemBox>
        {
            Cz(0, 0, cz, 0.05f, 0.054f, length, Haft),
            Cz(0, 0, 0, 0.058f, 0.062f, 0.2f, HaftDark),
            Cz(0, 0, -0.14f, 0.074f, 0.078f, 0.050f, Leather, 0, 1f),
            // Wrap so the grip doesn't read as a flat stick
            Cz(0, 0, -0.075f, 0.064f, 0.068f, 0.016f, Cord),
            Cz(0, 0, 0, 0.064f, 0.068f, 0.016f, Cord),
            Cz(0, 0, 0.075f, 0.064f, 0.068f, 0.016f, Cord),
        };
    }

    /// <summary>
    /// The head is placed around z 0.42 on the default-length haft, which ends at 0.53. The poll is
    /// on the positive y side and the bit and edge on the negative side, giving 16 boxes in all.
    /// </summary>
    public static ItemBox[] Axe(uint head, uint dark)
    {
        var m = Handle();
        // The edge colour is derived from the head colour, so recolouring the head for another
        // material keeps the edge highlight in step with it.
        uint edgeHi = Mul(head, 1.22f);
        // The two edge wedges at z 0.46 and 0.36 carry opposite tapers (0.5 and -0.5), and the
        // untapered box at z 0.415 fills the gap between them at nearly the same y.
        m.AddRange(new[]
        {
            Rn(0, 0, 0.42f, 0.080f, 0.090f, 0.100f, dark, 0.5f),          // ferrule collar
            W(0, 0.075f, 0.42f, 0.062f, 0.090f, 0.080f, head, 0.3f),      // poll block
            W(0, -0.10f, 0.42f, 0.066f, 0.130f, 0.100f, dark, -0.12f),    // back spine tapering down
            W(0, -0.150f, 0.42f, 0.046f, 0.230f, 0.200f, head, 0.56f),    // broad bit block
            W(0, -0.275f, 0.46f, 0.030f, 0.030f, 0.130f, edgeHi, 0.5f),   // long sharpened edge
            W(0, -0.275f, 0.36f, 0.030f, 0.030f, 0.110f, edgeHi, -0.5f),  // its counter-taper
            B(0, -0.268f, 0.415f, 0.024f, 0.020f, 0.120f, edgeHi),
            // Cord wraps keep the lashing readable at build scale
            Cz(0, 0, 0.35f, 0.066f, 0.070f, 0.020f, Cord),
            Cz(0, 0, 0.49f, 0.066f, 0.070f, 0.020f, Cord),
            Cz(0, 0, 0.525f, 0.040f, 0.044f, 0.030f, HaftDark, 0.4f),     // fat turned pommel
        });
        return m.ToArray();
    }

    /// <summary>
    /// Builds a 13-box double-ended head on the standard Handle: a socket collar, two mirrored arms
    /// of two boxes each, one cord ring and a pommel.
    /// </summary>
    public static ItemBox[] Pick(uint head, uint dark)
    {
        var m = Handle();
        uint edgeHi = Mul(head, 1.22f);
        m.Add(Rn(0, 0, 0.47f, 0.088f, 0.100f, 0.115f, dark, 0.5f));       // socket collar
        // Runs twice, for side = -1 and side = 1. Multiplying both the y offset and the taper by
        // side mirrors each arm, so the head blocks at y ±0.150 and the hooked tips at y ±0.335
        // taper away from the haft on both sides.
        for (int side = -1; side <= 1; side += 2)
        {
            m.Add(W(0, side * 0.150f, 0.466f, 0.062f, 0.220f, 0.088f, head, side * 0.42f));   // head
            m.Add(W(0, side * 0.335f, 0.446f, 0.036f, 0.160f, 0.051f, edgeHi, side * 0.94f)); // hooked tip
        }
        m.Add(Cz(0, 0, 0.395f, 0.066f, 0.070f, 0.020f, Cord));
        m.Add(Cz(0, 0, 0.540f, 0.040f, 0.044f, 0.030f, HaftDark, 0.4f));
        return m.ToArray();
    }

    /// <summary>
    /// Builds its own grip instead of using Handle: a leather grip centred at z 0.02 with three
    /// cord rings 0.065 apart, a cross-guard at 0.14 with mirrored quillons (taper ±0.7 at y
    /// ±0.10), and the blade, fuller and tip beyond it. The result has 17 boxes.
    /// </summary>
    public static ItemBox[] Sword(uint blade, uint dark)
    {
        // bladeHi colours two thin boxes laid over the blade and the tip. Each has the same centre
        // and taper as the box it covers but is 0.012 thick instead of 0.030 and taller in y
        // (0.108 against 0.074, and 0.082 against 0.056), so the lighter colour extends past the
        // blade's edges.
        uint bladeHi = Mul(blade, 1.20f);
        // The blade, centred at 0.52 with depth 0.62, spans 0.21 to 0.83. The tip, centred at 0.90
        // with depth 0.14, starts at exactly 0.83, so moving or resizing one of them opens a gap
        // unless the other follows.
        return new[]
        {
            Rn(0, 0, -0.115f, 0.070f, 0.070f, 0.070f, dark),
            Cz(0, 0, -0.155f, 0.030f, 0.030f, 0.020f, Mul(dark, 1.25f)),
            Cz(0, 0, 0.02f, 0.042f, 0.050f, 0.20f, Leather, 0, 0),
            Cz(0, 0, -0.045f, 0.048f, 0.056f, 0.014f, Cord),
            Cz(0, 0, 0.02f, 0.048f, 0.056f, 0.014f, Cord),
            Cz(0, 0, 0.085f, 0.048f, 0.056f, 0.014f, Cord),
            Rn(0, 0, 0.14f, 0.056f, 0.080f, 0.044f, dark, 0.6f),              // cross-guard
            W(0, 0.10f, 0.143f, 0.044f, 0.150f, 0.038f, dark, 0.7f),          // forward quillon
            W(0, -0.10f, 0.143f, 0.044f, 0.150f, 0.038f, dark, -0.7f),        // rear quillon
            Rn(0, 0.178f, 0.146f, 0.034f, 0.034f, 0.034f, Mul(dark, 1.25f)),  // quillon ball
            Rn(0, -0.178f, 0.146f, 0.034f, 0.034f, 0.034f, Mul(dark, 1.25f)),
            W(0, 0, 0.190f, 0.040f, 0.080f, 0.090f, Mul(dark, 1.15f), 0.2f),  // swelling wheel pommel
            W(0, 0, 0.52f, 0.030f, 0.074f, 0.62f, blade, 0.24f),              // tapering blade
            W(0, 0, 0.52f, 0.012f, 0.108f, 0.62f, bladeHi, 0.24f),           // its ground mid-lighting
            W(0, 0, 0.44f, 0.034f, 0.022f, 0.42f, dark, 0.6f),                // fuller
            W(0, 0, 0.90f, 0.030f, 0.056f, 0.14f, blade, 0.97f),              // tip
            W(0, 0, 0.91f, 0.012f, 0.082f, 0.16f, bladeHi, 0.97f),
        };
    }

    /// <summary>
    /// Uses one long shaft instead of Handle. Centred at 0.36 with length 1.30, it runs from -0.29,
    /// where the butt spike sits, to 1.01, under the lashing rings at 0.93 to 1.00 and the socket
    /// at 1.045. The spearhead wedge at 1.115 tapers with -0.55 and the lighter tip at 1.24 with
    /// 0.97; 13 boxes.
    /// </summary>
    public static ItemBox[] Spear(uint head, uint dark)
    {
        uint bladeHi = Mul(head, 1.20f);
        return new[]
        {
            Cz(0, 0, 0.36f, 0.042f, 0.042f, 1.30f, Haft),                    // long shaft
            Cz(0, 0, -0.29f, 0.054f, 0.054f, 0.07f, dark, -0.7f),            // counter-hilt butt spike
            Cz(0, 0, 0.10f, 0.050f, 0.050f, 0.20f, Leather),                 // hand wrap (grip centre)
            Cz(0, 0, 0.00f, 0.056f, 0.056f, 0.016f, Cord),
            Cz(0, 0, 0.20f, 0.056f, 0.056f, 0.016f, Cord),
            Cz(0, 0, 0.930f, 0.056f, 0.056f, 0.022f, Cord),                  // lashing the head on
            Cz(0, 0, 0.965f, 0.056f, 0.056f, 0.022f, Cord),
            Cz(0, 0, 1.000f, 0.056f, 0.056f, 0.022f, Cord),
            B(0.03f, -0.030f, 0.900f, 0.012f, 0.012f, 0.100f, 0xC8402A),     // wrap end
            Cz(0, 0, 1.045f, 0.050f, 0.050f, 0.08f, dark, 0.3f),             // socket
            W(0, 0, 1.115f, 0.028f, 0.112f, 0.085f, head, -0.55f),           // leaf-blade spearhead
            W(0, 0, 1.240f, 0.026f, 0.112f, 0.165f, bladeHi, 0.97f),
            W(0, 0, 1.180f, 0.036f, 0.022f, 0.22f, dark, 0.8f),              // midrib
        };
    }

    /// <summary>
    /// Calls Handle(0.6), whose haft ends at 0.47, just inside the socket centred at 0.49, then
    /// adds a crossbar, shoulder strap, blade, rounded point and rib, for 12 boxes.
    /// </summary>
    public static ItemBox[] Spade(uint blade, uint dark)
    {
        var m = Handle(0.6f);
        // The crossbar is built with Cx rather than Cz and is centred at z -0.165, beyond the
        // Handle's leather pommel at -0.14. Its 0.14 width runs across the grip in x.
        m.AddRange(new[]
        {
            Cx(0, 0, -0.165f, 0.14f, 0.05f, 0.046f, HaftDark, 0, 1f),    // T-grip arm
            Cz(0, 0, 0.49f, 0.066f, 0.062f, 0.080f, dark, -0.25f),        // socket
            B(0, 0, 0.55f, 0.16f, 0.026f, 0.05f, dark),                   // shoulder strap
            B(0, 0.004f, 0.645f, 0.16f, 0.020f, 0.14f, blade),           // blade body
            W(0, 0.004f, 0.80f, 0.16f, 0.018f, 0.17f, Mul(blade, 1.12f), 0.8f), // rounded point
            W(0, -0.008f, 0.65f, 0.03f, 0.012f, 0.20f, dark, 0.8f),       // rib up the middle
        });
        return m.ToArray();
    }

    /// <summary>
    /// Builds a short handle inline: a 0.20-long haft at z -0.03 with its own pommel and one cord
    /// ring. The neck is offset to y -0.018, and the blade and point both sit at y -0.035, so the
    /// blade lies below the handle's axis. Six boxes.
    /// </summary>
    public static ItemBox[] Trowel(uint blade, uint dark)
    {
        return new[]
        {
            Cz(0, 0, -0.03f, 0.050f, 0.054f, 0.20f, Haft),
            Cz(0, 0, -0.13f, 0.064f, 0.066f, 0.050f, Leather, 0, 1f),
            Cz(0, 0, 0.07f, 0.060f, 0.062f, 0.016f, Cord),
            Cz(0, -0.018f, 0.11f, 0.026f, 0.030f, 0.07f, dark),           // welded neck
            B(0, -0.035f, 0.205f, 0.105f, 0.016f, 0.13f, blade),         // flat blade near a flange
            W(0, -0.035f, 0.31f, 0.105f, 0.014f, 0.108f, Mul(blade, 1.12f), 0.88f), // trowel point
        };
    }

    /// <summary>
    /// A short haft leads to a head made of a collar tapered at -0.55 (z 0.31) and a rounded knob
    /// (z 0.50) in HaftDark darkened to 92%. Four Flint spikes sit at ±0.080 on x and y with
    /// alternating z (0.50, 0.55) and alternating taper sign, and a fifth points out at z 0.62; 12
    /// boxes.
    /// </summary>
    public static ItemBox[] Club()
    {
        // Wrapped wooden shaft with a spiked studded knob
        return new[]
        {
            Cz(0, 0, 0.05f, 0.048f, 0.050f, 0.34f, Haft),
            Cz(0, 0, -0.135f, 0.070f, 0.072f, 0.050f, Leather, 0, 1f),
            Cz(0, 0, -0.06f, 0.058f, 0.060f, 0.016f, Cord),
            Cz(0, 0, 0.02f, 0.058f, 0.060f, 0.016f, Cord),
            Cz(0, 0, 0.310f, 0.110f, 0.110f, 0.220f, HaftDark, -0.55f),
            Cz(0, 0, 0.50f, 0.140f, 0.140f, 0.20f, Mul(HaftDark, 0.92f), 0, 1f),
            Cz(0, 0, 0.33f, 0.090f, 0.090f, 0.02f, Cord),
            W(0.080f, 0, 0.50f, 0.070f, 0.036f, 0.040f, Flint, 0.9f),
            W(-0.080f, 0, 0.55f, 0.070f, 0.036f, 0.040f, Flint, -0.9f),
            W(0, 0.080f, 0.55f, 0.036f, 0.070f, 0.040f, Flint, 0.9f),
            W(0, -0.080f, 0.50f, 0.036f, 0.070f, 0.040f, Flint, -0.9f),
            W(0, 0, 0.62f, 0.036f, 0.040f, 0.070f, Flint, 0.9f),
        };
    }

    /// <summary>
    /// The body, centred at 0.12 with length 0.50, spans -0.13 to 0.37. The two grain nubs at 0.375
    /// and -0.135 straddle those ends. The fork is three small pieces: two Rn boxes with R = 1 and
    /// a tapered Cy stub. Six boxes.
    /// </summary>
    public static ItemBox[] Stick()
    {
        // Twig with a forked end
        return new[]
        {
            Cz(0, 0, 0.12f, 0.036f, 0.038f, 0.50f, 0xB98A52),     // staff body
            Cz(0, 0, 0.375f, 0.028f, 0.030f, 0.012f, 0xD9B77E),   // grain nub
            Cz(0, 0, -0.135f, 0.028f, 0.030f, 0.012f, 0xD9B77E),
            Rn(0.014f, 0.012f, 0.20f, 0.018f, 0.018f, 0.050f, 0x8A5E36, 1), // fork
            Rn(-0.012f, -0.012f, 0.02f, 0.018f, 0.018f, 0.04f, 0x8A5E36, 1),
            Cy(0.006f, 0.03f, 0.27f, 0.014f, 0.050f, 0.014f, 0x8A5E36, 0.6f, 0),
        };
    }

    /// <summary>
    /// The Cz belly, centred at 0.08 with depth 0.36, spans -0.10 to 0.26. Three ring discs, each
    /// smaller and further out (0.262, 0.268, 0.272), cap the front face and two (-0.102, -0.108)
    /// cap the back. Four seam strips run along the sides, and a Cx branch stub carries its own end
    /// disc; 12 boxes.
    /// </summary>
    public static ItemBox[] Log()
    {
        return new[]
        {
            Cz(0, 0, 0.08f, 0.15f, 0.150f, 0.36f, 0x8A5E38),              // belly
            B(0.068f, 0.01f, 0.08f, 0.016f, 0.05f, 0.34f, 0x7C5532),     // log seams
            B(-0.068f, -0.02f, 0.08f, 0.016f, 0.05f, 0.34f, 0x74502E),
            B(0.01f, 0.068f, 0.08f, 0.05f, 0.016f, 0.34f, 0x74502E),
            B(-0.02f, -0.068f, 0.08f, 0.05f, 0.016f, 0.34f, 0x7C5532),
            Cz(0, 0, 0.262f, 0.130f, 0.130f, 0.012f, 0xD9B77E),          // rings on both cut faces
            Cz(0, 0, 0.268f, 0.080f, 0.080f, 0.006f, 0xC29A62),
            Cz(0, 0, 0.272f, 0.030f, 0.030f, 0.004f, 0xA87E4A),
            Cz(0, 0, -0.102f, 0.130f, 0.130f, 0.012f, 0xD9B77E),
            Cz(0, 0, -0.108f, 0.080f, 0.080f, 0.006f, 0xC29A62),
            Cx(0.09f, 0.03f, 0.14f, 0.06f, 0.05f, 0.05f, 0x8A5E36, 0.3f, 0),
            Cx(0.122f, 0.03f, 0.14f, 0.006f, 0.03f, 0.03f, 0xD9B77E),
        };
    }

    /// <summary>
    /// Five overlapping rounded boxes of shrinking size in different greys, plus one flat untapered
    /// chip. Nothing depends on input, so every rock is identical.
    /// </summary>
    public static ItemBox[] Rock()
    {
        return new[]
        {
            Rn(0, -0.03f, 0.08f, 0.22f, 0.14f, 0.24f, 0x8E9090, 0.75f),
            Rn(0.02f, 0.045f, 0.07f, 0.16f, 0.09f, 0.17f, 0x9C9E9C, 0.7f),
            Rn(0.03f, 0.085f, 0.06f, 0.09f, 0.05f, 0.10f, 0xAEB0AE, 0.8f),
            Rn(-0.085f, -0.01f, 0.13f, 0.09f, 0.10f, 0.10f, 0x7E8080, 0.7f),
            Rn(0.09f, -0.04f, 0.00f, 0.08f, 0.08f, 0.09f, 0x868888, 0.7f),
            B(-0.04f, 0.062f, 0.15f, 0.05f, 0.016f, 0.012f, 0x6C6E6E),   // ore glints
        };
    }

    /// <summary>
    /// Five rounded berries of similar size (0.058 to 0.078) cluster near the origin, with a small
    /// highlight on top, a Cy stem and two leaves whose opposite tapers (0.8 and -0.8) mirror them.
    /// Nine boxes.
    /// </summary>
    public static ItemBox[] Berries()
    {
        return new[]
        {
            Rn(0, -0.03f, 0.06f, 0.078f, 0.078f, 0.078f, 0xD8324A),
            Rn(0.06f, -0.01f, 0.08f, 0.068f, 0.068f, 0.068f, 0xC42840),
            Rn(-0.055f, -0.005f, 0.04f, 0.068f, 0.068f, 0.068f, 0xE0405A),
            Rn(0.01f, 0.03f, 0.1f, 0.062f, 0.062f, 0.062f, 0xD8324A),
            Rn(0.02f, 0.035f, 0.02f, 0.058f, 0.058f, 0.058f, 0xB82238),
            Rn(0.012f, -0.008f, 0.094f, 0.018f, 0.018f, 0.014f, 0xF7A0AC), // highlights
            Cy(0, 0.085f, 0.06f, 0.012f, 0.06f, 0.012f, 0x6B4A2A, 0, 0),   // stem
            W(0.04f, 0.1f, 0.06f, 0.08f, 0.012f, 0.045f, 0x58964C, 0.8f),    // leaves
            W(-0.035f, 0.095f, 0.07f, 0.07f, 0.012f, 0.04f, 0x4A8440, -0.8f),
        };
    }

    /// <summary>
    /// The flag changes the three colours and the last detail. Roast adds three grill slashes and
    /// raw adds one marbling box, giving nine or seven boxes.
    /// </summary>
    public static ItemBox[] Meat(bool roast)
    {
        // The casts are needed because a conditional between two int literals has type int, which
        // does not convert to uint implicitly. Solar avoids the cast by giving its literals the u
        // suffix.
        uint lean = (uint)(roast ? 0x8A4A26 : 0xB5443F);
        uint facet = (uint)(roast ? 0x6B3418 : 0xE6C9B8);
        uint fat = (uint)(roast ? 0x5A2C14 : 0x8E2E2C);
        // The lean body, centred at 0.12 with depth 0.24, spans 0.00 to 0.24. The bone shaft at
        // -0.085 (depth 0.13, so -0.15 to -0.02) and its knobs at -0.155 stick out from the near
        // end.
        var m = new System.Collections.Generic.List<ItemBox>
        {
            Cz(0, 0, 0.12f, 0.17f, 0.13f, 0.24f, lean, 0, 1), // lean body (blocky)
            Cz(0, 0, 0.00f, 0.12f, 0.09f, 0.1f, fat, -0.5f, 0), // marbled centre
            Rn(0, 0.058f, 0.12f, 0.11f, 0.02f, 0.15f, facet, 1), // flat up-facing facet
            Cz(0, 0, -0.085f, 0.036f, 0.036f, 0.130f, Bone),  // bone shaft
            Rn(0.016f, 0, -0.155f, 0.04f, 0.04f, 0.04f, Bone, 1), // knobs
            Rn(-0.016f, 0, -0.155f, 0.04f, 0.04f, 0.04f, Bone, 1),
        };
        // The else pairs with this if, because the for loop and its single statement form the if's
        // whole body. The slashes sit at z 0.06, 0.12 and 0.18 and are 0.006 larger than the body
        // in width and height (0.176 × 0.136 against 0.17 × 0.13), so they stand out from it. The
        // raw box at 0.238 lies on the far face, near the body's end at 0.24.
        if (roast)
            for (int i = 0; i < 3; i++)
                m.Add(Cz(0, 0, 0.06f + i * 0.06f, 0.176f, 0.136f, 0.012f, 0x3A1C0C)); // grill slashes
        else
            m.Add(Cz(0, 0, 0.238f, 0.070f, 0.050f, 0.012f, facet)); // raw pink marbling

        return m.ToArray();
    }

    /// <summary>
    /// Five rounded boxes in three off-white shades, the largest centred at z 0.12 and the rest
    /// offset around it. There are no parameters, so every instance is the same.
    /// </summary>
    public static ItemBox[] Wool()
    {
        return new[]
        {
            Rn(0, 0, 0.12f, 0.20f, 0.16f, 0.20f, 0xEDE8DC),
            Rn(0.05f, 0.06f, 0.10f, 0.14f, 0.11f, 0.14f, 0xF7F3EA),
            Rn(-0.06f, -0.03f, 0.17f, 0.13f, 0.12f, 0.12f, 0xDCD5C6),
            Rn(-0.04f, 0.06f, 0.19f, 0.10f, 0.09f, 0.09f, 0xF7F3EA),
            Rn(0.07f, -0.04f, 0.05f, 0.10f, 0.10f, 0.10f, 0xDCD5C6),
        };
    }

    /// <summary>
    /// The two blades are offset ±0.02 in x and 0.012 in y, so they overlap without lying in the
    /// same place. One uses the base colour and the other the colour lightened to 115%. A Cy pivot,
    /// two Cz handles and a rounded Cx grip bar complete six boxes.
    /// </summary>
    public static ItemBox[] Shears(uint blade, uint dark)
    {
        uint bladeHi = Mul(blade, 1.15f);
        return new[]
        {
            W(0.02f, 0, 0.22f, 0.034f, 0.012f, 0.27f, blade, 0.85f),   // right blade
            W(-0.02f, 0.012f, 0.22f, 0.034f, 0.012f, 0.27f, bladeHi, 0.85f), // left blade, offset
            Cy(0, 0.006f, 0.09f, 0.030f, 0.034f, 0.030f, dark),           // pivot
            Cz(0.04f, 0.006f, 0.02f, 0.020f, 0.020f, 0.13f, dark),       // handles
            Cz(-0.04f, 0.006f, 0.02f, 0.020f, 0.020f, 0.13f, dark),
            Cx(0, 0.006f, -0.05f, 0.1f, 0.022f, 0.022f, dark, 0, 1),      // grip bar
        };
    }

    /// <summary>
    /// Uses literal colours except the HaftDark straps and treads and the Flint irons. Each stirrup
    /// is a strap, an iron and a tread, mirrored at x ±0.115 to ±0.118. Each tread shares its
    /// iron's centre but is wider in x and smaller in y and z. Eleven boxes.
    /// </summary>
    public static ItemBox[] Saddle()
    {
        return new[]
        {
            Rn(0, -0.03f, 0.12f, 0.26f, 0.018f, 0.30f, 0xE6E0D2, 0.8f),   // seat pad
            Rn(0, -0.002f, 0.12f, 0.20f, 0.05f, 0.25f, 0x8A5C38, 0.9f),   // leather
            Rn(0, 0.04f, 0.225f, 0.130f, 0.070f, 0.050f, 0x7A4E2E, 1),    // front pommel
            Rn(0, 0.034f, 0.015f, 0.170f, 0.060f, 0.05f, 0x7A4E2E, 1),    // cantle
            Rn(0, 0.024f, 0.12f, 0.150f, 0.016f, 0.150f, 0xA06E44, 0.9f), // flaps
            B(0.115f, -0.070f, 0.13f, 0.012f, 0.120f, 0.030f, HaftDark),  // stirrup straps
            B(-0.115f, -0.070f, 0.13f, 0.012f, 0.120f, 0.030f, HaftDark),
            Cx(0.118f, -0.145f, 0.13f, 0.016f, 0.060f, 0.06f, Flint),     // irons
            Cx(-0.118f, -0.145f, 0.13f, 0.016f, 0.060f, 0.06f, Flint),
            Cx(0.118f, -0.145f, 0.13f, 0.020f, 0.036f, 0.036f, HaftDark), // treads
            Cx(-0.118f, -0.145f, 0.13f, 0.020f, 0.036f, 0.036f, HaftDark),
        };
    }

    /// <summary>
    /// The keel, centred at 0.08 with depth 0.22, spans -0.03 to 0.19, and the tapered prow wedge
    /// at 0.26 with depth 0.15 starts at 0.185, so the two overlap slightly. The oar rests' y is
    /// written as the sum 0.015 + 0.023, so 0.038. Twelve boxes.
    /// </summary>
    public static ItemBox[] Boat()
    {
        // Small rowboat: flat keel hull + prow
        return new[]
        {
            B(0, -0.04f, 0.08f, 0.140f, 0.02f, 0.22f, 0x765232),    // keel
            W(0, -0.04f, 0.26f, 0.140f, 0.02f, 0.15f, 0x765232, 0.85f), // prow taper
            B(0.08f, 0, 0.08f, 0.02f, 0.070f, 0.24f, 0xAA7A4A),     // gunwale left
            B(-0.08f, 0, 0.08f, 0.02f, 0.070f, 0.24f, 0xAA7A4A),
            B(0, 0, -0.045f, 0.17f, 0.070f, 0.02f, 0x9A6C40),        // transom
            W(0, 0, 0.285f, 0.18f, 0.070f, 0.19f, 0xAA7A4A, 0.9f),          // taper into the prow point
            W(0, 0.006f, 0.27f, 0.120f, 0.062f, 0.14f, 0x765232, 0.9f),
            B(0, 0.010f, 0.030f, 0.150f, 0.012f, 0.04f, HaftDark),   // thwarts
            B(0, 0.010f, 0.140f, 0.150f, 0.012f, 0.04f, HaftDark),
            B(0.085f, 0.015f + 0.023f, 0.080f, 0.026f, 0.010f, 0.25f, HaftDark), // oar rests
            B(-0.085f, 0.015f + 0.023f, 0.080f, 0.026f, 0.010f, 0.25f, HaftDark),
            Cz(0, 0.030f, 0.375f, 0.020f, 0.030f, 0.020f, HaftDark), // sail yard
        };
    }

    /// <summary>
    /// Two flat rounded layers form the skin. Four limb wedges sit at x ±0.14 and z 0.19 or -0.03,
    /// with the taper sign following the x side, and a head wedge sits at 0.255. Two detail boxes
    /// sit on the inner side; nine boxes.
    /// </summary>
    public static ItemBox[] Hide()
    {
        return new[]
        {
            Rn(0, 0, 0.08f, 0.24f, 0.022f, 0.28f, 0x9B6B43, 0.9f),    // pile of skin
            Rn(0, 0.014f, 0.08f, 0.17f, 0.020f, 0.20f, 0xB98455, 0.9f),// lighter inner side
            W(0.14f, 0, 0.19f, 0.10f, 0.02f, 0.07f, 0x8A5C38, 0.5f),  // limbs akimbo
            W(-0.14f, 0, 0.19f, 0.10f, 0.02f, 0.07f, 0x8A5C38, -0.5f),
            W(0.14f, 0, -0.03f, 0.10f, 0.02f, 0.07f, 0x8A5C38, 0.5f),
            W(-0.14f, 0, -0.03f, 0.10f, 0.02f, 0.07f, 0x8A5C38, -0.5f),
            W(0, 0, 0.255f, 0.080f, 0.020f, 0.090f, 0x8A5C38, 0.6f),  // head
            Cz(0.09f, 0.018f, 0.02f, 0.05f, 0.03f, 0.100f, 0xC79866),  // inside flap
            B(0, 0.026f, 0.09f, 0.03f, 0.006f, 0.140f, 0x7A4E2E),
        };
    }

    /// <summary>
    /// Every part except the dots shares x 0 and z 0.07 and stacks along y: the stem (y -0.09 to
    /// 0.01), the ring below it, the gill plate, the rim lip and a tapered rounded dome. Three
    /// rounded Bone dots sit on the dome; eight boxes.
    /// </summary>
    public static ItemBox[] Mushroom()
    {
        return new[]
        {
            Cy(0, -0.04f, 0.07f, 0.045f, 0.1f, 0.045f, Bone, 0, 0), // stem
            Cy(0, -0.085f, 0.07f, 0.064f, 0.030f, 0.064f, 0xD8CCB0, 0.3f, 0), // ring
            Cy(0, 0.004f, 0.07f, 0.09f, 0.012f, 0.09f, 0xD8CCB0, 0, 0),       // gill plate
            Cy(0, 0.016f, 0.07f, 0.15f, 0.012f, 0.15f, 0xE6D8BC, 0, 0),       // cap rim lip
            Cy(0, 0.058f, 0.07f, 0.17f, 0.075f, 0.17f, 0xB5562C, 0.75f, 1), // dome
            Rn(0.04f, 0.066f, 0.04f, 0.026f, 0.012f, 0.026f, Bone, 1), // dots
            Rn(-0.035f, 0.070f, 0.095f, 0.022f, 0.012f, 0.022f, Bone, 1),
            Rn(0.012f, 0.090f, 0.075f, 0.018f, 0.010f, 0.018f, Bone, 1),
        };
    }

    /// <summary>
    /// The four body pieces use main and three Mul shades of it (1.1, 0.88, 0.92). The five fleck
    /// pieces use fleck, the last one lightened to 125%. Only the colours vary between calls, so
    /// every lump has the same shape.
    /// </summary>
    public static ItemBox[] Lump(uint main, uint fleck)
    {
        return new[]
        {
            Rn(0, -0.03f, 0.08f, 0.20f, 0.13f, 0.22f, main, 0.7f),
            Rn(0.02f, 0.04f, 0.07f, 0.15f, 0.09f, 0.16f, Mul(main, 1.1f), 0.7f),
            Rn(-0.07f, 0, 0.14f, 0.09f, 0.10f, 0.09f, Mul(main, 0.88f), 0.7f),
            Rn(0.08f, -0.03f, 0.01f, 0.08f, 0.08f, 0.08f, Mul(main, 0.92f), 0.7f),
            Rn(0.05f, 0.078f, 0.05f, 0.07f, 0.030f, 0.080f, fleck, 0.6f),  // ore glints on a top face
            Rn(-0.05f, 0.04f, 0.13f, 0.055f, 0.050f, 0.055f, fleck, 0.5f),
            Rn(0.098f, 0, 0.1f, 0.020f, 0.050f, 0.06f, fleck, 0.5f),
            Rn(-0.02f, -0.02f, 0.188f, 0.070f, 0.045f, 0.020f, fleck, 0.5f),
            Rn(0, 0.094f, 0.1f, 0.030f, 0.016f, 0.03f, Mul(fleck, 1.25f), 0.5f),
        };
    }

    /// <summary>
    /// Four stacked body layers each get narrower and shorter towards the top (widths 0.14, 0.128,
    /// 0.112, 0.096; depths 0.30, 0.288, 0.272, 0.256), giving a stepped block. The top facet is
    /// main lightened to 112%, with two thin marks laid on it; six boxes.
    /// </summary>
    public static ItemBox[] Ingot(uint main, uint dark)
    {
        return new[]
        {
            B(0, -0.038f, 0.08f, 0.14f, 0.024f, 0.30f, dark),              // dark pour bottom
            B(0, -0.012f, 0.08f, 0.128f, 0.030f, 0.288f, main),            // ingot body
            B(0, 0.014f, 0.08f, 0.112f, 0.026f, 0.272f, main),
            B(0, 0.034f, 0.08f, 0.096f, 0.016f, 0.256f, Mul(main, 1.12f)),  // glowing top facet
            B(0, 0.043f, 0.08f, 0.05f, 0.004f, 0.1f, dark),                  // pouring-bowl scar
            B(0.030f, 0.043f, 0.17f, 0.02f, 0.004f, 0.05f, Mul(main, 1.35f)),
        };
    }

    /// <summary>
    /// Four crystals, each an untapered Cy column with a Cy cap of the same width tapered at 0.95.
    /// With y as the centre and h as the height, each cap's bottom meets its column's top, for
    /// example -0.02 + 0.18/2 = 0.07 = 0.105 - 0.07/2 for the main crystal. The third pair meets
    /// within 0.0005. A flat rounded block at y -0.11 completes nine boxes.
    /// </summary>
    public static ItemBox[] Shards(uint main, uint light)
    {
        return new[]
        {
            Cy(0, -0.02f, 0.08f, 0.075f, 0.180f, 0.075f, main, 0, 0),       // a tall point
            Cy(0, 0.105f, 0.08f, 0.075f, 0.070f, 0.075f, light, 0.95f, 0),  // ...tapering up
            Cy(0.06f, -0.05f, 0.10f, 0.055f, 0.12f, 0.055f, light, 0, 0),
            Cy(0.06f, 0.035f, 0.10f, 0.055f, 0.050f, 0.055f, 0xFFE0B0, 0.95f, 0),
            Cy(-0.055f, -0.06f, 0.05f, 0.050f, 0.1f, 0.05f, Mul(main, 0.85f), 0, 0),
            Cy(-0.055f, 0.012f, 0.05f, 0.050f, 0.045f, 0.050f, light, 0.95f, 0),
            Cy(0.010f, -0.07f, 0.14f, 0.040f, 0.060f, 0.040f, light, 0, 0),
            Cy(0.010f, -0.02f, 0.14f, 0.040f, 0.04f, 0.04f, 0xFFE0B0, 0.95f, 0),
            Rn(0, -0.11f, 0.08f, 0.17f, 0.040f, 0.15f, 0x4A3C40, 0.6f),     // mounting block
        };
    }

    /// <summary>
    /// The bowl and dome share width and depth (0.30, 0.31), and the brim is centred at y -0.07,
    /// exactly the bowl's lower edge (-0.02 - 0.10/2). Main colours the bowl, skirts and the dome
    /// lightened to 108%; trim colours the crest, brim, nose guard and rivets, the rivets lightened
    /// to 130%. Nine boxes.
    /// </summary>
    public static ItemBox[] Helmet(uint main, uint trim)
    {
        // Darker iron bowl + lighter hem + brow band + cheek skirts
        return new[]
        {
            Cy(0, -0.02f, 0.10f, 0.30f, 0.10f, 0.31f, main), // bowl
            Cy(0, 0.085f, 0.10f, 0.30f, 0.12f, 0.31f, Mul(main, 1.08f), 0.8f, 1), // dome
            Rn(0, 0.100f, 0.10f, 0.030f, 0.11f, 0.27f, trim, 1), // crest strip over the top
            Cy(0, -0.07f, 0.10f, 0.33f, 0.03f, 0.34f, trim), // brim
            W(0, -0.14f, 0.252f, 0.044f, 0.13f, 0.024f, trim, -0.5f), // nose guard
            // Cheek skirts hang lower so they clear the (visually larger) head hex.
            W(0.143f, -0.14f, 0.110f, 0.022f, 0.120f, 0.110f, main, -0.6f),
            W(-0.143f, -0.14f, 0.110f, 0.022f, 0.120f, 0.110f, main, -0.6f),
            Cx(0.158f, -0.07f, 0.19f, 0.012f, 0.030f, 0.03f, Mul(trim, 1.3f)), // rivets
            Cx(-0.158f, -0.07f, 0.19f, 0.012f, 0.030f, 0.03f, Mul(trim, 1.3f)),
        };
    }

    /// <summary>
    /// Thirteen boxes. The shoulder rolls and edge bands are mirrored at x ±0.19 and ±0.215, the
    /// bands using trim darkened to 86%. The hem skirt and the gold medallion share y -0.18, with
    /// the medallion at z 0.187 in front of the hem. The two stitch lines sit at x ±0.1.
    /// </summary>
    public static ItemBox[] Vest(uint main, uint trim)
    {
        // Lamellar plates: stitched trim, shoulder roll, dark under-shading
        return new[]
        {
            Rn(0, 0.06f, 0.10f, 0.32f, 0.200f, 0.170f, main, 0.9f), // main plate
            Cy(0, -0.07f, 0.10f, 0.30f, 0.210f, 0.150f, main, -0.28f, 0), // tapered waist closure
            Rn(0, 0.050f, 0.175f, 0.22f, 0.15f, 0.050f, Mul(main, 1.10f), 1), // highlight band
            Rn(0, -0.080f, 0.166f, 0.15f, 0.100f, 0.030f, Mul(main, 0.9f), 1), // under-shading
            Rn(0.19f, 0.14f, 0.10f, 0.13f, 0.100f, 0.200f, trim, 1), // shoulder roll L
            Rn(-0.19f, 0.14f, 0.10f, 0.13f, 0.100f, 0.200f, trim, 1), // shoulder roll R
            Rn(0.215f, 0.085f, 0.1f, 0.08f, 0.05f, 0.17f, Mul(trim, 0.86f), 1), // darker edge band
            Rn(-0.215f, 0.085f, 0.1f, 0.08f, 0.05f, 0.17f, Mul(trim, 0.86f), 1),
            Cy(0, 0.175f, 0.10f, 0.15f, 0.040f, 0.160f, trim), // neck rim
            Rn(0, -0.18f, 0.10f, 0.25f, 0.050f, 0.170f, trim, 0.8f),      // hem skirt
            Rn(0, -0.18f, 0.187f, 0.06f, 0.06f, 0.016f, 0xD6AA48, 0.5f),   // centre medallion
            B(0.1f, 0.06f, 0.19f, 0.014f, 0.150f, 0.01f, trim),   // stitch lines
            B(-0.1f, 0.06f, 0.19f, 0.014f, 0.150f, 0.01f, trim),
        };
    }

    public static ItemBox[] Greaves(uint main, uint trim)
    {
        // Belt waist + two plated legs with kneecaps and pointed sabaton
        var m = new System.Collections.Generic.List<ItemBox>
        {
            Rn(0, 0.18f, 0.10f, 0.34f, 0.060f, 0.170f, trim, 0.8f),      // waist band sits atop the vest hem
            Rn(0, 0.18f, 0.187f, 0.05f, 0.05f, 0.016f, 0xD6AA48, 0.5f), // buckle
        };
        // Runs for s = -1 and s = 1, placing each leg at x ±0.09 and adding five boxes per leg, 12
        // boxes in all. Unlike Pick, the tapers are not multiplied by the side, so both legs taper
        // the same way rather than mirrored.
        for (int s = -1; s <= 1; s += 2)
        {
            float cx = s * 0.09f;
            // With y as the centre, the thigh (0.06, height 0.2) tops out at 0.16, above the waist
            // band's lower edge at 0.15 (0.18 - 0.06/2), which gives the overlap.
            m.Add(Cy(cx, 0.06f, 0.10f, 0.15f, 0.2f, 0.16f, main, -0.15f, 0));   // thigh (merges into waist)
            m.Add(Rn(cx, -0.05f, 0.125f, 0.13f, 0.090f, 0.150f, trim, 1));     // kneecap
            m.Add(Cy(cx, -0.14f, 0.10f, 0.13f, 0.15f, 0.14f, main, -0.25f, 0)); // shin plate
            // Centred at z 0.168 with depth 0.014, the shin line straddles the shin plate's front
            // face at 0.17 (0.10 + 0.14/2). Its colour is main lightened to 112%.
            m.Add(W(cx, -0.13f, 0.168f, 0.07f, 0.13f, 0.014f, Mul(main, 1.12f), -0.4f)); // riveted shin line
            m.Add(Cy(cx, -0.212f, 0.10f, 0.115f, 0.020f, 0.125f, trim));        // sabaton
        }

        return m.ToArray();
    }

    // ---------- Furniture / machine decoration (world-scale boxes) ----------

    public static System.Collections.Generic.List<ItemBox> Torch()
    {
        // A handle with a flame on top: wood stick, wrap, iron cap, pitch ball,
        // iron banding and a layered flame.
        return new()
        {
            Cz(0, 0, 0.20f, 0.045f, 0.045f, 0.56f, Haft),
            Cz(0, 0, 0.00f, 0.054f, 0.054f, 0.18f, Leather),
            Cz(0, 0, -0.07f, 0.060f, 0.060f, 0.014f, Cord),
            Cz(0, 0, 0.07f, 0.060f, 0.060f, 0.014f, Cord),
            Cz(0, 0, 0.44f, 0.075f, 0.075f, 0.020f, Iron),                       // pitch cap plate
            Cz(0, 0, 0.50f, 0.085f, 0.085f, 0.11f, 0x3A2A1E, 0, 0.6f),            // pitch ball
            Cz(0, 0, 0.47f, 0.094f, 0.094f, 0.014f, Cord),                          // binding wraps
            Cz(0, 0, 0.52f, 0.094f, 0.094f, 0.014f, Cord),
            B(0.045f, 0.045f, 0.51f, 0.012f, 0.012f, 0.14f, Iron),               // banding bars
            B(-0.045f, 0.045f, 0.51f, 0.012f, 0.012f, 0.14f, Iron),
            B(0.045f, -0.045f, 0.51f, 0.012f, 0.012f, 0.14f, Iron),
            B(-0.045f, -0.045f, 0.51f, 0.012f, 0.012f, 0.14f, Iron),
            Cz(0, 0, 0.60f, 0.075f, 0.075f, 0.12f, 0xFF8A2A, 0.8f, 0),            // flame
            Cz(0, 0, 0.64f, 0.050f, 0.050f, 0.10f, 0xFFB23A, 0.85f, 0),
            Cz(0, 0, 0.675f, 0.026f, 0.026f, 0.07f, 0xFFE28A, 0.9f, 0),
        };
    }

    /// <summary>
    /// Returns a new List rather than an array. The Iron hoops are a little larger than what they
    /// wrap (0.14 × 0.206 against the barrel lid's 0.130 × 0.196, and 0.135 × 0.20 against the
    /// body's 0.13 × 0.19), so they show on its surface. Ten boxes.
    /// </summary>
    public static System.Collections.Generic.List<ItemBox> Chest()
    {
        return new()
        {
            B(0, -0.035f, 0.12f, 0.30f, 0.13f, 0.19f, 0xAA7A4A),                 // body
            B(0, 0.038f, 0.12f, 0.31f, 0.020f, 0.20f, 0xBB8854),                    // lid
            Cx(0, 0.045f, 0.12f, 0.30f, 0.130f, 0.196f, 0xC49058, 0, 0),           // barrel lid
            Cx(0.09f, 0.045f, 0.12f, 0.026f, 0.14f, 0.206f, Iron, 0, 0),          // iron hoops
            Cx(-0.09f, 0.045f, 0.12f, 0.026f, 0.14f, 0.206f, Iron, 0, 0),
            B(0.09f, -0.035f, 0.12f, 0.026f, 0.135f, 0.20f, Iron),               // hoops on body
            B(-0.09f, -0.035f, 0.12f, 0.026f, 0.135f, 0.20f, Iron),
            Rn(0, 0.020f, 0.222f, 0.045f, 0.055f, 0.014f, 0xD6AA48, 0.5f),          // front lock plate
            B(0.14f, -0.085f, 0.12f, 0.030f, 0.04f, 0.2f, Iron),            // feet
            B(-0.14f, -0.085f, 0.12f, 0.030f, 0.04f, 0.2f, Iron),
        };
    }

    /// <summary>
    /// Ten boxes stacked along y on a stand. The band shadow (0.245 square) is wider than the body
    /// (0.24). The mouth, ember glows and stoke bar sit at z 0.243 to 0.252, just past the body's
    /// front face at 0.24 (0.12 + 0.24/2), with each glow slightly further forward than the mouth.
    /// </summary>
    public static System.Collections.Generic.List<ItemBox> Furnace()
    {
        // Square stone body + brick band + glowing stoke mouth + chimney.
        return new()
        {
            B(0, -0.06f, 0.12f, 0.26f, 0.040f, 0.26f, 0x6E6E6C),       // iron stand
            B(0, 0.000f, 0.12f, 0.24f, 0.090f, 0.24f, 0x989892),   // stone body
            Rn(0, 0.075f, 0.12f, 0.22f, 0.070f, 0.22f, 0x8A8A86, 0.8f),         // crowning brick band
            B(0, 0.045f, 0.12f, 0.245f, 0.012f, 0.245f, 0x6E6E6C),       // band shadow/iron edge
            Rn(0, -0.005f, 0.243f, 0.12f, 0.080f, 0.012f, 0x2B2A2E, 0.9f),      // charcoal mouth
            B(0, -0.020f, 0.25f, 0.09f, 0.030f, 0.008f, 0xFF8A2A),    // ember glow
            B(0, -0.030f, 0.252f, 0.05f, 0.014f, 0.008f, 0xFFE28A),
            B(0, 0.040f, 0.245f, 0.14f, 0.014f, 0.016f, Iron),    // iron stoke bar
            Cy(0.05f, 0.15f, 0.07f, 0.08f, 0.1f, 0.08f, 0x7E7E7A, 0.15f, 0), // chimney
            Cy(0.05f, 0.205f, 0.07f, 0.100f, 0.016f, 0.1f, 0x5A5A58, 0, 0),       // soot collar top
        };
    }

    /// <summary>
    /// The level checks add up. Below 2 gives nine base boxes. Level 2 switches the leg colour and
    /// adds a front strip and shears, for 11 boxes, and level 3 or higher also adds the knot, for
    /// 12. The top colour reaches a box only from level 2: the strip takes the second value at
    /// level 2 and the first from level 3.
    /// </summary>
    public static System.Collections.Generic.List<ItemBox> Bench(int level)
    {
        uint legs = (uint)(level >= 2 ? 0x4E5058 : 0x765232);
        uint top = (uint)(level >= 3 ? 0x57C2B8 : 0xD9924B);
        var m = new System.Collections.Generic.List<ItemBox>
        {
            B(0, 0.030f, 0.12f, 0.32f, 0.030f, 0.20f, 0xAA7A4A), // plank top
            B(-0.13f, -0.05f, 0.05f, 0.03f, 0.130f, 0.03f, legs), B(0.13f, -0.05f, 0.05f, 0.03f, 0.130f, 0.03f, legs),
            B(-0.13f, -0.05f, 0.19f, 0.03f, 0.130f, 0.03f, legs), B(0.13f, -0.05f, 0.19f, 0.03f, 0.130f, 0.03f, legs),
            B(0, -0.06f, 0.12f, 0.260f, 0.012f, 0.15f, 0x8E6238),                  // stretcher
            B(0, 0.10f, 0.03f, 0.30f, 0.11f, 0.016f, 0x8E6238),                      // chalk board
            B(-0.06f, 0.10f, 0.042f, 0.10f, 0.030f, 0.008f, Iron),        // chalk + eraser
            B(0.08f, 0.11f, 0.042f, 0.03f, 0.060f, 0.008f, Iron),
        };
        if (level >= 2)
        {
            m.Add(B(0, 0.030f, 0.224f, 0.33f, 0.034f, 0.012f, top));
            m.Add(W(0.07f, 0.065f, 0.13f, 0.09f, 0.040f, 0.06f, Iron, 0.5f));       // hanging shears
        }
        if (level >= 3)
            m.Add(Rn(-0.1f, 0.17f, 0.030f, 0.034f, 0.034f, 0.034f, 0xFF5A36)); // pennant knot

        return m;
    }

    /// <summary>
    /// The urn body, bands, rim flare and lip share x 0 and z 0.12 and stack along y, and the two
    /// bands are 0.012 wider than the body. The mouth and glow at z 0.243 and 0.249 sit on the
    /// body's front face at 0.245 (0.12 + 0.25/2). The chute and crucible block share x 0.100 and z
    /// 0.030. Ten boxes.
    /// </summary>
    public static System.Collections.Generic.List<ItemBox> Smelter()
    {
        // An urn on a stand with a glowing lip and a chute out the side
        return new()
        {
            B(0, -0.07f, 0.12f, 0.28f, 0.03f, 0.28f, Iron), // stand
            Cy(0, 0.010f, 0.12f, 0.25f, 0.130f, 0.25f, 0x7C8088, 0, 0), // urn body
            Cy(0, -0.030f, 0.12f, 0.262f, 0.016f, 0.262f, 0x2C7A78, 0, 0), // body bands
            Cy(0, 0.050f, 0.12f, 0.262f, 0.016f, 0.262f, 0x2C7A78, 0, 0),
            B(0, 0.010f, 0.243f, 0.1f, 0.050f, 0.010f, 0x2B2A2E), // mouth void
            B(0, 0.010f, 0.249f, 0.075f, 0.030f, 0.008f, 0xFF8A2A), // glow
            Cy(0, 0.105f, 0.12f, 0.20f, 0.06f, 0.200f, 0x5E626A, -0.3f, 0), // rim flare
            Cy(0, 0.140f, 0.12f, 0.21f, 0.014f, 0.21f, Iron, 0, 0),       // lip
            Cy(0.100f, 0.12f, 0.030f, 0.03f, 0.09f, 0.03f, 0xD9924B, 0, 0),       // chute
            Rn(0.100f, 0.17f, 0.030f, 0.045f, 0.030f, 0.045f, 0x57C2B8, 1),      // crucible block
        };
    }

    /// <summary>
    /// Three fixed boxes, a 3×2 grid of cells and a closing wire make ten boxes, returned in a new
    /// List.
    /// </summary>
    public static System.Collections.Generic.List<ItemBox> Solar()
    {
        // The grid below gives x -0.1, 0 and 0.1 from gx and z 0.065 and 0.175 from gz. Cells
        // 0.088 wide on a 0.1 pitch leave gaps of 0.012. (gx + gz) % 2 alternates the two shades
        // like a chessboard. The u suffix keeps the conditional a uint, so it passes as a colour
        // without a cast.
        var m = new System.Collections.Generic.List<ItemBox>
        {
            Cy(0, -0.07f, 0.12f, 0.1f, 0.02f, 0.1f, Iron, 0, 0),        // base
            Cy(0, -0.01f, 0.12f, 0.03f, 0.120f, 0.03f, 0x765232, 0, 0),  // mast
            B(0, 0.060f, 0.12f, 0.31f, 0.020f, 0.25f, 0x3A3F48), // panel frame
        };
        // Silicon cells: a 3x2 grid of plates in alternating shades
        for (int gx = 0; gx < 3; gx++)
            for (int gz = 0; gz < 2; gz++)
                m.Add(B(-0.1f + gx * 0.1f, 0.074f, 0.065f + gz * 0.11f, 0.088f, 0.008f, 0.098f,
                    (gx + gz) % 2 == 0 ? 0x2C4F8Cu : 0x35609Eu));

        // At y 0.080 the wire lies above the cells (0.074), and its 0.3 width spans nearly the
        // whole 0.31 frame at the panel's centre, z 0.12.
        m.Add(B(0, 0.080f, 0.12f, 0.3f, 0.004f, 0.006f, 0xB8D8F0)); // frame glint wire
        return m;
    }

    /// <summary>
    /// Rails at x ±0.100 flank a deck 0.18 wide, centred at z 0.12 with depth 0.33 (-0.045 to
    /// 0.285). The drums at z -0.04 and 0.28 sit at its two ends. There are seven fixed boxes plus
    /// five cleats.
    /// </summary>
    public static System.Collections.Generic.List<ItemBox> Belt()
    {
        var m = new System.Collections.Generic.List<ItemBox>
        {
            B(0.100f, -0.01f, 0.120f, 0.020f, 0.050f, 0.34f, 0x9A5E2C), // rail left
            B(-0.100f, -0.01f, 0.120f, 0.020f, 0.050f, 0.34f, 0x9A5E2C), // rail right
            B(0, 0.005f, 0.120f, 0.18f, 0.016f, 0.33f, 0x34363C),   // dark belt deck
            Cx(0, -0.005f, -0.04f, 0.19f, 0.045f, 0.045f, 0x7C8088, 0, 0), // drive drum
            Cx(0, -0.005f, 0.28f, 0.19f, 0.045f, 0.045f, 0x7C8088, 0, 0),  // tail drum
            B(0.100f, -0.070f, 0.00f, 0.020f, 0.080f, 0.020f, 0x765232), // legs
            B(-0.100f, -0.070f, 0.24f, 0.020f, 0.080f, 0.020f, 0x765232),
        };
        // The cleats fall at z -0.010, 0.055, 0.120, 0.185 and 0.250, so the middle one sits on
        // the deck centre at 0.12. Changing the count or the spacing alone moves the row off
        // centre.
        for (int i = 0; i < 5; i++)                     // cleat ticks on the deck
            m.Add(B(0, 0.016f, -0.010f + i * 0.065f, 0.170f, 0.008f, 0.012f, 0x54565E));

        return m;
    }

    /// <summary>
    /// Eight boxes, all but the tail on one axis at x 0, y 0. Two planks sit at z 0.03 and 0.21,
    /// with a post and an insulator (centre 0.12, depth 0.16, so 0.04 to 0.20) between them. Three
    /// bands at 0.075, 0.12 and 0.165 are 0.006 wider than the insulator. A Cy tail at x 0.080
    /// hangs to one side.
    /// </summary>
    public static System.Collections.Generic.List<ItemBox> Wire()
    {
        return new()
        {
            Cz(0, 0, 0.03f, 0.2f, 0.2f, 0.02f, 0x765232), // laid wood planks
            Cz(0, 0, 0.21f, 0.2f, 0.2f, 0.02f, 0x765232),
            Cz(0, 0, 0.12f, 0.06f, 0.06f, 0.2f, HaftDark),                   // post
            Cz(0, 0, 0.12f, 0.150f, 0.150f, 0.16f, 0xD9924B),              // insulator
            Cz(0, 0, 0.12f, 0.156f, 0.156f, 0.012f, 0x9A5E2C),             // bands around
            Cz(0, 0, 0.075f, 0.156f, 0.156f, 0.012f, 0x9A5E2C),
            Cz(0, 0, 0.165f, 0.156f, 0.156f, 0.012f, 0x9A5E2C),
            Cy(0.080f, -0.060f, 0.12f, 0.012f, 0.100f, 0.012f, 0xE8A860),   // tail
        };
    }

    /// <summary>
    /// A flat char bed, six stones ringed within about 0.11 of x 0, z 0.12, and three logs crossing
    /// over it along x and z. Two tapered Cy flame pieces stack up the middle, the core narrower
    /// and higher than the body. Twelve boxes.
    /// </summary>
    public static System.Collections.Generic.List<ItemBox> Campfire()
    {
        return new System.Collections.Generic.List<ItemBox>
        {
            Cy(0, -0.07f, 0.12f, 0.26f, 0.020f, 0.260f, 0x3C3836, 0, 0), // char bed
            Rn(0.11f, -0.04f, 0.12f, 0.070f, 0.06f, 0.08f, 0x8E9090, 0.8f),              // stones
            Rn(-0.11f, -0.04f, 0.12f, 0.070f, 0.07f, 0.08f, 0x7E8080, 0.8f),
            Rn(0, -0.04f, 0.23f, 0.080f, 0.06f, 0.07f, 0x9C9E9C, 0.8f),
            Rn(0, -0.04f, 0.01f, 0.080f, 0.07f, 0.07f, 0x868888, 0.8f),
            Rn(0.08f, -0.04f, 0.2f, 0.060f, 0.05f, 0.06f, 0x7E8080, 0.8f),
            Rn(-0.08f, -0.04f, 0.04f, 0.060f, 0.05f, 0.06f, 0x9C9E9C, 0.8f),
            Cx(0, 0, 0.12f, 0.2f, 0.040f, 0.040f, 0x765232, 0, 0), // log crossed over front
            Cz(0, 0.030f, 0.12f, 0.04f, 0.040f, 0.20f, HaftDark, 0, 0), // log crossed on side
            Cx(0.020f, 0.060f, 0.100f, 0.140f, 0.035f, 0.035f, 0x765232, 0, 0),
            Cy(0, 0.115f, 0.12f, 0.060f, 0.09f, 0.06f, 0xFF8A2A, 0.85f, 0), // flame body
            Cy(0, 0.14f, 0.12f, 0.03f, 0.07f, 0.03f, 0xFFE28A, 0.9f, 0),      // flame core
        };
    }

    /// <summary>
    /// The three rod sections, centred at 0.50, 1.10 and 1.60 with depths 0.66, 0.56 and 0.46, end
    /// at 0.83, 1.38 and 1.83 and overlap by about 0.01. Each is thinner, more tapered and lighter
    /// than the last (Haft, then ×1.12, then ×1.25). The line, at z 1.83, hangs from the tip and
    /// spans y -0.17 to -0.01. The bobble at y -0.195 touches its lower end. Sixteen boxes.
    /// </summary>
    public static ItemBox[] Rod()
    {
        // A long stick with a loose line and a bobber
        return new[]
        {
            Cz(0, 0, 0.02f, 0.05f, 0.05f, 0.26f, 0xC9A26B), // pole
            Cz(0, 0, -0.13f, 0.06f, 0.06f, 0.040f, HaftDark, 0, 1), // reel butt
            Cz(0, 0, 0.165f, 0.056f, 0.056f, 0.030f, 0x8E9090),     // tip guide
            Cx(0, -0.05f, 0.12f, 0.03f, 0.075f, 0.075f, 0x54565E, 0, 0), // reel
            Cx(0.025f, -0.050f, 0.120f, 0.020f, 0.030f, 0.030f, 0x34363C, 0, 0),
            B(0.04f, -0.035f, 0.12f, 0.012f, 0.040f, 0.012f, 0x34363C),
            Cz(0, 0, 0.50f, 0.036f, 0.036f, 0.66f, Haft, 0.28f, 0),          // tapering rod sections
            Cz(0, 0, 1.10f, 0.026f, 0.026f, 0.56f, Mul(Haft, 1.12f), 0.38f, 0),
            Cz(0, 0, 1.60f, 0.016f, 0.016f, 0.46f, Mul(Haft, 1.25f), 0.50f, 0),
            Cz(0, -0.022f, 0.62f, 0.026f, 0.026f, 0.008f, 0x8E9090),         // line guides
            Cz(0, -0.018f, 1.12f, 0.022f, 0.022f, 0.008f, 0x8E9090),
            Cz(0, -0.012f, 1.80f, 0.016f, 0.016f, 0.008f, 0x8E9090),
            B(0, -0.090f, 1.83f, 0.006f, 0.160f, 0.006f, Bone),                 // line down
            Rn(0, -0.045f - 0.150f, 1.83f, 0.044f, 0.044f, 0.044f, 0xD8324A),  // bobble
            Cy(0, -0.165f, 1.83f, 0.034f, 0.030f, 0.034f, 0xF4EAD3, 0.6f, 0),
            Cy(0, -0.14f, 1.83f, 0.008f, 0.03f, 0.008f, 0xD8324A, 0, 0),
        };
    }

    /// <summary>
    /// Every offset and size multiplied by s is scaled about z 0.12, so big enlarges the fish by
    /// 35% around that point. For example, the front body's centre moves from 0.185 to 0.12 + 0.065
    /// × 1.35 = 0.20775. Fin thicknesses (0.012, 0.010) and eye sizes are not scaled.
    /// </summary>
    public static ItemBox[] Fish(uint body, uint belly, bool big, bool cooked)
    {
        float s = big ? 1.35f : 1f;
        // dark is the body colour at 72% and colours all four fins. The raw sheen uses body × 1.3
        // instead.
        uint dark = Mul(body, 0.72f);
        // flesh colours only the two eye boxes. The cast follows the same int-to-uint rule as in
        // Meat.
        uint flesh = (uint)(cooked ? 0x2A1A10 : 0x1A1A1E);

        // The two body halves are centred either side of 0.12 with different tapers (0.55 with R =
        // 1, and -0.7 with R = 0). The tail fins at 0.12 - 0.185·s sit behind the rear half.
        var m = new System.Collections.Generic.List<ItemBox>
        {
            Cz(0, 0, 0.12f + 0.065f * s, 0.052f * s, 0.10f * s, 0.15f * s, body, 0.55f, 1),
            Cz(0, 0, 0.12f - 0.075f * s, 0.052f * s, 0.10f * s, 0.15f * s, body, -0.7f, 0),
            Cz(0, -0.022f * s, 0.12f + 0.030f * s, 0.046f * s, 0.060f * s, 0.2f * s, belly, 0, 1),
            W(0, 0.030f * s, 0.120f - 0.185f * s, 0.012f, 0.050f * s, 0.090f * s, dark, 0.7f),
            W(0, -0.030f * s, 0.120f - 0.185f * s, 0.012f, 0.050f * s, 0.090f * s, dark, 0.7f),
            W(0, 0.058f * s, 0.11f, 0.010f, 0.036f * s, 0.11f * s, dark, 0.6f),
            W(0, -0.050f * s, 0.13f, 0.010f, 0.028f * s, 0.060f * s, dark, -0.6f),
            Rn(0.020f * s, 0.014f * s, 0.12f + 0.105f * s, 0.014f, 0.018f, 0.018f, flesh),
            Rn(-0.020f * s, 0.014f * s, 0.12f + 0.105f * s, 0.014f, 0.018f, 0.018f, flesh),
        };
        // As in Meat, the else belongs to this if. Cooked adds slashes at 0.07 + i·0.05·s, so
        // 0.07, 0.12 and 0.17 at normal size or 0.07, 0.1375 and 0.205 when big, because the start
        // is not scaled. The result is 12 boxes cooked or 10 raw.
        if (cooked)
            for (int i = 0; i < 3; i++)
                m.Add(Cz(0, 0, 0.07f + i * 0.05f * s, 0.056f * s, 0.092f * s, 0.010f, 0x3A1C0C)); // slashes
        else
            m.Add(B(0.026f * s, 0.012f * s, 0.12f, 0.004f, 0.010f, 0.14f * s, Mul(body, 1.3f))); // raw sheen

        return m.ToArray();
    }

    /// <summary>
    /// A rounded 0.2 sphere with two flat Cy rings across its middle, the stripe 0.008 wider than
    /// the seam ring. The target at z 0.19 and its pupil at 0.2 sit at the sphere's front (0.1 +
    /// 0.2/2), and a small tapered stub sits on top. Six boxes.
    /// </summary>
    public static ItemBox[] Ball()
    {
        return new[]
        {
            Rn(0, 0, 0.1f, 0.2f, 0.2f, 0.2f, 0x2E3A36, 1),         // base ball
            Cy(0, 0, 0.1f, 0.21f, 0.035f, 0.21f, 0xE4552B, 0, 0),    // seam ring
            Cy(0, 0, 0.1f, 0.218f, 0.012f, 0.218f, 0xFF8A4A, 0, 0),  // race stripe
            Cz(0, 0.045f, 0.19f, 0.060f, 0.060f, 0.03f, 0xFFB070, 0, 1),         // target
            Cz(0, 0.045f, 0.2f, 0.026f, 0.026f, 0.020f, 0x1A1412, 0, 1),         // its pupil
            Cy(0, 0.1f, 0.1f, 0.050f, 0.016f, 0.050f, 0xE4552B, 0.4f, 0),                 // quill stub
        };
    }

    /// <summary>
    /// Each band shares its stick's centre but is narrower (0.066 against 0.084) and 0.012 longer,
    /// so it shows only as a 0.006 cap past each end of the stick (-0.02 to 0.28). The two dark
    /// wraps, 0.186 wide, enclose all three sticks. The fuse starts past the top at 0.31. Eleven
    /// boxes.
    /// </summary>
    public static ItemBox[] Tnt()
    {
        // Explosive: three sticks bound together with bands and two wraps,
        // and a fuse over the top to a red igniter.
        return new[]
        {
            Cz(-0.045f, -0.03f, 0.13f, 0.084f, 0.084f, 0.30f, 0xC8382E, 0, 0),
            Cz( 0.045f, -0.03f, 0.13f, 0.084f, 0.084f, 0.30f, 0xB52F28, 0, 0),
            Cz( 0f,     0.045f, 0.13f, 0.084f, 0.084f, 0.30f, 0xD9453A, 0, 0),
            // bands top/bottom
            Cz(-0.045f, -0.03f, 0.13f, 0.066f, 0.066f, 0.312f, 0xE8D8B0, 0, 0),
            Cz( 0.045f, -0.03f, 0.13f, 0.066f, 0.066f, 0.312f, 0xE8D8B0, 0, 0),
            Cz( 0f,     0.045f, 0.13f, 0.066f, 0.066f, 0.312f, 0xE8D8B0, 0, 0),
            // dark wraps
            Rn(0f, 0.004f, 0.05f, 0.186f, 0.172f, 0.030f, 0x2B2A2E, 1),
            Rn(0f, 0.004f, 0.21f, 0.186f, 0.172f, 0.030f, 0x2B2A2E, 1),
            // fuse + igniter
            Cz(0f, 0.045f, 0.31f, 0.016f, 0.016f, 0.05f, Cord, 0, 0),
            Cy(0f, 0.062f, 0.335f, 0.016f, 0.040f, 0.016f, Cord, 0, 0),
            Rn(0f, 0.09f,  0.335f, 0.026f, 0.026f, 0.026f, 0xFF8A2A, 1),
        };
    }

    /// <summary>
    /// The two rounded caps at z 0.030 and 0.12 are slightly larger than the body, and the
    /// interlock band sits at 0.165. The Flint core shares the Cx wheel's centre but is wider in x
    /// and smaller in y and z, so it shows at both sides. The two tapered flame boxes get smaller
    /// and lower from outer to inner. Eight boxes.
    /// </summary>
    public static ItemBox[] Lighter()
    {
        // Stormproof pocket igniter: body, striker wheel, flint, flame.
        return new[]
        {
            Rn(0f, 0f, 0.07f, 0.075f, 0.120f, 0.17f, 0x2C7A78, 0.5f),  // body
            Rn(0f, 0f, 0.030f, 0.082f, 0.127f, 0.022f, 0x57C2B8, 0.8f), // cap left
            Rn(0f, 0f, 0.12f, 0.082f, 0.127f, 0.022f, 0x57C2B8, 0.8f),  // cap right
            B(0f, 0f, 0.165f, 0.064f, 0.100f, 0.022f, Iron),                  // interlock band
            // striker wheel + flint hugging the top
            Cx(0f, 0.030f, 0.190f, 0.03f, 0.05f, 0.05f, 0x686A6A, 0, 0),
            Cx(0f, 0.030f, 0.190f, 0.036f, 0.026f, 0.026f, Flint, 0, 0),
            // its little spark-flame
            Cz(0f, -0.022f, 0.205f, 0.034f, 0.034f, 0.07f, 0xFF5A36, 0.9f, 0),
            Cz(0f, -0.022f, 0.20f, 0.018f, 0.018f, 0.05f, 0xFFB36B, 0.9f, 0),
        };
    }

    /// <summary>
    /// The dish back plate is rounded and tapered at -0.50, with a flat lining 0.017 above it. The
    /// hinge lies at the dish's far edge, z 0.19 (0.10 + 0.18/2). The rounded pearl sits at y
    /// 0.012, with a white pip offset up and to one side. Five boxes.
    /// </summary>
    public static ItemBox[] Pearl()
    {
        // Seashell pearls: an oyster's half-dish (hinge across the thin axis)
        // cradling a pearl with a specular pip.
        return new[]
        {
            // dish: back plate and inner lining
            Cy(0f, -0.045f, 0.10f, 0.200f, 0.040f, 0.180f, 0x8A7A6A, -0.50f, 1),
            Cy(0f, -0.028f, 0.10f, 0.170f, 0.014f, 0.150f, 0xE8D8CC, 0f, 0),
            Rn(0f, -0.030f, 0.19f, 0.100f, 0.03f, 0.03f, 0x76685A, 1f),    // hinge
            // pearl with a specular pip
            Rn(0f, 0.012f, 0.10f, 0.078f, 0.078f, 0.078f, 0xF6F1EA, 1f),
            Rn(0.014f, 0.030f, 0.118f, 0.024f, 0.024f, 0.024f, 0xFFFFFF, 1f),
        };
    }

    /// <summary>
    /// The rim band, hull and mouth stack along y at x 0, z 0.12, with the mouth lightened to 120%.
    /// The centre crease and the two end stiffeners at z 0.05 and 0.19 all use main darkened to
    /// 70%. Six boxes.
    /// </summary>
    public static ItemBox[] Shell(uint main, uint rim)
    {
        // Bent trough: rim band, tapered hull, shallow mouth, centre crease
        // and end stiffeners.
        return new[]
        {
            Cy(0f, -0.040f, 0.120f, 0.30f, 0.030f, 0.360f, rim, 0f, 0f),      // base lip band
            Cy(0f, 0.020f, 0.120f, 0.27f, 0.10f, 0.33f, main, 0.7f, 1f),       // tapered hull
            Cy(0f, 0.062f, 0.120f, 0.12f, 0.030f, 0.16f, Mul(main, 1.20f), 0.6f, 1f), // shallow bowl mouth
            B(0f, 0.03f, 0.12f, 0.012f, 0.070f, 0.25f, Mul(main, 0.7f)),       // centre crease
            B(0f, 0.022f, 0.05f, 0.2f, 0.06f, 0.012f, Mul(main, 0.7f)),        // end stiffeners
            B(0f, 0.022f, 0.19f, 0.2f, 0.06f, 0.012f, Mul(main, 0.7f)),
        };
    }
}
