/*
 * Holds the game's fixed progression tables: tasks with a counted goal, abilities, and the chat
 * commands, each command with its usage text and a true/false flag. Task and Ability look entries
 * up by id. The movement properties pass straight through to Moves, so callers can read those
 * numbers from the same place as the tables. The arrays are static readonly, so their references
 * cannot be replaced, but any code holding one can still write its elements. A command's id need
 * not match the word in its usage: the entry with id bring shows /tphere.
 */
namespace Game.Shared;

/// <summary>
/// Where the coins come from, and what the levels want: the tasks, the abilities and the commands.
/// </summary>
public static class Economy
{
    /// <summary>
    /// Each entry gives an id, a title, a description with an {n} placeholder and two numbers. The
    /// ids are all distinct, so Task's first-match lookup finds at most one entry. Renaming an id
    /// breaks any caller that still passes the old string: that caller gets the not-found default
    /// from Task rather than an error.
    /// </summary>
    public static readonly TaskDef[] Tasks =
    [
        new("wood",    "Lumberjack",  "Gather {n} wood",                            30, 12),
        new("stone",   "Quarry Hand", "Gather {n} stone",                           25, 12),
        new("berries", "Forager",     "Pick {n} berries",                           15, 10),
        new("ore",     "Miner",       "Mine {n} ore",                               12, 16),
        new("hunt",    "Hunter",      "Kill {n} creatures that fight back",          3, 20),
        new("fish",    "Angler",      "Land {n} catches with a rod",                 4, 14),
        new("craft",   "Maker",       "Craft {n} things",                           10, 10),
        new("build",   "Builder",     "Place {n} building pieces",                  10, 12),
        new("eat",     "Well Fed",    "Eat {n} berries",                             6,  6),
        new("walk",    "Wanderer",    "Travel {n} metres on foot",                 600,  8),
        new("night",   "Night Watch", "Stay alive through {n} minutes of night",     5, 10),
    ];

    /// <summary>
    /// Expression-bodied, so each read goes back to Moves.SwiftBonus and nothing is cached here; a
    /// change made in Moves is seen on the next read. The Swift Feet text in Abilities is fixed
    /// wording and does not follow this value.
    /// </summary>
    public static float SwiftBonus => Moves.SwiftBonus;

    /// <summary>
    /// Array.Find walks Tasks in order and returns the first entry whose Id equals id. The
    /// comparison is ordinal and case-sensitive, so "Wood" finds nothing while "wood" finds
    /// Lumberjack. On no match it returns default(TaskDef) instead of throwing, so callers must
    /// handle that default. A null id never equals an id in the table, so it also yields the
    /// default.
    /// </summary>
    public static TaskDef Task(string id) => Array.Find(Tasks, t => t.Id == id);

    /// <summary>
    /// Same lookup over Abilities: "dash" gives the Dash entry and "Dash" gives the default.
    /// Because this is a method, it reads Abilities only when called, after every static field
    /// initializer has run, so declaring Abilities further down is not a problem.
    /// </summary>
    public static AbilityDef Ability(string id) => Array.Find(Abilities, a => a.Id == id);

    /// <summary>
    /// A pass-through like SwiftBonus. The Iron Stomach description states its effect in words that
    /// do not read this number.
    /// </summary>
    public static float StomachFactor => Moves.StomachFactor;
    /// <summary>
    /// Read fresh from Moves on each access. The Dash description in Abilities names six metres and
    /// five seconds as fixed text, so changing this value or DashCooldown leaves that wording as it
    /// is.
    /// </summary>
    public static float DashDistance => Moves.DashDistance;
    /// <summary>
    /// Declared double, like SpawnCooldown, while the other pass-throughs are float. Changing the
    /// type here changes what every caller receives and compares against.
    /// </summary>
    public static double DashCooldown => Moves.DashCooldown;
    /// <summary>
    /// Both glider values, this one and GlideSpeed, are read from Moves on every access, so they
    /// always match whatever Moves currently holds.
    /// </summary>
    public static float GlideFall => Moves.GlideFall;
    public static float GlideSpeed => Moves.GlideSpeed;
    /// <summary>
    /// The /spawn usage text in Commands says once a minute; that wording is fixed and does not
    /// read this value.
    /// </summary>
    public static double SpawnCooldown => Moves.SpawnCooldown;

    /// <summary>
    /// Each entry gives an id, a name, a description and a number that rises down the list from
    /// 1500 to 45000. The last three entries also pass a key label and a further number: 8, 12 and
    /// 16. Their labels, SPACE x2, Q and SPACE, are keys outside FreeKeys. The ids are distinct,
    /// which Ability's first-match lookup relies on to return a single entry.
    /// </summary>
    public static readonly AbilityDef[] Abilities =
    [
        new("stomach",    "Iron Stomach",  "Food lasts almost twice as long.",            1500),
        new("swift",      "Swift Feet",    "Run a quarter faster.",                       3000),
        new("strong",     "Strong Arms",   "One extra wood, stone or berry from every swing.", 6000),
        new("warm",       "Warm Blood",    "The night cold no longer hurts you.",         10000),
        new("doublejump", "Double Jump",   "Jump a second time in mid-air.",              18000, "SPACE x2", 8),
        new("dash",       "Dash",          "Burst six metres forward. Five second cooldown.", 30000, "Q", 12),
        new("glider",     "Glider",        "Hold SPACE while falling to glide across valleys.", 45000, "SPACE", 16),
    ];

