using System.Net.Http.Headers;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;

namespace Game.Shared;

// Where the central server lives, and how a game server signs up with it.
public static partial class Central
{
    public const int DefaultPort = 5090;

    // An address as typed, made canonical; null when it is not a usable one.
    public static string? Normalize(string? text)
    {
        // Null counts as empty and is rejected. Trailing slashes go first so "host/" still passes
        // the path test below.
        text = (text ?? "").Trim().TrimEnd('/');
        // Text over 200 characters, or with whitespace anywhere in it, is not an address.
        if (text.Length == 0 || text.Length > 200 || text.Any(char.IsWhiteSpace)) return null;
        var bare = !text.Contains("://");
        // A bare host is taken as https unless the local branch below applies.
        if (bare) text = "https://" + text;
        if (!Uri.TryCreate(text, UriKind.Absolute, out var uri)) return null;
        if (uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps) return null;
        // Only an origin is accepted. Any user info, query, fragment or path beyond "/" rejects
        // the whole text.
        if (uri.Host.Length == 0 || uri.UserInfo.Length > 0 || uri.Query.Length > 0 || uri.Fragment.Length > 0
            || uri.AbsolutePath.Length > 1) return null;
        if (bare && ServerAddress.IsLocal(text))
        {
            var rest = text["https://".Length..];
            return "http://" + rest + (uri.IsDefaultPort && !rest.EndsWith(":443") ? ":" + DefaultPort : "");
        }
        // Brackets are trimmed and put back so an IPv6 host carries exactly one pair. Other hosts
        // are lowercased.
        var host = uri.HostNameType == UriHostNameType.IPv6
            ? "[" + uri.Host.Trim('[', ']') + "]"
            : uri.Host.ToLowerInvariant();
        return uri.Scheme + "://" + host + (uri.IsDefaultPort ? "" : ":" + uri.Port);
    }

    // The address given, else the one in api.txt beside the program, else the one built in.
    public static string Find(string? named, Assembly program)
    {
        // Each candidate goes through Normalize, so an unusable one falls through to the next
        // instead of failing.
        var given = Normalize(named);
        if (given != null) return given;
        // A file that cannot be read counts as absent.
        try
        {
            var path = Path.Combine(AppContext.BaseDirectory, "api.txt");
            if (File.Exists(path))
            {
                var read = Normalize(File.ReadAllText(path));
                if (read != null) return read;
            }
        }
        catch (Exception) { }
        // Next comes the "GameApi" assembly metadata entry, then localhost on DefaultPort when
        // that is missing or unusable.
        return Normalize(program.GetCustomAttributes<AssemblyMetadataAttribute>()
                   .FirstOrDefault(a => a.Key == "GameApi")?.Value ?? "")
               ?? $"http://localhost:{DefaultPort}";
    }

    // api.host -> name.host; any other address is kept as it is.
    public static string Sibling(string api, string name)
    {
        if (!Uri.TryCreate(api, UriKind.Absolute, out var uri) || !uri.Host.StartsWith("api.", StringComparison.OrdinalIgnoreCase))
            return api;
        return $"{uri.Scheme}://{name}.{uri.Host[4..]}{(uri.IsDefaultPort ? "" : ":" + uri.Port)}";
    }

    public static string AuthOf(string api) => Sibling(api, "auth");
    public static string UpdatesOf(string api) => Sibling(api, "updates");

    public static string SiteOf(string api)
    {
        if (!Uri.TryCreate(api, UriKind.Absolute, out var uri) || !uri.Host.StartsWith("api.", StringComparison.OrdinalIgnoreCase))
            return Display(api);
        return uri.Host[4..];
    }

    /// <summary>
    /// Text that does not parse as an absolute URI is shown unchanged.
    /// </summary>
    public static string Display(string url)
        => Uri.TryCreate(url, UriKind.Absolute, out var uri) ? uri.Authority : url;

    /// <summary>
    /// 24 random bytes become 48 lowercase hex characters, 51 with the prefix, which is the exact
    /// shape LooksLikeKey accepts.
    /// </summary>
    public static string NewKey()
        => "sk_" + Convert.ToHexString(RandomNumberGenerator.GetBytes(24)).ToLowerInvariant();

