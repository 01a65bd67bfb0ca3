using System.Numerics;

namespace Game.Shared;

/// <summary>
/// The hammer in the hand.
/// </summary>
public static class HammerModel
{
    /// <summary>
    /// These are the colours for the parts of Wooden(). The Dark shades go on the wrap, butt,
    /// wedge, seam and faces, so those parts stand apart from the haft and head they sit on. Each
    /// value is six hex digits, so the top byte stays zero.
    /// </summary>
    private const uint Haft     = 0x8A6A46;
    private const uint HaftDark = 0x5E4630;
    private const uint Head     = 0xB08A5C;
    private const uint HeadDark = 0x7C5E3C;
    private const uint Band     = 0x4A4038;
    private const uint Cord     = 0xC9B48A;

    /// <summary>The wooden one.</summary>
    public static ItemBox[] Wooden() =>
    [
        ItemModels.Cz(0, 0, +0.16f, 0.05f, 0.054f, 0.62f, Haft, 0, 0),      // the haft, down the arm
        ItemModels.Cz(0, 0,  0.00f, 0.058f, 0.062f, 0.20f, HaftDark, 0, 0),  // its wrap, up by the head
        ItemModels.Cz(0, 0, -0.14f, 0.074f, 0.078f, 0.05f, HaftDark, 0, 1),  // its butt
        ItemModels.Cz(0, 0, -0.06f, 0.064f, 0.068f, 0.016f, Cord, 0, 0),     // the cord that holds the head on
        ItemModels.Cz(0, 0, +0.06f, 0.064f, 0.068f, 0.016f, Cord, 0, 0),
        ItemModels.Cy(0,  0, 0.42f, 0.150f, 0.200f, 0.150f, Head, 0, 0),     // the block of the head
        ItemModels.Cy(0, +0.125f, 0.42f, 0.150f, 0.050f, 0.150f, Head, +0.14f, 0),
        ItemModels.Cy(0, -0.125f, 0.42f, 0.150f, 0.050f, 0.150f, Head, -0.14f, 0),
        ItemModels.Cy(0,  0, 0.42f, 0.156f, 0.060f, 0.156f, HeadDark, 0, 0), // its seam
        ItemModels.Cy(0, +0.112f, 0.42f, 0.158f, 0.026f, 0.158f, Band, 0, 0), // the two bands that hold the faces on
        ItemModels.Cy(0, -0.112f, 0.42f, 0.158f, 0.026f, 0.158f, Band, 0, 0),
        ItemModels.Cy(0, +0.152f, 0.42f, 0.118f, 0.008f, 0.118f, HeadDark, 0, 0), // the faces, flush with the block
        ItemModels.Cy(0, -0.152f, 0.42f, 0.118f, 0.008f, 0.118f, HeadDark, 0, 0),
        ItemModels.Cz(0, 0, 0.505f, 0.040f, 0.044f, 0.024f, HaftDark, 0.4f, 0), // the wedge
    ];
}
