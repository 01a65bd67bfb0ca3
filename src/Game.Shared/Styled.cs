namespace Game.Shared;

using System.Globalization;

/// <summary>
/// The tags a chat line can wear: <c>&lt;red&gt;text&lt;/red&gt;</c>, <c>&lt;gradient:red:gold&gt;</c>,
/// <c>&lt;rainbow&gt;</c>, <c>&lt;wave&gt;</c>, <c>&lt;shake&gt;</c>, <c>&lt;pulse&gt;</c>,
/// <c>&lt;blink&gt;</c> and <c>&lt;b&gt;</c>.
/// </summary>
/// <remarks>
/// Reading the markers lives here, where it can be checked on a machine that has neither graphics
/// nor a text system.
///
/// The grammar is strict on purpose. A half-finished tag, a close tag for a name that is not known,
/// a tag with a <c>:arg</c> on the wrong name, are all shown as the words that were written.
/// </remarks>
public static class Styled
{
    /// <summary>
    /// Names are looked up without regard to case. Some names share a value: aqua and cyan, gray
    /// and grey, black and ink.
    /// </summary>
    private static readonly Dictionary<string, uint> Colours = new(StringComparer.OrdinalIgnoreCase)
    {
        // The game's own palette. A tag that named a colour the game had never heard of would be
        // shown as the words, which is the right way to find out one was mistyped.
        ["red"] = 0xe5484du, ["orange"] = 0xf0832du, ["ember"] = 0xf0642du, ["gold"] = 0xecb23au,
        ["yellow"] = 0xf5d93bu, ["lime"] = 0x9be04au, ["green"] = 0x46a758u, ["moss"] = 0x3a6846u,
        ["aqua"] = 0x3dd6c4u, ["cyan"] = 0x3dd6c4u, ["sky"] = 0x6cb8f0u, ["blue"] = 0x3e7be0u,
        ["purple"] = 0x9a5ce0u, ["pink"] = 0xf06cb0u, ["rose"] = 0xe0507au,
        ["white"] = 0xffffffu, ["cream"] = 0xf4ead3u, ["gray"] = 0x9aa09cu, ["grey"] = 0x9aa09cu,
        ["silver"] = 0xc8ccc9u, ["brown"] = 0x96683eu, ["black"] = 0x1a241fu, ["ink"] = 0x1a241fu,
    };

    /// <summary>Every colour name the game knows how to say.</summary>
    public static IEnumerable<string> ColourNames => Colours.Keys;

    /// <summary>
    /// "b" counts as an effect here but not in EffectName, so Still keeps bold while it drops the
    /// effects that move.
    /// </summary>
    private static readonly HashSet<string> Effects = new(StringComparer.OrdinalIgnoreCase)
        { "rainbow", "wave", "shake", "pulse", "blink", "b" };

    /// <summary>One run of text and the style it is shown in.</summary>
    public sealed class Run
    {
        public string Text = "";
        public Style Style;

        /// <summary>
        /// Offset of this run in the text a player sees, with every tag taken out.
        /// </summary>
        public int At;

        /// <summary>The time one frame shows, in seconds. Only set on a run that holds frames.</summary>
        public float Seconds = 0.5f;

        /// <summary>
        /// The frames of an animated run: each inner list is one frame, its runs already styled
        /// over the style of the run itself.
        /// </summary>
        public List<Run>[] Frames;
    }

    /// <summary>Everything a tag turns on, carried between the runs of one <see cref="Parse(string)"/>.</summary>
    public struct Style
    {
        /// <summary>A colour of its own has been set.</summary>
        public bool HasColor;

        public bool Rainbow;
        public bool Wave;
        public bool Shake;
        public bool Pulse;
        public bool Blink;
        public bool Bold;
        public uint Rgb;

        /// <summary>
        /// Style is copied by value into each run, but this reference is shared. A width filled in
        /// at the close tag therefore reaches every run already made with this gradient.
        /// </summary>
        public Gradient Gradient;