    /// <summary>
    /// Uppercase hex is refused, matching the lowercase that NewKey produces.
    /// </summary>
    public static bool LooksLikeKey(string? s)
        => s != null && s.Length == 51 && s.StartsWith("sk_", StringComparison.Ordinal)
           && s.AsSpan(3).IndexOfAnyExcept("0123456789abcdef".AsSpan()) < 0;

    /// <summary>
    /// SHA-256 of the UTF-8 text, as 64 uppercase hex characters.
    /// </summary>
    public static string Fingerprint(string secret)
        => Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(secret)));

    // Signs in as the owner, registers the server under that account, and signs out again.
    public static async Task<ServerReg> Register(string api, string serverName, string username, string password)
    {
        // Only connection failures and cancellations become the "can't reach" result. Any other
        // exception reaches the caller.
        try
        {
            var auth = AuthOf(api);
            var login = await Link.Send(auth, HttpMethod.Post, "/api/login", null,
                JsonSerializer.Serialize(new AuthRequest { Username = username, Password = password }, Wire.Json), 20);
            var who = login.Json<AuthResponse>();
            // Without a token, the server's own error message is preferred over the bare status.
            if (who?.Token == null)
                return new ServerReg { Error = who?.Error ?? $"Could not sign in ({login.Status})." };
            try
            {
                var made = await Link.Send(api, HttpMethod.Post, "/api/servers", who.Token,
                    JsonSerializer.Serialize(new ServerCreate { Name = serverName }, Wire.Json), 20);
                return made.Json<ServerReg>() ?? new ServerReg { Error = $"Could not register the server ({made.Status})." };
            }
            finally
            {
                // Sign-out runs even when registration fails. Its own failure is swallowed so it
                // never replaces the registration result.
                try { await Link.Send(auth, HttpMethod.Post, "/api/logout", who.Token, null, 10); }
                catch (Exception) { }
            }
        }
        catch (Exception e) when (e is HttpRequestException or OperationCanceledException)
        {
            return new ServerReg { Error = "Can't reach " + Display(api) + ". Check the connection and try again." };
        }
    }

    /// <summary>
    /// The other fields of ServerBeat keep their defaults.
    /// </summary>
    public static Task<ServerReg> Beat(string api, string key, int online, int port)
        => Beat(api, key, new ServerBeat { Online = online, Port = port });

    // A registered server's heartbeat, signed with its key; the answer is what the central server now records.
    public static async Task<ServerReg> Beat(string api, string key, ServerBeat beat)
    {
        try
        {
            var reply = await Link.Send(api, HttpMethod.Post, "/api/servers/beat", key,
                JsonSerializer.Serialize(beat, Wire.Json), 20);
            return reply.Json<ServerReg>() ?? new ServerReg { Error = $"The heartbeat was refused ({reply.Status})." };
        }
        catch (Exception e) when (e is HttpRequestException or OperationCanceledException)
        {
            return new ServerReg { Error = "Can't reach " + Display(api) + ". Check the connection and try again." };
        }
    }
}

// What a central server records about one game server.
public sealed class ServerReg
{
    public string? Id { get; set; }
    public string? Name { get; set; }
    public string? Key { get; set; }       // the secret
    public string? Owner { get; set; }
    public bool Blocked { get; set; }
    public string? Reason { get; set; }
    public int Online { get; set; }
    public DateTime? Seen { get; set; }
    public string? Error { get; set; }
}

public sealed class ServerCreate { public string Name { get; set; } = ""; }

public sealed class ServerBeat
{
    public int Online { get; set; }
    public int Port { get; set; }
    public string? Version { get; set; }
    public string? Motd { get; set; }
    public int Max { get; set; }
    public bool Listed { get; set; }   // show it on the site's list of servers
    public string? Address { get; set; }   // how to reach it, if we know
    public List<BeatPlayer>? Players { get; set; }
}

