// A stand-in for the project's servers (central service, update service, game server), not the
// real thing: its settings, all given on the command line.
using System.Net;
using Game.Shared;

namespace StandIn;

/// <summary>What the stand-in is given on its command line.</summary>
public sealed class Settings
{
    public const string Usage = "usage: StandIn [--host 127.0.0.1] [--port 5090] [--game-port 5080] [--user name:password]... "
        + "[--game DIR --version V] [--launcher FILE --launcher-version V] [--max N] [--name TEXT] [--grant user:cosmeticId]...";

    public IPAddress Host = IPAddress.Loopback;
    public int Port = Central.DefaultPort;
    public int GamePort = GameInfo.DefaultPort;
    public int Max = 20;
    public string Name = "Stand-in server";
    public string? Game, Version, Launcher, LauncherVersion;
    /// <summary>name -> password</summary>
    public readonly Dictionary<string, string> Users = new();
    public readonly List<(string User, string Id)> Grants = new();

    /// <summary>Null, with the reason in wrong, when the arguments do not make sense.</summary>
    public static Settings? Parse(string[] args, out string wrong)
    {
        var s = new Settings();
        wrong = "";
        if (args.Length % 2 != 0)
        {
            wrong = "Every setting takes a value.";
            return null;
        }
        for (int i = 0; i < args.Length; i += 2)
        {
            var v = args[i + 1];
            var pair = v.Split(':', 2);
            switch (args[i])
            {
                case "--host" when IPAddress.TryParse(v, out var ip): s.Host = ip; break;
                case "--port" when int.TryParse(v, out var n): s.Port = n; break;
                case "--game-port" when int.TryParse(v, out var n): s.GamePort = n; break;
                case "--max" when int.TryParse(v, out var n): s.Max = n; break;
                case "--name": s.Name = v; break;
                case "--user" when pair.Length == 2 && pair[0].Length > 0: s.Users[pair[0]] = pair[1]; break;
                case "--grant" when pair.Length == 2: s.Grants.Add((pair[0], pair[1])); break;
                case "--game" when Directory.Exists(v): s.Game = Path.GetFullPath(v); break;
                case "--version": s.Version = v; break;
                case "--launcher" when File.Exists(v): s.Launcher = Path.GetFullPath(v); break;
                case "--launcher-version": s.LauncherVersion = v; break;
                default:
                    wrong = $"Can't use {args[i]} {v}.";
                    return null;
            }
        }
        if (s.Game != null && s.Version == null)
        {
            wrong = "--game needs a --version.";
            return null;
        }
        return s;
    }
}
