namespace Game.Shared;

// How a doorway looks and fits once it stands: one indexed style per door piece.
public sealed record DoorStyle(string Id, string Name, string Item);

[Tunable("doors", "Doors")]
public static class Doors
{
    /// <summary>
    /// These constants are positions in All and must follow its order.
    /// </summary>
    public const int Plain = 0;
    public const int Window = 1;
    public const int Glass = 2;
    public const int Barred = 3;

    // Only single and double doors wear a style.
    public static bool Styled(Piece p) =>
        (int)p >= 0 && (int)p < Defs.Pieces.Length &&
        Defs.Pieces[(int)p].Shape is PieceShape.Door or PieceShape.DoubleDoor;

    // The style to use for a piece and the value the builder typed: a value that is out of range
    // is a plain door rather than an error, and a piece that cannot be styled is the plain door
    // whatever was asked.
    public static int Of(Piece p, int style) =>
        Styled(p) && style > Plain && style < All.Length ? style : Plain;

    // Match an id against the list, ignoring case and surrounding spaces, -1 when nothing matches.
    public static int Index(string id) => id is null ? -1
        : Array.FindIndex(All, s => string.Equals(s.Id, id.Trim(), StringComparison.OrdinalIgnoreCase));

    // The next style in the cycle, right back to the plain door at the end.
    public static int Next(Piece p, int style) => !Styled(p) ? Plain : (Of(p, style) + 1) % All.Length;

    // Whether the style puts glass in the door: Window and Glass.
    public static bool Glazed(Piece p, int style)
    {
        return Of(p, style) is Window or Glass;
    }

    // What the style costs: its material at the style's rate, DoubleCost times that for a
    // double door, scaled and rounded up to at least one. Null where there is nothing to pay,
    // the plain door and a door with no materials.
    public static (string Item, int Qty)? Cost(Piece p, int style, double scale = 1)
    {
        // Of turns anything unstyled or out of range into Plain, so the lookup in All is always in
        // range.
        int s = Of(p, style);
        string item = All[s].Item;
        // Plain has no item, so a plain door costs nothing here.
        if (item is null || scale <= 0) return null;
        // Plain has already returned, so the fallback only serves Barred.
        int each = s is Glass ? GlassCost : s is Window ? WindowCost : BarredCost;
        // Glass on a double door is 5 * 2 = 10, and at scale 0.5 it is 5.
        double rate = each * (Defs.Pieces[(int)p].Shape == PieceShape.DoubleDoor ? DoubleCost : 1) * scale;
        // The small margin keeps rounding noise just above a whole number from costing one more.
        // Window at scale 0.3 is 0.6, which rounds up to 1.
        return rate <= 0 ? null : (item, Math.Max(1, (int)Math.Ceiling(rate - 1e-6)));
    }

    // A styled door's share of its material's health, 1 at the plain door.
    public static float HpShare(Piece p, int style) => Of(p, style) switch
    {
        Window => WindowHp, Glass => GlassHp, Barred => BarredHp, _ => 1f,
    };

    // The level a style needs, 1 for the plain door.
    public static int Level(int style) => style switch { Window => WindowLevel, Glass => GlassLevel, Barred => BarredLevel, _ => 1 };

    // What a door is called, the material name with the style worked into it.
    public static string Name(Piece p, int mat, int style)
    {
        string name = Materials.Name(p, mat);
        int s = Of(p, style);
        if (s == Plain) return name;
        // The style's word goes before "Double Door" or "Door", wherever it stands in the
        // material's name.
        int d = name.IndexOf("Double Door", StringComparison.Ordinal);
        // "Double Door" is looked for first, so "Oak Double Door" becomes "Oak Glass Double Door"
        // rather than "Oak Double Glass Door". A name with neither word is returned as it is.
        if (d < 0) d = name.IndexOf("Door", StringComparison.Ordinal);
        return d >= 0 ? name[..d] + All[s].Name + " " + name[d..] : name;
    }

    // The order is the number stored, so append and never reorder: a door already placed keeps
    // what it was.
    public static readonly DoorStyle[] All =
    {
        new("plain",  "Plain",  null),
        new("window", "Window", "glass"),
        new("glass",  "Glass",  "glass"),
        new("barred", "Barred", "tawnite"),
    };

    // Material per door for each style; a double door pays DoubleCost times as much.
    public static int WindowCost = 2;
    public static int GlassCost = 5;
    public static int BarredCost = 3;
    public static float DoubleCost = 2;

    // Each style's share of the plain door's health.
    public static float WindowHp = 0.85f;
    public static float GlassHp = 0.5f;
    public static float BarredHp = 0.9f;

    public static int WindowLevel = 6;
    public static int GlassLevel = 10;
    public static int BarredLevel = 14;

    public static float ChangeCost = 1;
    public static float ChangeBack = 1;
    public static float ChangePace = 0.3f;
}