public sealed class BeatPlayer
{
    public string Id { get; set; } = "";
    public bool Gone { get; set; }
    public int Secs { get; set; }
    public int Gathered { get; set; }
    public int Built { get; set; }
    public int Walked { get; set; }
    public int Kills { get; set; }
    public int Deaths { get; set; }
}

public sealed class OpenServer
{
    public string Id { get; set; } = "";
    public string Name { get; set; } = "";
    public string Address { get; set; } = "";
    public string? Owner { get; set; }
    public string? Motd { get; set; }
    public string? Styled { get; set; }   // the MOTD with its style codes intact
    public int Online { get; set; }
    public int Max { get; set; }
    public string? Version { get; set; }
}

public sealed class ReasonRequest { public string? Reason { get; set; } }

public sealed class ClaimTier
{
    public string Id { get; init; } = "";
    public string Name { get; init; } = "";
    public float Radius { get; set; }      // metres
    public int Capacity { get; set; }
    public int Builders { get; set; }      // most players who can build at once
    public float Upkeep { get; set; }
    public float Toughness { get; set; }
    public int Level { get; set; }         // skill level to get here
    public Dictionary<string, int> Cost { get; init; } = new();
    public float Minutes { get; set; }     // shaping time at 100%
    public uint Color { get; init; }       // the drawn boundary, 0xRRGGBB
}

// How claims work; tunable from game data. Every value below is the built-in default.
[Tunable("claims", "Claims and their tiers")]
public static class Claims
{
    /// <summary>
    /// The array position is the tier number. Tier 0 is the starting tier with no cost and no
    /// shaping time, and Cost and Seconds give nothing for it.
    /// </summary>
    public static readonly ClaimTier[] All =
    {
        new ClaimTier { Id = "plain",     Name = "Timber",    Radius = 18, Capacity = 2000, Builders = 6,  Upkeep = 1.0f, Toughness = 1.0f, Level = 1,  Minutes = 0,   Color = 0xAA7A4A },
        new ClaimTier { Id = "stone",     Name = "Stone",     Radius = 24, Capacity = 3000, Builders = 10, Upkeep = 0.9f, Toughness = 1.6f, Level = 4,  Minutes = 1,  Cost = new() {["wood"] = 80, ["stone"] = 120}, Color = 0x989892 },
        new ClaimTier { Id = "tawnite",   Name = "Tawnite",   Radius = 30, Capacity = 4500, Builders = 14, Upkeep = 0.8f, Toughness = 2.6f, Level = 14, Minutes = 3,  Cost = new() {["stone"] = 200, ["tawnite"] = 30}, Color = 0xCF8B45 },
        new ClaimTier { Id = "veldrite",  Name = "Veldrite",  Radius = 38, Capacity = 6500, Builders = 18, Upkeep = 0.7f, Toughness = 4.0f, Level = 22, Minutes = 8,  Cost = new() {["stone"] = 320, ["tawnite"] = 20, ["veldrite"] = 30}, Color = 0x4E8F8C },
        new ClaimTier { Id = "emberglass", Name = "Emberglass", Radius = 48, Capacity = 9000, Builders = 24, Upkeep = 0.6f, Toughness = 6.0f, Level = 30, Minutes = 20, Cost = new() {["stone"] = 500, ["veldrite"] = 30, ["emberglass"] = 24}, Color = 0xFF6A3C },
    };

    public static float CancelBack = 1.0f;
    public static float EdgeGap    = 0f;
    public static float WildKeep   = 4.0f;

    /// <summary>
    /// This is 4 with the built-in tiers.
    /// </summary>
    public static int Top => All.Length - 1;

    /// <summary>
    /// Out-of-range tiers are clamped, so -1 reads as tier 0 and 99 as the top. Cost and Seconds do
    /// not clamp and return nothing instead.
    /// </summary>
    public static int Of(int tier) => Math.Clamp(tier, 0, Top);

    public static ClaimTier Tier(int tier) => All[Of(tier)];

    /// <summary>
    /// Never below 1 metre, even if game data sets a smaller radius.
    /// </summary>
    public static float Radius(int tier) => MathF.Max(1, Tier(tier).Radius);

