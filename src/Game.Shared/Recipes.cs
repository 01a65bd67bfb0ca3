using System.Globalization;
using System.Numerics;

namespace Game.Shared;

/// <summary>What every machine agrees on: the recipes, how a laid-out grid is matched to one, and how long a
/// craft takes.
///
/// A recipe turns ingredients into an item, at a station or by hand. A shaped recipe matches its layout as
/// written or mirrored, wherever it sits in the grid; a shapeless one matches on how many of each part lie
/// in the grid. Two recipes for different items may not be laid out the same way.
///
/// Rows are written with one letter a cell (see Letters); '.' and ' ' leave a cell empty, and 'X' is the
/// material a shared layout is made of.</summary>
public static class Recipes
{
    public const int Hand = 2, Bench = 3;
    public const int MaxMany = 200, MaxQueue = 12, MaxMakes = 1000, MaxAmount = 10_000;
    public const float MaxSecs = 600;
    public const float MinTime = 1, MaxTime = 60;
    public const float PieceWork = 0.5f, CookSecs = 3;

    /// <summary>Seconds of work one unit of an ingredient adds to a craft.</summary>
    public static float Work(string item) => item switch
    {
        "stick" => 0.3f,
        "wood" => 0.4f,
        "stone" or "hide" or "wool" => 1f,
        "cinder" => 1.5f,
        "tawnite" or "turtle_shell" => 4f,
        "glass" => 2f,
        "pearl" => 6f,
        "veldrite" => 7f,
        "emberglass" => 10f,
        _ => 1f,
    };

    /// How long a craft takes for the ingredients it uses, halved for a building piece, rounded to half a
    /// second and held between one second and a minute.
    public static float TimeFor(RecipeInfo r, bool piece = false)
    {
        var work = 0f;
        // Each unit of an ingredient adds its Work seconds, and an ingredient with no entry in
        // Work counts one second.
        foreach (var (id, n) in r.Cost()) work += Work(id) * n;
        if (piece) work *= PieceWork;
        // Doubling, rounding and halving snaps to half seconds. Two wood and two sticks give 1.4,
        // round(2.8) = 3, so 1.5 s. MathF.Round sends halves to the even number, so 2.25 gives
        // round(4.5) = 4, which is 2 s. The clamp comes after the piece halving.
        return Math.Clamp(MathF.Round(work * 2) / 2, MinTime, MaxTime);
    }

    /// A minute or more reads as minutes and seconds; under ten seconds a fraction keeps one decimal.
    public static string TimeText(float secs)
    {
        // MaxTime also serves as the number of seconds in a minute here, so changing it changes
        // this format. Fractions are dropped, so 90.5 reads "1 min 30 s" and 60 reads "1 min".
        if (secs >= MaxTime)
            return $"{(int)(secs / MaxTime)} min" + ((int)secs % 60 > 0 ? $" {(int)secs % 60} s" : "");
        // The invariant culture keeps the decimal point whatever the machine's locale, so 2.5
        // reads "2.5 s". From ten seconds up the value is rounded to even, so 12.5 reads "12 s".
        if (secs < 10 && secs != MathF.Floor(secs)) return secs.ToString("0.0", CultureInfo.InvariantCulture) + " s";
        return $"{MathF.Round(secs):0} s";
    }

    /// A shaped recipe from up to three rows of up to three cells, trimmed to what they cover; null when a
    /// row is too long or a letter has no ingredient.
    public static RecipeInfo? Shaped(string id, string item, int n, string? station, IReadOnlyList<string> rows, IReadOnlyDictionary<char, string> key)
    {
        // rows.Max below would throw on an empty list, so the row count is checked first.
        if (rows.Count < 1 || rows.Count > Bench) return null;
        var width = rows.Max(r => r.Length);
        // Rows that are all empty strings give a width of 0 and are refused here.
        if (width < 1 || width > Bench) return null;
        // The grid is always 3 by 3, indexed y * 3 + x, whatever the width of the rows.
        var grid = new string[Bench * Bench];
        Array.Fill(grid, "");
        for (var y = 0; y < rows.Count; y++)
            for (var x = 0; x < rows[y].Length; x++)
            {
                var c = rows[y][x];
                if (c == ' ' || c == '.') continue;
                // 'X' has no entry in Letters, so a layout must have its 'X' replaced before it
                // gets here, or it comes back null.
                if (!key.TryGetValue(c, out var part) || string.IsNullOrEmpty(part)) return null;
                grid[y * Bench + x] = part;
            }
        // A layout made only of '.' and ' ' trims to nothing and gives null.
        if (Trim(grid, Bench) is not { } trimmed) return null;
        // An amount below one is raised to one.
        return new RecipeInfo { Id = id, Item = item, N = Math.Max(1, n), Station = station, W = trimmed.W, H = trimmed.H, Cells = trimmed.Cells.ToList() };
    }