        /// <summary>True when the client has to draw the run a letter at a time.</summary>
        public readonly bool PerLetter => Rainbow || Wave || Shake || Gradient != null;
    }

    /// <summary>One gradient: its colours, where it began and how long it lasted.</summary>
    /// <remarks>
    /// Its length is only filled in when its close tag has been found, because the position it runs
    /// to is not known when it is opened.
    /// </remarks>
    public sealed class Gradient
    {
        public uint From, To;
        public bool Moving;

        /// <summary>Offset in the text a player sees, and how long the ramp runs, in characters.</summary>
        public int Start;
        /// <summary>
        /// This stays zero until the close tag or the end of the parse sets it. A gradient opened
        /// at 3 and closed at 10 gets a length of 7.
        /// </summary>
        public int Length;
    }

    /// <summary>Whether this text uses any tag at all, so the parse can be skipped on every line that does not.</summary>
    public static bool Any(string text) => text != null && (text.Contains('<') || text.Contains('\\'));

    /// <summary>
    /// At <paramref name="text"/>[<paramref name="i"/>], which is <c>'&lt;'</c>: is there a tag
    /// here, how long is it, and which one.
    /// </summary>
    public static bool ReadTag(string text, int i, out int length, out string name, out string arg,
        out bool closing)
    {
        length = 0; name = ""; arg = ""; closing = false;
        if (i >= text.Length || text[i] != '<') return false;
        int end = text.IndexOf('>', i + 1);
        // Not running to the end of the line keeps a stray "<" from swallowing the message whole.
        if (end < 0 || end - i > 48) return false;

        string inner = text.Substring(i + 1, end - i - 1);
        if (inner.StartsWith('/')) { closing = true; inner = inner.Substring(1); }
        // For "<gradient:red:#f80>", the first colon splits off the name "gradient", leaving the
        // argument "red:#f80" to be split into its two colours.
        int colon = inner.IndexOf(':');
        // Only the name is trimmed and lowercased; the argument keeps its case.
        name = (colon < 0 ? inner : inner.Substring(0, colon)).Trim().ToLowerInvariant();
        arg = colon < 0 ? "" : inner.Substring(colon + 1).Trim();
        length = end - i + 1;

        // A close tag never carries an argument. "</>" is accepted and closes the latest tag.
        // "</reset>" is not a tag at all and is shown as words.
        if (closing) return arg.Length == 0 && (name.Length == 0 || Known(name));

        // An argument only makes sense on the handful of tags that take one, so a typo on a
        // colour name reads as the words it is.
        return name switch
        {
            "reset" => arg.Length == 0,
            "gradient" or "flow" =>
                arg.Split(':') is { Length: 2 } both && TryColour(both[0], out _) && TryColour(both[1], out _),
            "frames" => arg.Length == 0 || float.TryParse(arg, NumberStyles.Float,
                CultureInfo.InvariantCulture, out _),
            _ => arg.Length == 0 && (Effects.Contains(name) || TryColour(name, out _)),
        };
    }

    /// <summary>Whether this is something a tag can be named: an effect, a colour, or a tag with an argument.</summary>
    private static bool Known(string name) =>
        name == "gradient" || name == "flow" || name == "frames" || Effects.Contains(name)
        || TryColour(name, out _);

    /// <summary>Both backslashes doubled and every <c>&lt;</c> escaped, so <see cref="Strip"/> gets back the text exactly.</summary>
    public static string Escape(string text) =>
        string.IsNullOrEmpty(text) || !Any(text) ? text ?? ""
            : text.Replace("\\", "\\\\").Replace("<", "\\<");

    /// <summary>The words a line says once every marker is gone.</summary>
    public static string Strip(string text)
    {
        // Text with no "<" and no backslash comes back unchanged, and null comes back empty.
        if (string.IsNullOrEmpty(text) || !Any(text)) return text ?? "";
        var sb = new System.Text.StringBuilder();

        // Of an animation, only the first frame is kept.
        void Add(List<Run> runs)
        {
            foreach (var r in runs)
                if (r.Frames is { Length: > 0 }) Add(r.Frames[0]);
                else sb.Append(r.Text);
        }
        Add(Parse(text));
        return sb.ToString();
    }

