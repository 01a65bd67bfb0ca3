using System.Numerics;
using Raylib_cs;

namespace Game.Client;

/// <summary>
/// The game's mark: a sun and windswept hills over a dark earth band, with a
/// tiered tree in front. Drawn in vector primitives from a 432px master design
/// so it stays crisp at any size; the window icon is rendered from
/// <see cref="Mark"/> too.
/// </summary>
public static class Brand
{
    static readonly Color Sun = new(0xEC, 0xB2, 0x3A, 255);
    static readonly Color Hill = new(0xC7, 0x4E, 0x1F, 255);
    static readonly Color Shade = new(0xD8, 0xC9, 0xA6, 255);

    public static void Mark(float x, float y, float size, bool shadow = true, bool border = true)
    {
        void Tri(Vector2 a, Vector2 b, Vector2 c, Color col)
        {
            // Both windings: hills sit over quads whose orientation differs.
            Raylib.DrawTriangle(a, b, c, col);
            Raylib.DrawTriangle(a, c, b, col);
        }
        // k maps the 432-unit master onto the requested size: at size 128, k ≈ 0.296, so the sun's
        // radius of 74 becomes about 21.9px.
        float k = size / 432f;
        Vector2 P(float px, float py) => new(x + px * k, y + py * k);

        // The shadow is offset by 8.5% of size, about 10.9px at 128, so it reaches past the
        // size×size box. It is drawn first so the tile covers all but the offset edge.
        if (shadow)
            Raylib.DrawRectangleRec(new Rectangle(x + size * 0.085f, y + size * 0.085f, size, size), Ui.Ink);
        Raylib.DrawRectangleRec(new Rectangle(x, y, size, size), Ui.Ember);
        Raylib.DrawCircleV(P(296, 150), 74 * k, Sun);     // sun behind the hills
        (float hx, float hy)[] pts = [(0, 330), (96, 250), (176, 318), (262, 236), (352, 312), (432, 262)];
        // Each pair of neighbouring ridge points makes one quad down to the bottom edge, split
        // into two triangles: six points give five quads.
        for (int i = 0; i + 1 < pts.Length; i++)
        {
            var (hx, hy) = pts[i];
            var (ex, ey) = pts[i + 1];
            Tri(P(hx, hy), P(hx, 432), P(ex, ey), Hill);
            Tri(P(ex, ey), P(hx, 432), P(ex, 432), Hill);
        }
        // Drawn after the hills so the band covers their lower edge.
        Tri(P(0, 372), P(0, 432), P(432, 340), Ui.Ink);    // earth band
        Tri(P(432, 340), P(0, 432), P(432, 432), Ui.Ink);
        Raylib.DrawRectangleRec(new Rectangle(x + 183 * k, y + 322 * k, 26 * k, 48 * k), Ui.Ink); // trunk
        // tree: three tiers, each a lit left half and a shaded right half
        foreach (var (left, top, bottom) in new[] { (74f, 192f, 330f), (102f, 126f, 258f), (130f, 60f, 186f) })
        {
            // Each tier is mirrored around x = 196: the right half ends at 392 - left, so left = 74
            // ends at 318.
            Tri(P(left, bottom), P(196, top), P(196, bottom), Ui.Cream);
            Tri(P(196, bottom), P(196, top), P(392 - left, bottom), Shade);
        }
        // The width is clamped to at least 1.5px so small sizes keep a visible edge; at 128 it is
        // about 6.5px.
        if (border)
            Raylib.DrawRectangleLinesEx(new Rectangle(x, y, size, size), MathF.Max(1.5f, 22f * k), Ui.Ink);
    }

    /// <summary>
    /// The mark as the window's title-bar and taskbar icon, rendered once
    /// straight from the vector code so it is as crisp as the master.
    /// </summary>
    public static void SetWindowIcon()
    {
        try
        {
            const int S = 128;
            var rt = Raylib.LoadRenderTexture(S, S);
            Raylib.BeginTextureMode(rt);
            Raylib.ClearBackground(Ui.Ember);
            Mark(0, 0, S, shadow: false, border: true);
            Raylib.EndTextureMode();
            var img = Raylib.LoadImageFromTexture(rt.Texture);  // OpenGL stores render targets flipped
            Raylib.ImageFlipVertical(ref img);
            Raylib.SetWindowIcon(img);
            Raylib.UnloadImage(img);
            Raylib.UnloadRenderTexture(rt);
        }
        catch { /* cosmetic only */ }
    }
}