    /// <summary>
    /// ToDictionary throws when the same part is given twice. Part counts are taken as given.
    /// </summary>
    public static RecipeInfo Shapeless(string id, string item, int n, string? station, params (string Id, int N)[] parts) =>
        new() { Id = id, Item = item, N = Math.Max(1, n), Station = station, Parts = parts.ToDictionary(p => p.Id, p => p.N) };

    /// The smallest box around the filled cells of a size-by-size grid; null when nothing is in it.
    public static (int W, int H, string[] Cells)? Trim(IReadOnlyList<string> grid, int size)
    {
        // A grid shorter than size * size gives null rather than an index error.
        if (size < 1 || grid.Count < size * size) return null;
        // These start past the edges, so right stays -1 when no cell is filled.
        int left = size, right = -1, top = size, bottom = -1;
        for (var y = 0; y < size; y++)
            for (var x = 0; x < size; x++)
                if (!string.IsNullOrEmpty(grid[y * size + x]))
                {
                    left = Math.Min(left, x);
                    right = Math.Max(right, x);
                    top = Math.Min(top, y);
                    bottom = Math.Max(bottom, y);
                }
        if (right < 0) return null;
        var w = right - left + 1;
        var h = bottom - top + 1;
        var cells = new string[w * h];
        for (var y = 0; y < h; y++)
            for (var x = 0; x < w; x++)
                cells[y * w + x] = grid[(top + y) * size + left + x] ?? "";
        return (w, h, cells);
    }

    /// Whether a trimmed grid makes this recipe: a shaped one as laid out or mirrored, a shapeless one by
    /// the count of each part and nothing else in the grid.
    public static bool Fits(RecipeInfo r, int w, int h, string[] cells)
    {
        if (r.Shaped)
        {
            // The box must match exactly, so a 2-by-2 layout never fits inside a 3-by-3 grid.
            if (r.W != w || r.H != h || r.Cells.Count != cells.Length) return false;
            bool straight = true, mirrored = true;
            // The loop stops once neither orientation can still match.
            for (var y = 0; y < h && (straight || mirrored); y++)
                for (var x = 0; x < w; x++)
                {
                    var want = r.Cells[y * w + x];
                    if (cells[y * w + x] != want) straight = false;
                    // This is only a left-right mirror; a layout turned upside down does not
                    // match.
                    if (cells[y * w + (w - 1 - x)] != want) mirrored = false;
                }
            return straight || mirrored;
        }
        var parts = r.Parts;
        if (parts is null || parts.Count <= 0) return false;
        // The filled cells must total Units before each part is counted, so where the parts lie
        // never matters.
        if (cells.Count(c => c.Length > 0) != r.Units) return false;
        foreach (var (id, n) in parts)
            if (cells.Count(c => c == id) != n) return false;
        return true;
    }

    /// The recipe a grid makes: the first shaped one that fits, else the first shapeless one.
    public static RecipeInfo? Match(IEnumerable<RecipeInfo> recipes, IReadOnlyList<string> grid, int size)
    {
        if (Trim(grid, size) is not { } trimmed) return null;
        RecipeInfo? shapeless = null;
        foreach (var r in recipes)
        {
            if (!Fits(r, trimmed.W, trimmed.H, trimmed.Cells)) continue;
            // A shaped fit wins at once, even over a shapeless recipe earlier in the list. Among
            // shapeless ones the earliest in the list is kept.
            if (r.Shaped) return r;
            shapeless ??= r;
        }
        return shapeless;
    }

