// A stand-in for the project's servers (central service, update service, game server), not the
// real thing: the routes of the central and update services, kept in memory. HTTP requests and
// requests tunnelled on the wire (frame 1) both come here.
using System.Security.Cryptography;
using System.Text.Json;
using Game.Shared;

namespace StandIn;

/// <summary>A route's answer: a JSON body, or a file to send.</summary>
public sealed record Answer(int Status, byte[] Body, string? File = null);

public sealed class Routes
{
    const string Ended = "Your session has ended. Log in again.";

    /// <summary>News may carry comments, like the stand-in's own data file.</summary>
    static readonly JsonSerializerOptions Commented = new(Wire.Json) { ReadCommentHandling = JsonCommentHandling.Skip };

    readonly Settings _set;
    readonly Throttle _tries = new(5);   // failed logins per address
    readonly object _lock = new();
    readonly Dictionary<string, string> _sessions = new();      // token -> name
    readonly Dictionary<string, Avatar> _looks = new();         // name -> saved look
    readonly Dictionary<string, Dictionary<string, string>> _wearing = new();   // name -> slot -> cosmetic
    readonly Dictionary<string, ServerReg> _servers = new();    // id -> server, without its key
    readonly Dictionary<string, string> _keys = new();          // key fingerprint -> server id
    readonly Dictionary<(string Hash, string Server), string> _joins = new();   // -> the name that joined

    /// <summary>The stand-in's own game server, listed in the directory like any other.</summary>
    public readonly ServerReg Own;
    /// <summary>Players connected to the stand-in's game server (Play keeps it).</summary>
    public int Online;

    public Routes(Settings set)
    {
        _set = set;
        Own = new ServerReg { Id = NewId(), Name = set.Name };
        _servers[Own.Id!] = Own;
    }