    /// <summary>
    /// The length of the text a player sees, with every tag taken out.
    /// </summary>
    public static int Length(string text) => Strip(text).Length;

    /// <summary>
    /// The text cut down to <paramref name="most"/> characters of words a player sees, with every
    /// tag kept.
    /// </summary>
    public static string Limit(string text, int most)
    {
        if (string.IsNullOrEmpty(text)) return "";
        if (!Any(text)) return text.Length <= most ? text : text.Substring(0, most);

        var sb = new System.Text.StringBuilder();
        int kept = 0;
        for (int i = 0; i < text.Length; i++)
        {
            // A tag is carried whether or not its words are kept, so closing a colour at the end
            // of a shortened line still works.
            if (text[i] == '<' && ReadTag(text, i, out int length, out _, out _, out _))
            {
                sb.Append(text, i, length);
                i += length - 1;
                continue;
            }
            // Once the limit is reached, only tags are still copied. An escape pair is skipped
            // whole, so the letter it escapes is never read as a tag.
            if (kept >= most) { if (text[i] == '\\') i++; continue; }
            // A backslash and the letter after it are copied together and count as one visible
            // letter.
            if (text[i] == '\\' && i + 1 < text.Length) { sb.Append(text[i]).Append(text[++i]); kept++; continue; }
            // A bar divides frames and is not a visible letter, so it is kept without being counted.
            if (text[i] == '|') { sb.Append('|'); continue; }
            sb.Append(text[i]);
            kept++;
        }
        return sb.ToString();
    }

    /// <summary>
    /// What a line says with its animation taken out: the first frame of each <c>&lt;frames&gt;</c>
    /// group, and the effects that move dropped, with every other tag kept.
    /// </summary>
    /// <remarks>
    /// <see cref="Strip"/> takes the tags away too, which is the right thing for search and the
    /// wrong thing for a line that is still drawn in colour.
    /// </remarks>
    public static string Still(string text)
    {
        if (string.IsNullOrEmpty(text) || !Any(text)) return text ?? "";

        var sb = new System.Text.StringBuilder();
        // For each tag open, its name and whether its marker was put out: an effect that moves
        // was dropped, so closing it must not show either.
        var openTags = new List<(string tag, bool shown)>();
        // inside is true between an opening and a closing frames tag. others is true once the
        // first bar of that group is passed; from then on everything but tags is dropped until
        // frames closes.
        bool inside = false, others = false;
        for (int i = 0; i < text.Length; i++)
        {
            char c = text[i];
            if (c == '\\' && i + 1 < text.Length)
            {
                // An escape pair is kept as written, so the still text parses back to the same
                // letters.
                if (!others) sb.Append(c).Append(text[i + 1]);
                i++;
                continue;
            }
            if (c == '<' && ReadTag(text, i, out int tagLength, out string tag, out string arg, out bool closes))
            {
                i += tagLength - 1;
                // The frames markers themselves are never put out.
                if (tag == "frames") { inside = !closes; others = false; continue; }
                if (others) continue;
                if (closes)
                {
                    // As in Parse, a close tag ends the latest tag of its name, or the latest tag
                    // when it has none, and every tag opened after it.
                    int at = tag.Length == 0 ? openTags.Count - 1 : openTags.FindLastIndex(s => s.tag == tag);
                    // A close tag without a name only shows if its opening tag put a marker out.
                    if (tag.Length == 0)
                    {
                        if (at >= 0 && openTags[at].shown) sb.Append("</>");
                    }
                    else if (!EffectName(tag))
                        sb.Append("</").Append(tag == "flow" ? "gradient" : tag).Append('>');
                    if (at >= 0) openTags.RemoveRange(at, openTags.Count - at);
                    continue;
                }
                // reset closes every open tag, so the stack of markers shown is emptied with it.
                if (tag == "reset") { openTags.Clear(); sb.Append("<reset>"); continue; }
                if (EffectName(tag)) { openTags.Add((tag, false)); continue; }
                openTags.Add((tag, true));
                // A moving gradient becomes a still one with the same two colours.
                if (tag == "flow") sb.Append("<gradient:").Append(arg).Append('>');
                else sb.Append(text, i - tagLength + 1, tagLength);
                continue;
            }
            if (inside && c == '|') { others = true; continue; }
            if (others) continue;
            sb.Append(c);
        }
        return sb.ToString();
    }