    /// A recipe laid into a size-by-size grid from the top left; null when it does not fit.
    public static string[]? Lay(RecipeInfo r, int size)
    {
        var grid = new string[size * size];
        Array.Fill(grid, "");
        if (r.Shaped)
        {
            if (r.W > size || r.H > size) return null;
            for (var y = 0; y < r.H; y++)
                for (var x = 0; x < r.W; x++)
                    grid[y * size + x] = r.Cells[y * r.W + x];
            return grid;
        }
        // A shapeless recipe with more units than the grid has cells cannot be laid out.
        if (r.Units > grid.Length || r.Parts is null) return null;
        var at = 0;
        // Parts go in ordinal order of their ids, so the same recipe always lays out the same way.
        // For example roast_meat lays meat, then wood.
        foreach (var (id, n) in r.Parts.OrderBy(p => p.Key, StringComparer.Ordinal))
            for (var i = 0; i < n; i++) grid[at++] = id;
        return grid;
    }

    /// Whether two recipes are laid out the same way, so the grid could not tell them apart.
    public static bool Same(RecipeInfo a, RecipeInfo b)
    {
        if (a.Shaped != b.Shaped) return false;
        // Fits also tries b mirrored, so two layouts that are mirror images count as the same.
        if (a.Shaped) return Fits(a, b.W, b.H, b.Cells.ToArray());
        return a.Parts is not null && b.Parts is not null && a.Parts.Count == b.Parts.Count
            && a.Parts.All(p => b.Parts.TryGetValue(p.Key, out var n) && n == p.Value);
    }

    /// <summary>
    /// The item doubles as the id. A layout that cannot be read throws while Builtin is being
    /// built.
    /// </summary>
    private static RecipeInfo R(string item, int n, string? station, params string[] rows) =>
        Shaped(item, item, n, station, rows, Letters) ?? throw new InvalidOperationException("The layout for " + item + " cannot be read.");

    /// <summary>
    /// The 'X' cells become the material's letter before the rows are read.
    /// </summary>
    private static RecipeInfo Of(string item, int n, string? station, char material, params string[] rows) =>
        R(item, n, station, rows.Select(r => r.Replace('X', material)).ToArray());

    /// <summary>
    /// The recipe is changed in place, giving a second recipe for an item its own id beside the
    /// first.
    /// </summary>
    private static RecipeInfo Second(RecipeInfo r)
    {
        r.Id += "_2";
        return r;
    }

    /// The layout a building piece is crafted in, and how many one craft gives.
    private static (string[] Rows, int N)? PieceLayout(PieceDef def) => def.Shape switch
    {
        PieceShape.Floor => def.Tiled ? (new[] { "XXX", "XXX" }, 1) : (new[] { "XX", "XX" }, 1),
        PieceShape.Foundation => (new[] { "XXX", "XXX", "XXX" }, 1),
        PieceShape.Wall => (new[] { "XX", "XX", "XX" }, 1),
        PieceShape.Doorway => (new[] { "X.X", "X.X", "X.X" }, 1),
        PieceShape.Fence => (new[] { "KXK", "KXK" }, 3),
        PieceShape.Pillar => (new[] { "X", "X", "X" }, 1),
        PieceShape.LowWall => (new[] { "XXX" }, 1),
        PieceShape.Window => (new[] { "XXX", "X.X", "XXX" }, 1),
        PieceShape.Door => (new[] { "XX.", "XXK", "XX." }, 1),
        PieceShape.DoubleDoor => (new[] { "X.X", "XKX", "X.X" }, 1),
        PieceShape.Roller => (new[] { "KKK", "XXX", "XXX" }, 1),
        PieceShape.Gate => (new[] { "KXK" }, 1),
        PieceShape.Stairs => (new[] { "X..", "XX.", "XXX" }, 1),
        PieceShape.Roof => (new[] { ".X.", "XXX" }, 1),
        PieceShape.RoofCorner => (new[] { "X..", "XXX" }, 1),
        PieceShape.RoofInner => (new[] { "XXX", "X.." }, 1),
        PieceShape.Diagonal => (new[] { "X..", ".X.", "..X" }, 1),
        PieceShape.Triangle => def.Tiled ? (new[] { "XXX", "XX." }, 1) : (new[] { "X.", ".X" }, 1),
        PieceShape.Slope => (new[] { ".X", "XX", "XX" }, 1),
        PieceShape.LowSlope => (new[] { ".X", "XX" }, 1),
        _ => null,
    };