    public static float Widest
    {
        get
        {
            // Starts at 1 to match the floor in Radius. The result is 48 with the built-in tiers.
            var widest = 1f;
            foreach (var t in All) widest = MathF.Max(widest, t.Radius);
            return widest;
        }
    }

    // The tier with this id, or -1.
    public static int Index(string? id)
        => id == null ? -1 : Array.FindIndex(All, t => string.Equals(t.Id, id.Trim(), StringComparison.OrdinalIgnoreCase));

    // What it takes to shape a claim up to this tier, at the given share of the full price.
    public static Dictionary<string, int> Cost(int tier, double percent = 100)
    {
        var cost = new Dictionary<string, int>();
        // Tier 0, tiers past the top and non-positive shares give an empty bill.
        if (tier <= 0 || tier > Top || percent <= 0) return cost;
        foreach (var (item, count) in All[tier].Cost)
            if (count > 0) cost[item] = Math.Max(1, (int)Math.Round(count * percent / 100));
        return cost;
    }

    public static double Seconds(int tier, double percent = 100)
    {
        if (tier <= 0 || tier > Top || percent <= 0) return 0;
        // The tawnite tier (3 minutes) at 50% takes 90 seconds. A negative Minutes from game data
        // comes out as 0.
        return Math.Max(0, All[tier].Minutes * 60d * percent / 100);
    }

    // Whether two claims overlap, and by how much.
    public static bool Overlap(float ax, float az, float ar, float bx, float bz, float br, out float by)
    {
        // Circles on the x/z plane. `by` is how far they reach into each other, with a negative
        // EdgeGap counted as 0. Radii 18 and 24 with centres 40 apart give by = 2.
        var dx = ax - bx;
        var dz = az - bz;
        by = ar + br + MathF.Max(0, EdgeGap) - MathF.Sqrt(dx * dx + dz * dz);
        // The small margin keeps circles that only touch, within float error, from counting as
        // overlapping.
        return by > 0.001f;
    }

    public static string Title(int tier) => Tier(tier).Name + " Claim";

    // "a stone claim", "an emberglass claim".
    public static string A(int tier, bool capital = false)
    {
        // Lowercased before the vowel test, which looks only at the first letter.
        var title = Title(tier).ToLowerInvariant();
        var vowel = title.Length > 0 && "aeiou".IndexOf(title[0]) >= 0;
        return (capital ? (vowel ? "An " : "A ") : (vowel ? "an " : "a ")) + title;
    }
}

// What players are allowed to wear. Anything outside these bounds — far away, slivers — is
// clamped in rather than refused.
public static class CosmeticRules
{
    /// <summary>
    /// Reach also caps the size of each box and the spread of particles.
    /// </summary>
    public const float Reach = 1.5f;    // how far any box may sit off the wearer
    public const float MinSide = 0.01f; // the thinnest a box may be

    // A component that is not a finite number falls back to `otherwise`; one that lies outside
    // [low, high] is moved to the nearest end of that range, not discarded.
    static float Lim(float v, float low, float high, float otherwise)
        => !float.IsFinite(v) ? otherwise : Math.Clamp(v, low, high);

    static string Cut(string? text, int max)
    {
        var t = (text ?? "").Trim();
        return t.Length <= max ? t : t[..max];
    }

    // The piece worn in one slot, or none.
    public static CosmeticInfo? In(IReadOnlyList<CosmeticInfo>? worn, string slot)
    {
        // Slots match exactly and the first match wins. Slots produced by Clean are trimmed and
        // lowercase.
        if (worn == null) return null;
        for (var i = 0; i < worn.Count; i++)
            if (worn[i].Slot == slot) return worn[i];
        return null;
    }