    private static bool EffectName(string name) => name is "rainbow" or "wave" or "shake" or "pulse" or "blink";

    /// <summary>Read a colour from a tag: a name from the palette, or <c>#rgb</c> and <c>#rrggbb</c>.</summary>
    public static bool TryColour(string text, out uint rgb)
    {
        rgb = 0;
        if (text.Length == 0) return false;
        if (text[0] != '#') return Colours.TryGetValue(text, out rgb);
        string hex = text.Substring(1);
        if (hex.Length == 3) hex = $"{hex[0]}{hex[0]}{hex[1]}{hex[1]}{hex[2]}{hex[2]}";
        return hex.Length == 6 && uint.TryParse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out rgb);
    }

    /// <summary>
    /// A line as the runs one player would be shown it as, with every tag taken out of the text and
    /// its words dressed instead.
    /// </summary>
    /// <remarks>
    /// Runs rather than the text already coloured, because the client is the one that draws the
    /// colours, and the same line then costs nothing to show where colour is not drawn at all.
    /// </remarks>
    public static List<Run> Parse(string text) => Parse(text, true);

    /// <summary>
    /// frames is false only for the body of one frame.
    /// </summary>
    private static List<Run> Parse(string text, bool frames)
    {
        var runs = new List<Run>();
        // Each open tag holds the style from before it, which is what closing it brings back.
        var open = new List<(string tag, Style style)>();
        Style style = default;
        var pending = new System.Text.StringBuilder();
        int shown = 0;
        var made = new List<Gradient>();

        void Flush()
        {
            if (pending.Length == 0) return;
            runs.Add(new Run { Text = pending.ToString(), Style = style, At = shown });
            shown += pending.Length;
            pending.Clear();
        }

        // Close every tag from index on and bring back the style from before it; a gradient
        // closed here learns how far it reached.
        void Close(int index)
        {
            Flush();
            for (int i = open.Count - 1; i >= index; i--)
            {
                if (open[i].tag is not ("gradient" or "flow")) continue;
                // The gradient this tag opened, in force just after it, takes its width from the
                // position reached: opened at 3 and closed at 10, its Length is 7.
                var was = i + 1 < open.Count ? open[i + 1].style.Gradient : style.Gradient;
                if (was is not null && !ReferenceEquals(was, open[i].style.Gradient))
                    was.Length = shown - was.Start;
            }
            // Everything from index on is removed, so a named close also ends every tag opened
            // after it. In "<red><b>x</red>" the bold ends too.
            style = open[index].style;
            open.RemoveRange(index, open.Count - index);
        }

        for (int i = 0; i < text.Length; i++)
        {
            char c = text[i];

            // A backslash before a "<" or another backslash puts out that letter as it is.
            if (c == '\\' && i + 1 < text.Length && text[i + 1] is '<' or '\\')
            {
                pending.Append(text[++i]);
                continue;
            }

            if (c != '<' || !ReadTag(text, i, out int length, out string name, out string arg, out bool closing))
            {
                // Control characters, tabs among them, are dropped.
                if (c >= ' ') pending.Append(c);
                continue;
            }
            i += length - 1;

            if (closing)
            {
                // A close tag with no matching open tag is ignored.
                int index = name.Length == 0
                    ? open.Count - 1
                    : open.FindLastIndex(o => o.tag == name);
                if (index >= 0) Close(index);
                continue;
            }
            if (name == "reset")
            {
                // This goes back to the style from before the first tag still open.
                if (open.Count > 0) Close(0);
                continue;
            }

            // Frames run to their close tag or to the end of the line, with the words kept apart
            // by bars. At most 64 frames, and at most a minute a frame.
            if (name == "frames")
            {
                // The close tag is searched for without regard to case; without one, the frames
                // run to the end of the line.
                int end = text.IndexOf("</frames>", i + 1, StringComparison.OrdinalIgnoreCase);
                string body = end < 0 ? text.Substring(i + 1) : text.Substring(i + 1, end - i - 1);
                i = end < 0 ? text.Length - 1 : end + "</frames>".Length - 1;
                // Inside a frame, a nested frames body is put out as plain letters without being
                // parsed, so frames never nest.
                if (!frames) { pending.Append(body); continue; }

                Flush();
                string[] parts = body.Split('|');
                if (parts.Length > 64) parts = parts[..64];

                // Each frame is parsed on its own, so At in its runs counts from the start of that
                // frame. Timing is clamped, so "<frames:0.01>" shows each frame for 0.05 seconds.
                var run = new Run { Style = style, At = shown,
                    Frames = parts.Select(p => Parse(p, false)).ToArray() };
                // A line that lists the frames but does not time them, or times them as NaN, still
                // animates, at half a second each.
                if (float.TryParse(arg, NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds) && !float.IsNaN(seconds))
                    run.Seconds = Math.Clamp(seconds, 0.05f, 60f);
                // A frame's own style goes over the style the line reached it with.
                foreach (var frame in run.Frames)
                    foreach (var part in frame)
                        part.Style = Over(style, part.Style);
                // Frames "ab|cdef" move the position on by 4, the length of the longer frame.
                runs.Add(run);

                // The position carries on as though the longest frame were the one that stays.
                shown += run.Frames.Max(f => f.Sum(r => r.Text.Length));
                continue;
            }

            Flush();
            // This is saved before the style changes, so closing the tag brings back the style
            // from before it.
            open.Add((name, style));
            switch (name)
            {
                case "rainbow": style.Rainbow = true; break;
                case "wave": style.Wave = true; break;
                case "shake": style.Shake = true; break;
                case "pulse": style.Pulse = true; break;
                case "blink": style.Blink = true; break;
                case "b": style.Bold = true; break;
                case "flow" or "gradient":
                    // ReadTag already required exactly two colours that read, so both entries
                    // exist.
                    string[] both = arg.Split(':');
                    TryColour(both[0], out uint from);
                    TryColour(both[1], out uint to);
                    // Its reach is not known until its close tag is found, so the record keeps the
                    // position it began at, and the close tag fills in the width.
                    style.Gradient = new Gradient { From = from, To = to, Moving = name == "flow",
                        Start = shown };
                    made.Add(style.Gradient);
                    style.Rainbow = false;
                    break;
                default:
                    // Any other name ReadTag accepted is a palette colour or a hex code. It
                    // replaces a gradient or rainbow around it, while effects that move carry on.
                    TryColour(name, out style.Rgb);
                    style.HasColor = true;
                    style.Gradient = null;
                    style.Rainbow = false;
                    break;
            }
        }
        Flush();

        // A gradient opened and never closed runs to the end of the words.
        foreach (var m in made)
            if (m.Length == 0) m.Length = shown - m.Start;
        return runs;
    }

    /// <summary>A span's own style over the one around it: whatever it says wins, and whatever it leaves says carries on.</summary>
    private static Style Over(Style outer, Style inner)
    {
        // Colour, gradient and rainbow travel as one group: if the frame set any of them, none of
        // the outer ones carry over. Motion and bold are added to the outer ones.
        if (!inner.HasColor && inner.Gradient == null && !inner.Rainbow)
        {
            inner.HasColor = outer.HasColor;
            inner.Rgb = outer.Rgb;
            inner.Gradient = outer.Gradient;
            inner.Rainbow = outer.Rainbow;
        }
        inner.Wave |= outer.Wave; inner.Shake |= outer.Shake; inner.Pulse |= outer.Pulse;
        inner.Blink |= outer.Blink; inner.Bold |= outer.Bold;
        return inner;
    }
}