    public Answer Handle(string method, string target, string? token, string? body, string from)
    {
        var path = target.Split('?')[0];
        try
        {
            return (method, path) switch
            {
                ("POST", "/api/login") => Login(Read<AuthRequest>(body), from),
                ("GET", "/api/me") => Who(token) is { } name ? Json(200, Account(name, null)) : Error(401, Ended),
                ("POST", "/api/logout") => Logout(token),
                ("GET", "/api/news") => Json(200, JsonSerializer.Deserialize<List<NewsItem>>(
                    File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "news.json")), Commented) ?? []),
                ("GET", "/api/info") => Json(200, new ServerInfo
                {
                    Version = GameInfo.Version, Online = Online, Max = _set.Max, Name = _set.Name, Id = Own.Id,
                }),
                ("GET", "/api/update") => Manifest(token),
                ("POST", "/api/servers") => Register(token, Read<ServerCreate>(body)),
                ("POST", "/api/servers/beat") => Beat(token, Read<ServerBeat>(body)),
                ("GET", _) when path.StartsWith("/api/servers/") => Standing(Uri.UnescapeDataString(path["/api/servers/".Length..])),
                ("POST", "/api/join") => Join(token, Read<JoinRequest>(body)),
                ("PUT", "/api/avatar") => SaveAvatar(token, Read<Avatar>(body)),
                ("GET", "/api/cosmetics/mine") => Cosmetics(token, null),
                ("POST", "/api/cosmetics/wear") => Cosmetics(token, Read<WearRequest>(body) ?? new WearRequest()),
                ("GET", _) when path.StartsWith("/dl/") => Download(token, Uri.UnescapeDataString(path["/dl/".Length..])),
                _ => Error(404, "There is nothing here."),
            };
        }
        catch (JsonException)
        {
            return Error(400, "That request could not be read.");
        }
    }

    /// <summary>The name the recorded join was made under, once: a join lets one login in.</summary>
    public string? TakeJoin(string hash, string server)
    {
        lock (_lock)
            return _joins.Remove((hash, server), out var name) ? name : null;
    }

    Answer Login(AuthRequest? req, string from)
    {
        if (string.IsNullOrWhiteSpace(req?.Username) || string.IsNullOrEmpty(req.Password))
            return Error(400, "Enter your name and password.");
        // Only failed tries count, so an address that keeps guessing is held off for a while.
        if (_tries.Over(from)) return Error(429, "Too many tries. Wait a few minutes and try again.");
        var name = req.Username.Trim();
        if (!_set.Users.TryGetValue(name, out var password) || password != req.Password)
        {
            _tries.Allow(from);
            return Error(401, "That name and password do not match.");
        }
        var token = Convert.ToHexString(RandomNumberGenerator.GetBytes(24)).ToLowerInvariant();
        lock (_lock) _sessions[token] = name;
        return Json(200, Account(name, token));
    }

    Answer Logout(string? token)
    {
        lock (_lock)
            return token != null && _sessions.Remove(token) ? Json(200, new AuthResponse()) : Error(401, Ended);
    }

    Answer Manifest(string? token)
    {
        if (Who(token) == null) return Error(401, Ended);
        if (_set.Game == null) return Error(404, "The game has not been published yet.");
        var m = new UpdateManifest
        {
            Version = _set.Version!,
            Files = Directory.EnumerateFiles(_set.Game, "*", SearchOption.AllDirectories).Order(StringComparer.Ordinal)
                .Select(f => Describe(f, Path.GetRelativePath(_set.Game, f).Replace('\\', '/'))).ToList(),
        };
        if (_set.Launcher != null)
        {
            m.Launcher = Describe(_set.Launcher, Path.GetFileName(_set.Launcher));
            m.LauncherVersion = _set.LauncherVersion;
        }
        return Json(200, m);
    }

    static UpdateFile Describe(string file, string path)
    {
        using var s = File.OpenRead(file);
        return new UpdateFile { Path = path, Size = s.Length, Sha256 = Convert.ToHexString(SHA256.HashData(s)).ToLowerInvariant() };
    }

    /// <summary>name is "game/..." for a file of the game, else the launcher's file name.</summary>
    Answer Download(string? token, string name)
    {
        if (Who(token) == null) return Error(401, Ended);
        if (_set.Launcher != null && name == Path.GetFileName(_set.Launcher)) return new Answer(200, [], _set.Launcher);
        if (_set.Game != null && name.StartsWith("game/"))
        {
            // Only a file beneath the published folder.
            var root = _set.Game + Path.DirectorySeparatorChar;
            var file = Path.GetFullPath(Path.Combine(root, name["game/".Length..]));
            if (file.StartsWith(root, StringComparison.Ordinal) && File.Exists(file)) return new Answer(200, [], file);
        }
        return Error(404, "There is no such file.");
    }

    Answer Register(string? token, ServerCreate? made)
    {
        if (Who(token) is not { } owner) return Error(401, Ended);
        if (string.IsNullOrWhiteSpace(made?.Name)) return Error(400, "Give the server a name.");
        var reg = new ServerReg { Id = NewId(), Name = made.Name.Trim(), Owner = owner };
        var key = Central.NewKey();
        lock (_lock)
        {
            _servers[reg.Id] = reg;
            _keys[Central.Fingerprint(key)] = reg.Id;
        }
        var shown = Shown(reg);
        shown.Key = key;   // the one time the key is told
        return Json(200, shown);
    }

    Answer Beat(string? key, ServerBeat? beat)
    {
        lock (_lock)
        {
            if (key == null || !_keys.TryGetValue(Central.Fingerprint(key), out var id))
                return Error(401, "That server key is not known.");
            var reg = _servers[id];
            reg.Online = beat?.Online ?? 0;
            reg.Seen = DateTime.UtcNow;
            return Json(200, Shown(reg));
        }
    }

    Answer Standing(string id)
    {
        lock (_lock)
        {
            if (!_servers.TryGetValue(id, out var reg)) return Error(404, "There is no such server.");
            var shown = Shown(reg);
            if (reg == Own) shown.Online = Online;
            return Json(200, shown);
        }
    }

    Answer Join(string? token, JoinRequest? join)
    {
        if (Who(token) is not { } name) return Error(401, Ended);
        if (join == null || !JoinCheck.LooksLikeHash(join.Hash) || string.IsNullOrWhiteSpace(join.Server))
            return Error(400, "That join could not be read.");
        lock (_lock) _joins[(join.Hash.ToUpperInvariant(), join.Server)] = name;
        return Json(200, new AuthResponse());
    }

    Answer SaveAvatar(string? token, Avatar? look)
    {
        if (Who(token) is not { } name) return Error(401, Ended);
        if (look == null) return Error(400, "That look could not be read.");
        look.Clamp();
        lock (_lock) _looks[name] = look;
        return Json(200, Account(name, null));
    }

    /// <summary>What the player owns and wears, after the wear asked for, if any. Only --grant gives anybody a piece.</summary>
    Answer Cosmetics(string? token, WearRequest? wear)
    {
        if (Who(token) is not { } name) return Error(401, Ended);
        var owned = _set.Grants.Where(g => g.User == name).Select(g => g.Id).Distinct().ToList();
        lock (_lock)
        {
            if (!_wearing.TryGetValue(name, out var wearing)) _wearing[name] = wearing = new();
            if (wear != null)
            {
                if (!CosmeticInfo.Slots.Contains(wear.Slot)) return Error(400, "There is no such slot.");
                if (string.IsNullOrEmpty(wear.Id)) wearing.Remove(wear.Slot);
                else if (!owned.Contains(wear.Id)) return Error(403, "You don't own that.");
                else wearing[wear.Slot] = wear.Id;
            }
            return Json(200, new MyCosmetics
            {
                Owned = owned.Select(id => new CosmeticInfo { Id = id, Name = id }).ToList(),
                Wearing = new(wearing),
            });
        }
    }

    string? Who(string? token)
    {
        lock (_lock)
            return token != null && _sessions.TryGetValue(token, out var name) ? name : null;
    }

    AuthResponse Account(string name, string? token)
    {
        lock (_lock)
        {
            _looks.TryGetValue(name, out var look);
            return new AuthResponse { Token = token, Name = name, Avatar = look, HasAvatar = look != null };
        }
    }

    static ServerReg Shown(ServerReg r) => new()
    {
        Id = r.Id, Name = r.Name, Owner = r.Owner, Blocked = r.Blocked, Reason = r.Reason, Online = r.Online, Seen = r.Seen,
    };

    static string NewId() => Convert.ToHexString(RandomNumberGenerator.GetBytes(6)).ToLowerInvariant();

    static T? Read<T>(string? body) where T : class
        => string.IsNullOrEmpty(body) ? null : JsonSerializer.Deserialize<T>(body, Wire.Json);

    static Answer Json(int status, object value) => new(status, JsonSerializer.SerializeToUtf8Bytes(value, value.GetType(), Wire.Json));

    static Answer Error(int status, string text) => Json(status, new AuthResponse { Error = text });
}
