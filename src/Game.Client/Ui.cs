/*
 * Draws the client's immediate-mode widgets with Raylib, each drawn and hit-tested in the same
 * call every frame: styled text, cards, buttons, sliders, text boxes, keycaps, pills and bars.
 * Text goes through Runs, which returns cached markup runs only when Rich is set and the string
 * has markup; otherwise plain DrawTextEx is used. Measure, Width and Draw share one spacing rule
 * so layout matches drawing. Shared static state links widgets. BeginFrame clears _mouseUsed,
 * which a button click or slider release sets so later widgets that frame ignore the mouse. Focus
 * and _dragging keep the active text box and slider by id across frames.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using System.Runtime.InteropServices;
using Game.Shared;
using Raylib_cs;

namespace Game.Client;

// Immediate-mode widgets. Sizes are scaled by screen height against a 720-pixel design height.
public static class Ui
{
    /// <summary>
    /// Palette used by every widget; Dim is Ink at alpha 140 of 255.
    /// </summary>
    public static readonly Color Cream = new(244, 234, 211, 255);
    public static readonly Color Ink = new(26, 36, 31, 255);
    public static readonly Color Moss = new(58, 104, 70, 255);
    public static readonly Color Ember = new(240, 100, 45, 255);
    public static readonly Color Gold = new(236, 178, 58, 255);
    public static readonly Color Red = new(205, 62, 52, 255);
    public static readonly Color Dim = new(26, 36, 31, 140);

    /// <summary>
    /// Heavy draws labels, keycaps, pills and bold runs, and Body draws text boxes; both stay unset
    /// until Init runs.
    /// </summary>
    public static Font Heavy; // seguibl
    public static Font Body;  // seguisb
    /// <summary>
    /// Id of the text box that takes keyboard input; a text box sets it when clicked, and nothing
    /// here clears it.
    /// </summary>
    public static string Focus;

    /// <summary>
    /// Scale factor against the 720-pixel design height: at 1080 pixels S is 1.5, so a 6 * S card
    /// shadow becomes 9 pixels.
    /// </summary>
    public static float S => Raylib.GetScreenHeight() / 720f;
    public static float W => Raylib.GetScreenWidth();
    public static float H => Raylib.GetScreenHeight();

    public static void Init()
    {
        Heavy = Load("seguibl.ttf", 80);
        Body = Load("seguisb.ttf", 40);
    }

    /// <summary>
    /// Looks the file up in the system fonts folder and rasterises it at size. A missing file, or a
    /// load that yields texture id 0, returns the default font instead, so a Font is returned on
    /// every path.
    /// </summary>
    static Font Load(string file, int size)
    {
        var path = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Fonts), file);
        if (!System.IO.File.Exists(path)) return Raylib.GetFontDefault();
        var f = Raylib.LoadFontEx(path, size, null, 0);
        if (f.Texture.Id == 0) return Raylib.GetFontDefault();
        Raylib.SetTextureFilter(f.Texture, TextureFilter.Bilinear); // big glyphs are drawn scaled down
        return f;
    }

    /// <summary>
    /// Call once at the start of each frame, before any widget, so a click consumed last frame does
    /// not block widgets this frame.
    /// </summary>
    public static void BeginFrame() => _mouseUsed = false;

    /// <summary>
    /// Invoked on each button click and each time a slider drag ends.
    /// </summary>
    public static System.Action OnClick;
    /// <summary>
    /// Set by a button click or a slider release; widgets drawn later in the same frame then see no
    /// hover.
    /// </summary>
    static bool _mouseUsed;

    // Parsed runs per distinct string, so markup-heavy text isn't re-parsed every frame.
    static readonly Dictionary<string, List<Styled.Run>> Parsed = [];

    /// <summary>
    /// When false, Runs always returns null, so markup is drawn literally and nothing is parsed or
    /// cached.
    /// </summary>
    public static bool Rich;

    static List<Styled.Run> Runs(string s)
    {
        // Null tells callers to take the plain DrawTextEx path.
        if (!Rich || !Styled.Any(s)) return null;
        if (Parsed.TryGetValue(s, out var runs)) return runs;
        // Past 3000 entries the whole cache is dropped and refilled, rather than evicting single
        // strings.
        if (Parsed.Count > 3000) Parsed.Clear();
        return Parsed[s] = Styled.Parse(s);
    }

    /// <summary>
    /// Letter spacing is 2% of size everywhere, for example 0.5 pixels at size 25; Draw and Advance
    /// use the same factor so measured and drawn widths agree.
    /// </summary>
    public static Vector2 MeasurePlain(Font f, string s, float size) => Raylib.MeasureTextEx(f, s, size, size * 0.02f);

    public static void Plain(Font f, string s, float x, float y, float size, Color c)
    {
        // The position is rounded to whole pixels before drawing.
        Raylib.DrawTextEx(f, s, new Vector2(MathF.Round(x), MathF.Round(y)), size, size * 0.02f, c);
    }

    public static Vector2 Measure(Font f, string s, float size)
    {
        var runs = Runs(s);
        // For styled text the height is taken as size itself, and the width uses each frames
        // block's widest frame so the measurement does not change over time.
        return runs == null ? MeasurePlain(f, s, size) : new Vector2(Width(f, runs, size, false), size);
    }

    public static void Text(Font f, string s, float x, float y, float size, Color c)
    {
        var runs = Runs(s);
        if (runs == null) { Plain(f, s, x, y, size, c); return; }
        // Draws styled runs with c as the base colour and no shadow.
        Draw(f, runs, MathF.Round(x), MathF.Round(y), size, c, false);
    }

    // Advance of one glyph including letter spacing; falls back to the atlas width when the glyph has no advance.
    static float Advance(Font f, int ch, float size)
    {
        var g = Raylib.GetGlyphInfo(f, ch);
        var scale = size / f.BaseSize;
        // For example, Heavy has base size 80; drawn at 40 the scale is 0.5, so an advance of 30
        // becomes 15, plus 0.8 spacing, giving 15.8.
        return ((g.AdvanceX != 0 ? g.AdvanceX : Raylib.GetGlyphAtlasRec(f, ch).Width) * scale) + size * 0.02f;
    }

    // Frames are sized against their widest frame (or, with now, the frame showing) so swapping
    // frames never moves what follows.
    static float Width(Font f, List<Styled.Run> runs, float size, bool now)
    {
        var w = 0f;
        foreach (var r in runs)
        {
            // With now set, the frame is picked by time: at 2.5 seconds with Seconds 0.5 the index
            // is 5 modulo the frame count.
            if (r.Frames is { Length: > 0 } frames)
            {
                w += now
                    ? Width(f, frames[(int)(Raylib.GetTime() / r.Seconds) % frames.Length], size, true)
                    : frames.Max(fr => Width(f, fr, size, false));
                continue;
            }
            var font = r.Style.Bold ? Heavy : f;
            // Per-letter runs sum glyph advances exactly as Draw steps them; other runs measure
            // whole and add one trailing spacing, matching Draw's step after a whole-run draw.
            w += r.Style.PerLetter
                ? r.Text.Sum(ch => Advance(font, ch, size))
                : MeasurePlain(font, r.Text, size).X + size * 0.02f;
        }
        return w;
    }

    // Packed 0xRRGGBB plus alpha.
    static Color Rgb(uint rgb, int alpha) => new((int)((rgb >> 16) & 0xFF), (int)((rgb >> 8) & 0xFF), (int)(rgb & 0xFF), alpha);

    // mono ignores colour, gradients and rainbow; shadows use this.
    static float Draw(Font f, List<Styled.Run> runs, float x, float y, float size, Color c, bool mono)
    {
        // Every effect in this call reads the same time value.
        var t = (float)Raylib.GetTime();
        foreach (var r in runs)
        {
            if (r.Frames is { Length: > 0 } frames)
            {
                // Picks the frame the same way Width does with now set; the returned pen x lets
                // the following runs continue after the frame.
                x = Draw(f, frames[(int)(t / r.Seconds) % frames.Length], x, y, size, c, mono);
                continue;
            }
            var st = r.Style;
            var font = st.Bold ? Heavy : f;
            var a = (float)c.A;
            // Pulse swings alpha between 20% and 100% of c.A, as 0.6 plus or minus 0.4, at 4.5
            // radians per second.
            if (st.Pulse) a *= 0.6f + 0.4f * MathF.Sin(t * 4.5f);
            // Blink: the integer step (int)(t * 2.2) changes about every 0.45 seconds, and on odd
            // steps alpha drops to 12%.
            if (st.Blink && (int)(t * 2.2f) % 2 == 1) a *= 0.12f;
            // mono, or a run with no colour, keeps c's channels with the adjusted alpha; otherwise
            // the run's packed colour is used. Shadows pass mono so they stay ink.
            var baseCol = mono || !st.HasColor ? new Color(c.R, c.G, c.B, (int)a) : Rgb(st.Rgb, (int)a);
            // Whole run in one call when no per-letter effect applies.
            if (!st.PerLetter)
            {
                Raylib.DrawTextEx(font, r.Text, new Vector2(x, y), size, size * 0.02f, baseCol);
                x += MeasurePlain(font, r.Text, size).X + size * 0.02f;
                continue;
            }
            for (var i = 0; i < r.Text.Length; i++)
            {
                var ch = r.Text[i];
                // idx adds the run's At offset to i, so gradient, rainbow, wave and shake phases
                // depend on that combined index rather than on the position within this run.
                int idx = r.At + i;
                var col = baseCol;
                if (!mono && st.Gradient is { } g)
                {
                    // Fraction across the gradient span: with Start 10, Length 5 and idx 12 it is
                    // 2/4 = 0.5. A Length of 1 or less gives 0, avoiding a division by zero.
                    float w = g.Length <= 1 ? 0 : (idx - g.Start) / (float)(g.Length - 1);
                    // Moving halves w, slides it back over time and wraps it into [0, 1), then
                    // folds it into a triangle so colours sweep From to To and back; at t = 0, a w
                    // of 0.5 becomes 0.25, then 0.5.
                    if (g.Moving) { w = (w * 0.5f - t * 0.35f) % 1f; if (w < 0) w += 1; w = w < 0.5f ? w * 2 : 2 - w * 2; }
                    // The clamp pins letters outside the span to the end colours.
                    w = Math.Clamp(w, 0, 1);
                    // Linear blend of each packed byte, red, green and blue, from From toward To
                    // by w.
                    col = new Color((int)((g.From >> 16 & 255) + ((int)(g.To >> 16 & 255) - (int)(g.From >> 16 & 255)) * w),
                        (int)((g.From >> 8 & 255) + ((int)(g.To >> 8 & 255) - (int)(g.From >> 8 & 255)) * w),
                        (int)((g.From & 255) + ((int)(g.To & 255) - (int)(g.From & 255)) * w), (int)a);
                }
                else if (!mono && st.Rainbow) { col = Raylib.ColorFromHSV((idx * 22 + t * 140) % 360, 0.72f, 1f); col.A = (byte)a; }
                float dx = 0, dy = 0;
                // Wave lifts each letter by up to 13% of size, with the phase shifted 0.65 radians
                // per index.
                if (st.Wave) dy = MathF.Sin(t * 6.5f + idx * 0.65f) * size * 0.13f;
                if (st.Shake)
                {
                    // Deterministic per glyph and tick, so a glyph holds its offset within a tick.
                    uint h = (uint)(idx * 7349 + (int)(t * 28) * 9151);
                    // The mixing steps spread the seed bits; t * 28 makes the tick change 28 times
                    // a second. The low byte gives dx and the next byte gives dy, each within plus
                    // or minus 5.5% of size.
                    h ^= h >> 13; h *= 0x5bd1e995; h ^= h >> 15;
                    dx += (((h & 0xFF) / 255f) - .5f) * size * 0.11f;
                    dy += (((h >> 8 & 0xFF) / 255f) - .5f) * size * 0.11f;
                }
                // Spaces are not drawn but still advance the pen.
                if (ch != ' ') Raylib.DrawTextCodepoint(font, ch, new Vector2(x + dx, y + dy), size, col);
                x += Advance(font, ch, size);
            }
        }
        // The pen x after the last run, which frames recursion uses to chain.
        return x;
    }

    /// <summary>
    /// Centring relies on Measure, so styled text centres on its widest-frame width.
    /// </summary>
    public static void TextCentered(Font f, string s, float cx, float y, float size, Color c) => Text(f, s, cx - Measure(f, s, size).X / 2, y, size, c);
    public static void TextRight(Font f, string s, float right, float y, float size, Color c) => Text(f, s, right - Measure(f, s, size).X, y, size, c);

    // World-space lettering scaled to a target height, optionally shrunk to fit maxWidth.
    public static void Text3D(Font f, string s, Vector3 at, float yawDeg, float height, float maxWidth,
                              Color c, bool shadow)
    {
        // Text is laid out at a fixed 64 pixels and scaled by the matrix. For height 0.5, k is
        // 0.5/64; if raw is 640 and maxWidth is 4, raw * k is 5, which exceeds 4, so k becomes
        // 4/640.
        float raw = Measure(f, s, 64).X;
        // Zero-width text draws nothing, and returns before the matrix is pushed.
        if (raw <= 0) return;
        float k = height / 64f;
        if (maxWidth > 0 && raw * k > maxWidth) k = maxWidth / raw;
        Rlgl.PushMatrix();
        Rlgl.Translatef(at.X, at.Y, at.Z);
        Rlgl.Rotatef(yawDeg, 0, 1, 0);
        Rlgl.Scalef(k, -k, k); // flip Y so screen-space text stands upright
        // Centres the text on at: half the width to the left and half the 64-pixel line upward.
        float x = -raw / 2, y = -32;
        var runs = Runs(s);
        if (shadow)
        {
            var ink = new Color(Ink.R, Ink.G, Ink.B, c.A);
            // The shadow offset of 4 units at size 64 scales with k, like the text.
            if (runs == null) Plain(f, s, x + 4, y + 4, 64, ink);
            else Draw(f, runs, x + 4, y + 4, 64, ink, mono: true);
        }
        if (runs == null) Plain(f, s, x, y, 64, c);
        else Draw(f, runs, x, y, 64, c, mono: false);
        // Matches the PushMatrix above; no return sits between the two.
        Rlgl.PopMatrix();
    }

    // Text with an ink drop shadow offset by a fraction of the size.
    public static void TextShadow(Font f, string s, float x, float y, float size, Color c)
    {
        // The shadow offset is 6% of size, at least 1 pixel: size 40 gives 2.4 pixels.
        float d = MathF.Max(1, size * 0.06f);
        var runs = Runs(s);
        // Plain path: the ink shadow is drawn first, then the text over it.
        if (runs == null) { Plain(f, s, x + d, y + d, size, Ink); Plain(f, s, x, y, size, c); return; }
        Draw(f, runs, MathF.Round(x + d), MathF.Round(y + d), size, new Color(Ink.R, Ink.G, Ink.B, c.A), mono: true);
        Draw(f, runs, MathF.Round(x), MathF.Round(y), size, c, mono: false);
    }

    public static bool Hover(Rectangle r) => Raylib.CheckCollisionPointRec(Raylib.GetMousePosition(), r);

    // Inked card with an offset shadow.
    public static void Card(Rectangle r, Color? fill = null)
    {
        // The shadow offset and border width scale with S; the border is never thinner than 2
        // pixels.
        float off = 6 * S;
        Raylib.DrawRectangleRec(new Rectangle(r.X + off, r.Y + off, r.Width, r.Height), Ink);
        Raylib.DrawRectangleRec(r, fill ?? Cream);
        Raylib.DrawRectangleLinesEx(r, MathF.Max(2, 2.5f * S), Ink);
    }

    // Button with protruding ink shadow; pushes down when pressed.
    public static bool Button(Rectangle r, string label, Color? fill = null, bool enabled = true, float textSize = 0)
    {
        // Hover stays false once an earlier widget this frame has consumed a click, so stacked
        // widgets do not both fire.
        bool hover = enabled && Hover(r) && !_mouseUsed;
        bool pressed = hover && Raylib.IsMouseButtonDown(MouseButton.Left);
        // When pressed, the body sinks 3.5 * S while the shadow offset shrinks from 5 * S to 1.5 *
        // S, so the shadow's outer edge stays at 5 * S in both states.
        var off = pressed ? 1.5f * S : 5 * S;
        var lift = pressed ? 3.5f * S : 0;
        var body = new Rectangle(r.X + lift, r.Y + lift, r.Width, r.Height);

        var base_ = fill ?? Ember;
        // The disabled grey replaces any fill; hover mixes the fill toward white by 0.18.
        if (!enabled) base_ = new Color(180, 172, 156, 255);
        else if (hover) base_ = Gfx.Mix(base_, Color.White, 0.18f);

        Raylib.DrawRectangleRec(new Rectangle(r.X + lift + off, r.Y + lift + off, r.Width, r.Height), Ink);
        Raylib.DrawRectangleRec(body, base_);
        Raylib.DrawRectangleLinesEx(body, MathF.Max(2, 2.5f * S), Ink);

        // The default label size is 46% of the height, capped at 26 * S.
        float ts = textSize > 0 ? textSize : MathF.Min(r.Height * 0.46f, 26 * S);
        var sz = Measure(Heavy, label, ts);
        Text(Heavy, label, body.X + (body.Width - sz.X) / 2, body.Y + (body.Height - sz.Y) / 2, ts, enabled ? Ink : new Color(110, 104, 94, 255));
        // A click counts on release over the button. It consumes the mouse for the rest of the
        // frame and fires OnClick before returning true.
        if (hover && Raylib.IsMouseButtonReleased(MouseButton.Left)) { _mouseUsed = true; OnClick?.Invoke(); return true; }
        return false;
    }

    // Horizontal dial showing value with its name on it; solid block grows from the left.
    static string _dragging;
    /// <summary>
    /// Returns true on frames where value changes; done is true only on the frame the drag ends. id
    /// ties the drag to this slider across frames.
    /// </summary>
    public static bool Slider(string id, Rectangle r, string label, ref float value, out bool done, float textSize = 0)
    {
        done = false;
        bool hover = Hover(r) && !_mouseUsed;
        // A drag starts on a press over the slider and then follows _dragging rather than hover,
        // so it continues when the cursor leaves the rectangle.
        if (hover && Raylib.IsMouseButtonPressed(MouseButton.Left)) _dragging = id;
        bool dragging = _dragging == id;
        bool changed = false;
        float knobW = 9 * S;
        if (dragging)
        {
            // The track runs from knobW inside each end. With X 100, width 318 and S 1, a mouse at
            // 259 gives (259 - 100 - 9) / 300 = 0.5. The Max keeps the divisor at least 1 for
            // narrow sliders.
            float m = Math.Clamp((Raylib.GetMousePosition().X - r.X - knobW) / MathF.Max(1, r.Width - knobW * 2), 0, 1);
            // Rounding to hundredths makes value step by 0.01, so changed fires only on a real
            // step.
            m = MathF.Round(m * 100) / 100;
            if (m != value) { value = m; changed = true; }
            // Releasing the button ends the drag, consumes the mouse for this frame, sets done and
            // fires OnClick.
            if (!Raylib.IsMouseButtonDown(MouseButton.Left)) { _dragging = null; _mouseUsed = true; done = true; OnClick?.Invoke(); }
        }
        float off = 5 * S;
        float th = MathF.Max(2, 2.5f * S);
        Raylib.DrawRectangleRec(new Rectangle(r.X + off, r.Y + off, r.Width, r.Height), Ink);
        Raylib.DrawRectangleRec(r, hover || dragging ? Gfx.Mix(Cream, Color.White, .18f) : Cream);
        // The fill uses the clamped value, so values outside [0, 1] draw as empty or full.
        float fw = (r.Width - knobW * 2) * Math.Clamp(value, 0, 1);
        if (fw > 0) Raylib.DrawRectangleRec(new Rectangle(r.X, r.Y, knobW + fw, r.Height), dragging ? Ember : Gold);
        Raylib.DrawRectangleLinesEx(r, th, Ink);
        // kx centres a 9 * S wide knob on the end of the fill; its two tabs stick out 3 * S above
        // and below the track.
        float kx = r.X + knobW + fw - 4.5f * S, kh = r.Height * 0.2f + 3 * S;
        Raylib.DrawRectangleRec(new Rectangle(kx, r.Y - 3 * S, 9 * S, kh), Ink);
        Raylib.DrawRectangleRec(new Rectangle(kx, r.Y + r.Height + 3 * S - kh, 9 * S, kh), Ink);
        float ts = textSize > 0 ? textSize : MathF.Min(r.Height * 0.46f, 26 * S);
        var sz = Measure(Heavy, label, ts);
        Text(Heavy, label, r.X + (r.Width - sz.X) / 2, r.Y + (r.Height - sz.Y) / 2, ts, Ink);
        return changed;
    }

    /// <summary>
    /// Edits value in place, taking only printable ASCII from 32 to 126, up to max characters.
    /// </summary>
    public static void TextBox(string id, Rectangle r, ref string value, string placeholder, bool password = false, int max = 24)
    {
        // Clicking inside takes focus; because Focus holds one id, only the box whose id matches
        // edits.
        if (Raylib.IsMouseButtonPressed(MouseButton.Left) && Hover(r)) Focus = id;
        bool focus = Focus == id;
        if (focus)
        {
            int ch;
            // Drains the queue of characters pressed this frame; characters out of range or past
            // max are dropped.
            while ((ch = Raylib.GetCharPressed()) > 0)
            {
                if (ch >= 32 && ch < 127 && value.Length < max) value += (char)ch;
            }
            // The repeat check lets a held Backspace keep deleting.
            if (Raylib.IsKeyPressed(KeyboardKey.Backspace) || Raylib.IsKeyPressedRepeat(KeyboardKey.Backspace))
                if (value.Length > 0) value = value[..^1];
            // Accept pasted text too.
            if (Raylib.IsKeyDown(KeyboardKey.LeftControl) && Raylib.IsKeyPressed(KeyboardKey.V))
            {
                // Pasted text is filtered like typing, and a null clipboard counts as empty.
                var clip = Raylib.GetClipboardText_() ?? "";
                foreach (var c in clip)
                    if (c >= 32 && c < 127 && value.Length < max) value += c;
            }
        }
        Raylib.DrawRectangleRec(r, Color.White);
        Raylib.DrawRectangleLinesEx(r, MathF.Max(2, (focus ? 4f : 2.5f) * S), focus ? Ember : Ink);
        float ts = r.Height * 0.5f;
        float tx = r.X + 14 * S;
        float ty = r.Y + (r.Height - ts) / 2;
        // A password shows one asterisk per character. The loop below drops leading characters
        // until the text fits within the width minus 30 * S, so the end near the caret stays
        // visible.
        string show = password ? new string('*', value.Length) : value;
        while (show.Length > 1 && MeasurePlain(Body, show, ts).X > r.Width - 30 * S) show = show[1..];
        // The placeholder shows only when the box is empty and unfocused, and goes through Text so
        // it may carry markup; typed text always draws plain.
        if (value.Length == 0 && !focus) Text(Body, placeholder, tx, ty, ts, new Color(26, 36, 31, 110));
        else Plain(Body, show, tx, ty, ts, Ink);
        // The caret is on for half a second and off for half a second, placed just after the
        // visible text.
        if (focus && ((int)(Raylib.GetTime() * 2) % 2 == 0))
            Raylib.DrawRectangleRec(new Rectangle(tx + MeasurePlain(Body, show, ts).X + 2 * S, ty, 2.5f * S, ts), Ink);
    }

    /// <summary>
    /// A translucent Ink-coloured rectangle; alpha defaults to 170.
    /// </summary>
    public static void Panel(Rectangle r, int alpha = 170) => Raylib.DrawRectangleRec(r, new Color(26, 36, 31, alpha));

    /// <summary>
    /// Scales the existing alpha: A 200 with a = 0.5 gives 100; a is clamped to [0, 1].
    /// </summary>
    public static Color Fade(Color c, float a) => new(c.R, c.G, c.B, (int)(c.A * Math.Clamp(a, 0, 1)));

    // KEY L-CLICK / KEY R-CLICK: an optional key followed by a mouse cap with the named button marked.
    static bool MouseKey(string key, out string before, out bool right)
    {
        // "SHIFT R-CLICK" gives before "SHIFT" and right true; a bare "CLICK" gives before null
        // and the left button. Matching is ordinal, so it is case-sensitive.
        right = key.EndsWith("R-CLICK", StringComparison.Ordinal);
        before = null;
        if (!key.EndsWith("CLICK", StringComparison.Ordinal)) return false;
        // Strips 7 characters for L-CLICK or R-CLICK and 5 for a bare CLICK, then trims the gap.
        var b = key[..^(right || key.EndsWith("L-CLICK", StringComparison.Ordinal) ? 7 : 5)].Trim();
        if (b.Length > 0) before = b;
        return true;
    }

    // A binding wearing its own keycap, sized so any length of name fits inside the cap.
    public static float KeycapWidth(string key, float size)
    {
        // Must match Keycap's drawing: the key cap, a 0.4 * size gap, then a mouse cap 1.2 * size
        // wide.
        if (MouseKey(key, out var before, out _))
            return (before == null ? 0 : KeycapWidth(before, size) + size * 0.4f) + size * 1.2f;
        // Pads the label by 0.9 * size, with a minimum width of 1.7 * size so short keys still
        // form a full cap.
        return MathF.Max(Measure(Heavy, key, size).X + size * 0.9f, size * 1.7f);
    }

    // A miniature mouse cap: two buttons up top, one of them highlighted.
    static float MouseCap(bool right, float x, float y, float size)
    {
        // The cap is 1.2 by 1.6 times size; the top 46% holds the two buttons.
        float w = size * 1.2f, h = size * 1.6f, th = MathF.Max(1.5f, 2 * S);
        float split = h * 0.46f;
        Raylib.DrawRectangleRec(new Rectangle(x + 2 * S, y + 2 * S, w, h), Ink);
        Raylib.DrawRectangleRec(new Rectangle(x, y, w, h), Cream);
        // The marked button's half is filled with Ember.
        Raylib.DrawRectangleRec(new Rectangle(right ? x + w / 2 : x, y, w / 2, split), Ember);
        Raylib.DrawRectangleLinesEx(new Rectangle(x, y, w, h), th, Ink);
        Raylib.DrawRectangleRec(new Rectangle(x + w / 2 - th / 2, y, th, split), Ink);
        Raylib.DrawRectangleRec(new Rectangle(x, y + split - th / 2, w, th), Ink);
        return w;
    }

    // Single keycap; returns its width so callers can sequence glyphs in a line.
    public static float Keycap(string key, float x, float y, float size)
    {
        // A mouse binding draws the optional key cap, the gap, then the mouse cap; the total width
        // agrees with KeycapWidth.
        if (MouseKey(key, out var before, out bool right))
        {
            float bw = before == null ? 0 : Keycap(before, x, y, size) + size * 0.4f;
            return bw + MouseCap(right, x + bw, y, size);
        }
        float w = KeycapWidth(key, size), h = size * 1.6f;
        var sz = Measure(Heavy, key, size);
        Raylib.DrawRectangleRec(new Rectangle(x + 2 * S, y + 2 * S, w, h), Ink);
        Raylib.DrawRectangleRec(new Rectangle(x, y, w, h), Cream);
        Raylib.DrawRectangleLinesEx(new Rectangle(x, y, w, h), MathF.Max(1.5f, 2 * S), Ink);
        Text(Heavy, key, x + (w - sz.X) / 2, y + (h - sz.Y) / 2, size, Ink);
        return w;
    }

    /// <summary>
    /// Returns the width so callers can chain pills; the text is padded by 0.55 * size on each
    /// side.
    /// </summary>
    public static float Pill(string text, float x, float y, float size, Color fill, Color ink)
    {
        var sz = Measure(Heavy, text, size);
        float w = sz.X + size * 1.1f, h = size * 1.55f;
        Raylib.DrawRectangleRec(new Rectangle(x, y, w, h), fill);
        Text(Heavy, text, x + size * 0.55f, y + (h - sz.Y) / 2, size, ink);
        return w;
    }

    // Greedy wrap to a pixel width, splitting words wider than a line. Styled text goes through
    // WrapStyled so open decorations carry onto following lines.
    public static List<string> Wrap(Font f, string text, float size, float width)
    {
        // Styled text goes to WrapStyled, which does not split long words.
        if (Rich && Styled.Any(text)) return WrapStyled(f, text, size, width);
        var lines = new List<string>();
        string line = "";
        foreach (var w in text.Split(' '))
        {
            var word = w;
            // Splits an over-wide word: cut counts down from the full length minus one to the
            // longest prefix that fits, keeping at least one character so the loop always
            // advances.
            while (Measure(f, word, size).X > width && word.Length > 1)
            {
                int cut = word.Length - 1;
                while (cut > 1 && Measure(f, word[..cut], size).X > width) cut--;
                // Any pending line is closed first, so each split piece sits on its own line.
                if (line.Length > 0) { lines.Add(line); line = ""; }
                lines.Add(word[..cut]);
                word = word[cut..];
            }
            // A word joins the current line unless the result overflows; the first word on a line
            // is always accepted.
            var test = line.Length == 0 ? word : line + " " + word;
            if (line.Length > 0 && Measure(f, test, size).X > width)
            {
                lines.Add(line);
                line = word;
            }
            else line = test;
        }
        // Empty text still returns one empty line, so callers always get at least one entry.
        if (line.Length > 0 || lines.Count == 0) lines.Add(line);
        return lines;
    }

    // Walk text tracking open tags; a word that doesn't fit moves to the next line, which starts with
    // the tags that were open where that word began, so style spans carry across lines.
    static List<string> WrapStyled(Font f, string text, float size, float width)
    {
        var lines = new List<string>();
        // (name, opening tag text) per open style; a closer drops the last one by that name and all
        // after it, an empty name the innermost.
        var open = new List<(string name, string open)>();
        var line = new System.Text.StringBuilder();
        var word = new System.Text.StringBuilder();
        string lead = ""; // tags carried onto the current line
        string wordLead = ""; // tags open where the current word began
        // any stays false until the first word is placed, so the first word never starts a new
        // line even when it is too wide.
        bool any = false;
        void Flush()
        {
            if (word.Length == 0) return;
            var cand = line.Length == 0 ? word.ToString() : line + " " + word;
            // The candidate is measured with the carried tags in front, as it would be drawn.
            if (any && Measure(f, lead + cand, size).X > width)
            {
                // The full line is emitted with its lead; the next line starts with the tags that
                // were open where the overflowing word began.
                lines.Add(lead + line);
                lead = wordLead;
                line.Clear().Append(word);
            }
            else
            {
                if (line.Length > 0) line.Append(' ');
                line.Append(word);
            }
            any = true;
            word.Clear();
        }
        for (int i = 0; i < text.Length; i++)
        {
            char ch = text[i];
            // A backslash escapes the next character, so it is neither markup nor a break.
            if (ch == '\\' && i + 1 < text.Length) { word.Append(ch).Append(text[++i]); continue; }
            // wordLead is captured after the flush, so it records the tags open at the start of
            // the next word.
            if (ch == ' ') { Flush(); wordLead = string.Concat(open.Select(o => o.open)); continue; }
            if (ch == '<' && Styled.ReadTag(text, i, out int len, out string name, out _, out bool close))
            {
                var raw = text[i..(i + len)];
                // A frames block is kept whole inside the word.
                if (name == "frames" && !close)
                {
                    // A frames block is copied through its closing tag, whose 9 characters are
                    // added, or to the end of the text if it is never closed; tags inside are not
                    // tracked.
                    int end = text.IndexOf("</frames>", i + len, StringComparison.OrdinalIgnoreCase);
                    int skip = end < 0 ? text.Length : end + 9;
                    word.Append(text, i, skip - i);
                    i = skip - 1;
                    continue;
                }
                word.Append(raw);
                // A named closer removes its last match and everything opened after it; an unnamed
                // closer removes the innermost; a name not open changes nothing. reset clears all.
                if (close) { int k = name.Length == 0 ? open.Count - 1 : open.FindLastIndex(o => o.name == name); if (k >= 0) open.RemoveRange(k, open.Count - k); }
                else if (name == "reset") open.Clear();
                else open.Add((name, raw));
                // Skips the rest of the tag; the loop's own increment covers the last character.
                i += len - 1;
                continue;
            }
            word.Append(ch);
        }
        Flush();
        // Flushes the last word, then emits the final line with its lead, or one empty line for
        // empty text.
        if (line.Length > 0 || lines.Count == 0) lines.Add(lead + line);
        return lines;
    }

    /// <summary>
    /// frac is clamped to [0, 1]; the label sits at the left and the optional value at the right,
    /// both drawn at 15 * S.
    /// </summary>
    public static void Bar(Rectangle r, float frac, Color fill, string label, string value = null)
    {
        float off = 4 * S;
        Raylib.DrawRectangleRec(new Rectangle(r.X + off, r.Y + off, r.Width, r.Height), Ink);
        Raylib.DrawRectangleRec(r, new Color(26, 36, 31, 200));
        Raylib.DrawRectangleRec(new Rectangle(r.X, r.Y, r.Width * Math.Clamp(frac, 0, 1), r.Height), fill);
        Raylib.DrawRectangleLinesEx(r, MathF.Max(2, 2.5f * S), Ink);
        // Vertical centring treats 15 * S as the text height.
        Text(Heavy, label, r.X + 8 * S, r.Y + (r.Height - 15 * S) / 2, 15 * S, Cream);
        if (value != null) TextRight(Heavy, value, r.X + r.Width - 8 * S, r.Y + (r.Height - 15 * S) / 2, 15 * S, Cream);
    }
}