    /// The tools of one material: axe, pickaxe, sword and, unless left out, spear.
    private static IEnumerable<RecipeInfo> Gear(string prefix, char m, string? station, bool spear = true)
    {
        yield return Of(prefix + "_axe", 1, station, m, "XX", "XK", ".K");
        yield return Of(prefix + "_pickaxe", 1, station, m, "XXX", ".K.", ".K.");
        yield return Of(prefix + "_sword", 1, station, m, "X", "X", "K");
        if (spear) yield return Of(prefix + "_spear", 1, station, m, "..X", ".K.", "K..");
    }

    /// The armour of one material: head, body and legs.
    private static IEnumerable<RecipeInfo> Suit(string head, string body, string legs, char m, string? station)
    {
        yield return Of(head, 1, station, m, "XXX", "X.X");
        yield return Of(body, 1, station, m, "X.X", "XXX", "XXX");
        yield return Of(legs, 1, station, m, "XXX", "X.X", "X.X");
    }

    /// <summary>
    /// Build reads Fixed and Letters. Static fields are set in the order they are written, so
    /// Builtin must stay declared after both.
    /// </summary>
    private static RecipeInfo[] Build()
    {
        var recipes = new List<RecipeInfo>
        {
            R("stick", 2, null, "W"),
            R("workbench", 1, null, "WW", "KK"),
            R("campfire", 1, null, "KW", "WK"),
            R("torch", 1, null, "W", "K"),
            Second(R("torch", 4, null, "C", "K")),
            R("sign", 1, null, "WW", "K."),
            R("picture_frame", 1, null, "KK", "KK"),
            R("club", 1, null, "W", "W"),
            R("wood_spear", 1, null, "K", "K"),
            R("fishing_rod", 1, null, "KH", "K."),
            R("trowel", 1, null, "S", "K"),
            R("hammer", 1, null, "WW", "WK"),
            R("wood_pickaxe", 1, null, "WWW", ".K.", ".K."),
            R("wood_axe", 1, null, "WW", "WK", ".K"),
            R("pickaxe", 1, null, "SSS", ".K.", ".K."),
            R("axe", 1, null, "SS", "SK", ".K"),
            R("sword", 1, null, "S", "S", "K"),
            R("spear", 1, null, "..S", ".K.", "K.."),
            R("spade", 1, null, "S", "K", "K"),
            R("shears", 1, null, "S.S", ".K."),
            R("chest", 1, null, "WWW", "WKW", "WWW"),
            R("claim_marker", 1, null, "SWS", "SWS", "SWS"),
            R("bed", 1, "workbench", "LLL", "WWW"),
            R("furnace", 1, "workbench", "SSS", "SWS", "SSS"),
            R("flask", 3, "workbench", ".K.", "G.G", ".G."),
            R("still", 1, "workbench", ".T.", "SCS", "SSS"),
            R("boat", 1, "workbench", "WHW", "WWW"),
            R("saddle", 1, "workbench", "HHH", "L.L", "K.K"),
            R("shell_helmet", 1, "workbench", ".U.", "H.H"),
            R("metal_workbench", 1, "workbench", "TTT", "WSW", "WSW"),
            R("bucket", 1, "workbench", "W.W", "WKW", ".W."),
            R("crop_plot", 1, "workbench", "K.K", "WWW"),
            R("wood_pipe", 3, "workbench", "W.W", "WWW"),
            R("spout", 1, "workbench", ".WW", ".K.", ".S."),
            R("hand_pump", 1, "workbench", ".TK", ".T.", "WSW"),
            R("smelter", 1, "workbench2", "STS", "TCT", "STS"),
            R("solar_panel", 1, "workbench2", "TCT", "WKW"),
            R("water_wheel", 1, "workbench2", "WWW", "WTW", "WWW"),
            R("conveyor_belt", 2, "workbench2", "WTW"),
            R("wire", 2, "workbench2", "T"),
            R("glass_pipe", 3, "workbench2", "GTG"),
            R("water_tank", 1, "workbench2", "TGT", "G.G", "TGT"),
            R("sprinkler", 1, "workbench2", "T.T", ".T.", ".K."),
            R("electric_pump", 1, "workbench2", "TVT", "TCT", "SVS"),
            R("master_workbench", 1, "workbench2", "VVV", "STS", "STS"),
            R("ember_blade", 1, "workbench3", ".E.", "VEV", ".K."),
            R("ember_spear", 1, "workbench3", "..E", ".V.", "K.."),
            R("ember_helmet", 1, "workbench3", "EEE", "V.V"),
            R("ember_plate", 1, "workbench3", "E.E", "EVE", "VEV"),
            R("ember_greaves", 1, "workbench3", "EEE", "V.V", "E.E"),
            R("teleport_ball", 1, "workbench3", "VEV", "EPE", "VEV"),
            R("battery", 1, "workbench3", "TCT", "VCV", "VCV"),
            R("heavy_wire", 2, "workbench3", "TVT"),
            R("tnt", 2, "workbench3", "HCH", "CEC", "HCH"),
            R("fuse_lighter", 1, "workbench3", ".E.", "VCV", ".V."),
            Shapeless("roast_meat", "roast_meat", 1, "campfire",
                ("meat", 1), ("wood", 1)),
            Shapeless("cooked_fish", "cooked_fish", 1, "campfire",
                ("fish", 1), ("wood", 1)),
            Shapeless("cooked_big_fish", "cooked_big_fish", 1, "campfire",
                ("big_fish", 1), ("wood", 1)),
        };
        recipes.AddRange(Gear("tawnite", 'T', "workbench2"));
        recipes.AddRange(Gear("veldrite", 'V', "workbench3"));
        recipes.AddRange(Suit("bark_helmet", "bark_vest", "bark_greaves", 'W', null));
        recipes.AddRange(Suit("stone_helmet", "stone_vest", "stone_greaves", 'S', "workbench"));
        recipes.AddRange(Suit("hide_cap", "hide_coat", "hide_leggings", 'H', "workbench"));
        recipes.AddRange(Suit("wool_cap", "wool_coat", "wool_leggings", 'L', "workbench"));
        recipes.AddRange(Suit("tawnite_helmet", "tawnite_plate", "tawnite_greaves", 'T', "workbench2"));
        recipes.AddRange(Suit("veldrite_helmet", "veldrite_plate", "veldrite_greaves", 'V', "workbench3"));

        // A set time wins, cooking takes its own, and everything else is timed by its ingredients.
        foreach (var r in recipes)
            r.Secs = Fixed.TryGetValue(r.Id, out var secs) ? secs
                : r.Station == "campfire" ? CookSecs
                : TimeFor(r, Array.Exists(Defs.Pieces, p => p.Id == r.Item));

        // Building pieces are laid out by their shape, in stone or wood as they look.
        for (var i = 0; i < Defs.Pieces.Length; i++)
        {
            var def = Defs.Pieces[i];
            // A shape with no layout gets no recipe.
            if (PieceLayout(def) is not { } layout) continue;
            // This casts the index to Piece, so Defs.Pieces must be in the same order as Piece.
            var recipe = Of(def.Id, layout.N, Defs.StationOf((Piece)i), def.StoneLook ? 'S' : 'W', layout.Rows);
            recipe.Secs = TimeFor(recipe, true);
            recipes.Add(recipe);
        }

        // Every pair is compared, and a clash stops the type from loading. Two recipes for the
        // same item may share a layout.
        for (var i = 0; i < recipes.Count; i++)
            for (var j = i + 1; j < recipes.Count; j++)
                if (recipes[i].Item != recipes[j].Item && Same(recipes[i], recipes[j]))
                    throw new InvalidOperationException(recipes[i].Id + " and " + recipes[j].Id + " are laid out the same way.");
        return recipes.ToArray();
    }

    /// <summary>
    /// This returns the first recipe for the item, so for "torch" it finds the plain recipe, not
    /// the one with "_2".
    /// </summary>
    public static RecipeInfo? BuiltinFor(string item) => Array.Find(Builtin, r => r.Item == item);

    /// Crafts whose time is set rather than worked out, in seconds.
    public static readonly IReadOnlyDictionary<string, float> Fixed = new Dictionary<string, float>
    {
        ["teleport_ball"] = 60, ["tnt"] = 30, ["fuse_lighter"] = 45,
    };

    /// The ingredient each letter of a layout stands for.
    public static readonly IReadOnlyDictionary<char, string> Letters = new Dictionary<char, string>
    {
        ['W'] = "wood", ['S'] = "stone", ['K'] = "stick", ['H'] = "hide", ['L'] = "wool", ['C'] = "cinder",
        ['T'] = "tawnite", ['V'] = "veldrite", ['E'] = "emberglass", ['U'] = "turtle_shell", ['P'] = "pearl", ['G'] = "glass",
    };

    /// The built-in recipes.
    public static readonly RecipeInfo[] Builtin = Build();
}