    // What a credential is allowed to make an avatar wear: at most one piece per known slot, each
    // with art inside every limit. A piece with nothing left to show is dropped.
    public static List<CosmeticInfo> Clean(IEnumerable<CosmeticInfo>? worn)
    {
        // A null list gives an empty list, never null.
        var kept = new List<CosmeticInfo>();
        if (worn == null) return kept;
        foreach (var c in worn)
        {
            // Null pieces, empty ids and ids over 32 characters are dropped.
            if (c == null || string.IsNullOrEmpty(c.Id) || c.Id.Length > 32) continue;
            // Slots are trimmed and lowercased first, so " Hat" and "hat" count as the same slot
            // for both the known-slot test and the duplicate test.
            var slot = (c.Slot ?? "").Trim().ToLowerInvariant();
            if (Array.IndexOf(CosmeticInfo.Slots, slot) < 0) continue;
            // The first piece for a slot wins. Later ones for the same slot are dropped.
            if (kept.Exists(o => o.Slot == slot)) continue;
            // A fresh copy carries only these fields plus the art its slot's kind sets below.
            // Anything else the input held is left behind.
            var copy = (new CosmeticInfo
            {
                Id = c.Id,
                Name = Cut(c.Name, 40),
                Slot = slot,
                Note = c.Note == null ? null : Cut(c.Note, 120),
                Price = Math.Max(0, c.Price),
                Glow = c.Glow,
            });
            // A name that is empty after trimming falls back to the id.
            if (copy.Name!.Length == 0) copy.Name = copy.Id;
            switch (slot)
            {
                case "hat":
                case "back":
                    // Each `continue` inside this switch skips the Add at the end, so the piece is
                    // dropped. A hat or back piece needs boxes.
                    if (c.Boxes == null || c.Boxes.Count <= 0) continue;
                    copy.Boxes = new List<ItemBox>();
                    foreach (var b in c.Boxes)
                    {
                        // Null boxes are skipped without counting toward the limit of 32.
                        if (b == null) continue;
                        if (copy.Boxes.Count >= CosmeticInfo.MaxBoxes) break;
                        // Positions are clamped to ±Reach, sides to [MinSide, Reach], and the
                        // colour to its low 24 bits. A non-finite position becomes 0 and a
                        // non-finite side 0.1.
                        copy.Boxes.Add(new ItemBox(
                            Lim(b.X, -Reach, Reach, 0), Lim(b.Y, -Reach, Reach, 0), Lim(b.Z, -Reach, Reach, 0),
                            Lim(b.W, MinSide, Reach, .1f), Lim(b.H, MinSide, Reach, .1f), Lim(b.D, MinSide, Reach, .1f),
                            b.C & 0xFFFFFFu));
                    }
                    // A list of only null boxes leaves nothing to show.
                    if (copy.Boxes.Count == 0) continue;
                    break;
                case "cape":
                {
                    // Colours keep only their low 24 bits.
                    copy.Color = c.Color & 0xFFFFFFu;
                    copy.Color2 = c.Color2 & 0xFFFFFFu;
                    var p = (c.Pattern ?? "").Trim().ToLowerInvariant();
                    // An unknown pattern becomes "plain".
                    copy.Pattern = Array.IndexOf(CosmeticInfo.Patterns, p) < 0 ? "plain" : p;
                    // Clamped to [0.4, 1.2]. A non-finite length becomes 0.9.
                    copy.Length = Lim(c.Length, .4f, 1.2f, .9f);
                    break;
                }
                default:
                {
                    // Every other known slot shows particles and is dropped without them. An
                    // unknown shape becomes "square".
                    var f = c.Fx;
                    if (f == null) continue;
                    var shape = (f.Shape ?? "").Trim().ToLowerInvariant();
                    copy.Fx = new CosmeticFx
                    {
                        Shape = Array.IndexOf(CosmeticInfo.Shapes, shape) < 0 ? "square" : shape,
                        Color = f.Color & 0xFFFFFFu, Color2 = f.Color2 & 0xFFFFFFu,
                        Rate = Lim(f.Rate, 1, 40, 8), Size = Lim(f.Size, .02f, .4f, .08f),
                        Life = Lim(f.Life, .2f, 4, 1), Rise = Lim(f.Rise, -3, 3, 0),
                        Spread = Lim(f.Spread, 0, Reach, .3f), Drift = Lim(f.Drift, 0, 3, 0),
                        Glow = f.Glow,
                    };
                    break;
                }
            }
            kept.Add(copy);
        }
        return kept;
    }
}