    /// <summary>Keys a level can pin to its ability. The ones the game plays with are not here.</summary>
    public static readonly string[] FreeKeys = ["Z", "B", "N", "H", "Y", "U"];

    /// <summary>Everything `/help` can name: the names, the shape, the words actually written in chat.</summary>
    public static readonly CommandDef[] Commands =
    [
        new("help",       "/help [page | command]",      "The commands you can use, a page at a time", false),
        new("list",       "/list",                       "Who is online", false),
        new("msg",        "/msg <player> <message>",     "Whisper to one player", false),
        new("pay",        "/pay <player> <coins>",       "Give some of your coins to a player", false),
        new("coins",      "/coins [player]",             "How many coins you have (admins: anyone's)", false),
        new("level",      "/level [player]",             "Your level, your experience and what the next level opens (admins: anyone's)", false),
        new("setlevel",   "/setlevel <player> <level>",  "Set a player's level, online or not", true),
        new("tune",       "/tune [group | name] [number | reset]", "The game's numbers on this server (balance.yml): list a group, read one, change one, or put the game's own back", true),
        new("givexp",     "/givexp <player> <amount>",   "Give a player experience", true),
        new("spawn",      "/spawn",                      "Return to the spawn point (once a minute)", false),
        new("tp",         "/tp <player> [to player]  or  /tp [player] <x> [y] <z>", "Teleport to a player or a spot, or send one player there", true),
        new("bring",      "/tphere <player>",            "Teleport a player to you (also /bring)", true),
        new("tpall",      "/tpall",                      "Teleport everyone online to you", true),
        new("who",        "/who [player]",               "Staff view of who is online: roles, where they are, health and coins", true),
        new("kick",       "/kick <player> [reason]",     "Disconnect a player", true),
        new("ban",        "/ban <player> [reason]",      "Ban an account from the server", true),
        new("unban",      "/unban <player>",             "Lift a ban", true),
        new("op",         "/op <player>",                "Give a player the admin role", true),
        new("deop",       "/deop <player>",              "Take the admin role away", true),
        new("give",       "/give <player> <item> <amount>", "Any item (see /items) or coins", true),
        new("items",      "/items",                      "Every item this server has", false),
        new("clear",      "/clear [player]",             "Empty an inventory", true),
        new("kill",       "/kill [player]",              "Kill a player (they drop what the rules say)", true),
        new("gamemode",   "/gamemode <survival|creative> [player]", "Creative builds for free and cannot be hurt", true),
        new("region",     "/region <list|info|create|redefine|delete|flag|flags|pos1|pos2>", "Named areas with their own rules (type /region for the forms)", true),
        new("rule",       "/rule [name] [value]",        "Game rules: pvp, combat-timer, death-drop, item-despawn, fall-damage", true),
        new("role",       "/role <list|info|create|delete|set|allow|deny|clear|give|take|default|reload|permissions>", "Create roles and hand them out (type /role for the forms)", true),
        new("roles",      "/roles [player]",             "Which roles a player holds", false),
        new("setcoins",   "/setcoins <player> <amount>", "Set a player's coins, online or not", true),
        new("setworldspawn", "/setworldspawn [x z]",     "Move the spawn point to where you stand, or to coordinates", true),
        new("time",       "/time <day|noon|dusk|night|dawn|0-24>", "Set the time of day", true),
        new("weather",    "/weather [clear|cloudy|rain|storm] [minutes]", "What the weather is, or set it (for so many minutes)", true),
        new("lightning",  "/lightning [player | x z]",   "A lightning strike: ahead of you, on a player, or at a spot", true),
        new("heal",       "/heal [player]",              "Restore health and food", true),
        new("claims",     "/claims [finish]",            "List every claim with its tier, its reach and what is in the building; finish completes every step that is in the building now", true),
        new("deposits",   "/deposits [radius]",          "List the ore that lies buried around you: what, where and how deep", true),
        new("terrain",    "/terrain restore [radius] [x z]", "Put the ground back as the world made it, plants and all: around you, or around a spot", true),
        new("say",        "/say <message>",              "Announce something to everyone", true),
        new("holo",       "/holo <create|addline|setline|removeline|movehere|tp|delete|list> [name] [text]", "Text standing in the world (type /holo for the forms)", true),
        new("title",      "/title <player|all> <text> [| smaller text]", "Big text in the middle of the screen", true),
        new("actionbar",  "/actionbar <player|all> <text>", "A line of text above the hotbar", true),
        new("bossbar",    "/bossbar <set|remove|list> [name] [0-100] [colour] [text]", "A bar across the top of everyone's screen", true),
        new("mob",        "/mob <spawn|list|clear|types> [kind] [how many]", "Creatures: bring some in, count them, clear them (also /spawnmob, /butcher)", true),
        new("effect",     "/effect <player> <give|clear|list> [effect] [seconds] [level]   or   /effect list", "Effects: put one on a player, take them off, see what is on them", true),
        new("set",        "/set [name] [value]",         "The server's settings: player limit, mob cap, difficulty, raiding...", true),
        new("plugins",    "/plugins",                    "The plugins this server runs", true),
        new("status",     "/status",                     "Players online, pieces built, seed, time and spawn", true),
        new("save",       "/save",                       "Write the world to its folder now", true),
        new("reload",     "/reload",                     "Load the plugins and settings files again, with everyone still online", true),
        new("restart",    "/restart",                    "Stop the world and start it again; everyone joins again", true),
        new("stop",       "/stop",                       "Save and stop the world; the console and admin panel stay up", true),
        new("start",      "/start",                      "Start a stopped world (from the console or the admin panel)", true),
    ];
}
