namespace Game.Shared;

/// <summary>
/// Every sound that means something: the names the game plays and a mod may ask for.
/// </summary>
/// <remarks>
/// It also says which material a building piece sounds like.
/// </remarks>
public static class SoundNames
{
    /// <summary>Every creature body there is, wild and kept, in one place.</summary>
    public static readonly string[] Bodies =
        { "rabbit", "deer", "boar", "bear", "wolf", "stalker", "horse", "pig", "sheep", "fish", "turtle", "shark", "crab", "boat", "beast" };

    /// <summary>The bodies that also have an attack and an alert sound.</summary>
    public static readonly string[] Biters = { "boar", "bear", "wolf", "stalker", "shark", "beast" };

    /// <summary>Everything else a mod may play, neither a per-body variant nor a material set.</summary>
    private static readonly string[] Plain =
    {
        // Things done to the player and the ground.
        "click", "switch", "open", "close", "coin", "buy", "chat", "toast", "task", "error",
        "craft", "eat", "pick", "jump", "glide", "hurt", "chop", "mine", "crumble", "fell",
        "dash", "land", "place", "remove",

        // The materials of a hit.
        "hitwood", "hitstone", "hitore1", "hitore2", "hitore3", "hitore4", "hitmetal",
        "hitleaves", "hitflesh", "hitglass", "knockwood", "knockstone", "knockmetal",

        // Things falling and breaking apart.
        "breakwood", "breakstone", "breakmetal", "breakglass", "treefall", "rockbreak",
        "placewood", "placestone", "placemetal", "dig", "digsand",

        // Footsteps and landings.
        "stepgrass", "stepsand", "stepsnow", "stepstone", "stepwood", "stepmetal", "stepwater",
        "landsoft", "landhard", "hoof", "pad",

        // Water and air.
        "splashsmall", "splash", "splashbig", "waterout", "swim", "dive", "surface", "bubbles",
        "throw", "throwheavy", "swing", "thud", "stick", "warp", "drop",

        // Fixtures, furnaces that are alight, and the furniture that works.
        "dooropen", "doorclose", "gateopen", "gateclose", "windowopen", "windowclose",
        "rolleropen", "rollerclose", "chestopen", "chestclose", "fire", "furnace", "smelter",
        "workbench", "belt",

        // Fishing.
        "cast", "bite", "reel",

        // Explosives: a lit fuse, the blast itself, and one that fizzled.
        "fuse", "explosion", "fizzle",

        // Drinking, brewing, mending, and the machines that move water and power.
        "drink", "potion_burst", "brew", "mend", "upgrade", "scoop", "pour", "pump", "pipe_flow",
        "battery", "water_wheel", "river", "levelup", "xp",

        // The weather, which carries on without anything having been done.
        "thunder_near", "thunder_far", "rain", "rain_heavy", "wind", "douse", "tick",
    };

    /// <summary>
    /// Each body adds three names and each biter two more, so "wolf" gives wolfidle, wolfhurt,
    /// wolfdeath, wolfattack and wolfalert. Names added twice collapse into one. Matching is
    /// ordinal, so case counts: "WolfIdle" is not known.
    /// </summary>
    private static HashSet<string> Build()
    {
        var set = new HashSet<string>(Plain, StringComparer.Ordinal);
        foreach (var body in Bodies)
        {
            set.Add(body + "idle");
            set.Add(body + "hurt");
            set.Add(body + "death");
        }
        foreach (var body in Biters) { set.Add(body + "attack"); set.Add(body + "alert"); }
        return set;
    }

    /// <summary>
    /// This must stay below Bodies, Biters and Plain. Static fields are set in the order they are
    /// written, and Build would find those arrays still null if it ran first. All, further down,
    /// reads this set in turn.
    /// </summary>
    private static readonly HashSet<string> Set = Build();

    /// <summary>Whether <paramref name="name"/> is one the game plays, or one a mod may ask for.</summary>
    public static bool Known(string name) => name != null && Set.Contains(name);

    /// <summary>Every name a mod may play, in a stable order, for the list the client prints.</summary>
    public static IReadOnlyList<string> All { get; } = Set.OrderBy(n => n, StringComparer.Ordinal).ToArray();

    /// <summary>
    /// The material a building piece sounds like: metal, stone or wood.
    /// </summary>
    public static string Material(int piece) =>
        (uint)piece >= (uint)Defs.Pieces.Length ? "wood"
        : (Piece)piece is Piece.MetalWorkbench ? "metal"
        : Defs.Pieces[piece].StoneLook || (Piece)piece is Piece.Campfire or Piece.Furnace ? "stone"
        : "wood";
}
