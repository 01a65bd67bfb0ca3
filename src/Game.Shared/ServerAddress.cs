using System.Net.Sockets;

namespace Game.Shared;

/// <summary>A server is an address the client can reach and a name the server gives itself; this is what a
/// typed address is made of, and what its server-list is made of.
///
/// An address without a scheme means the game's own protocol, tcp. The other schemes are http and https.
/// A scheme is handled or it is refused: a bad address says so, and never favourites as tcp://http://....</summary>
public static class ServerAddress
{
    public const string Tcp = "tcp";

    /// Null, not normalised, when the text is not an address this game can reach.
    public static string? Normalize(string text)
    {
        // A null text is read as empty. Trailing slashes are dropped, so "host/" is read as
        // "host".
        text = (text ?? "").Trim().TrimEnd('/');
        if (text.Length == 0 || text.Length > 200 || text.Any(char.IsWhiteSpace)) return null;
        if (!text.Contains("://")) text = "tcp://" + text;
        if (!Uri.TryCreate(text, UriKind.Absolute, out var uri)) return null;
        var tcp = uri.Scheme == Tcp;
        if (!tcp && uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps) return null;
        // A user, a query or a fragment makes the address refused rather than dropped, so two
        // spellings never point at one server.
        if (uri.Host.Length == 0 || uri.UserInfo.Length > 0 || uri.Query.Length > 0 || uri.Fragment.Length > 0) return null;
        // Any path beyond "/" is refused.
        if (uri.AbsolutePath.Length > 1) return null;
        var host = uri.HostNameType == UriHostNameType.IPv6 ? "[" + uri.Host.Trim('[', ']') + "]" : uri.Host.ToLowerInvariant();
        return tcp ? $"{Tcp}://{host}:{(uri.Port > 0 ? uri.Port : GameInfo.DefaultPort)}"
                   : uri.Scheme + "://" + host + (uri.IsDefaultPort ? "" : ":" + uri.Port);
    }

    /// What a server is called in the list: a title and where it is.
    public static string Display(string url)
    {
        // An address that is not tcp is shown as it is, less any trailing slash.
        if (!Uri.TryCreate(url, UriKind.Absolute, out var uri) || uri.Scheme != Tcp) return url.TrimEnd('/');
        var host = uri.HostNameType == UriHostNameType.IPv6 ? "[" + uri.Host.Trim('[', ']') + "]" : uri.Host;
        // The default tcp port is left out of the name shown.
        return uri.Port == GameInfo.DefaultPort || uri.Port <= 0 ? host : $"{host}:{uri.Port}";
    }

    /// <summary>
    /// This is an ordinal, case-sensitive match, so it relies on the lowercase scheme that
    /// Normalize writes.
    /// </summary>
    public static bool IsTcp(string url) => url.StartsWith("tcp://", StringComparison.Ordinal);

    /// The host and port a tcp address reaches.
    public static (string Host, int Port) Split(string url) { var uri = new Uri(url); return (uri.Host.Trim('[', ']'), uri.Port > 0 ? uri.Port : GameInfo.DefaultPort); }

    /// True for an address that is neither https nor on this machine.
    public static bool IsOpen(string url) => !url.StartsWith("https://", StringComparison.Ordinal) && !IsLocal(url);

    public static bool IsLocal(string url)
    {
        if (!Uri.TryCreate(url, UriKind.Absolute, out var uri)) return false;
        if (uri.Host.Equals("localhost", StringComparison.OrdinalIgnoreCase)) return true;
        // Loopback addresses in IPv4 and IPv6, with or without brackets, count as on this machine.
        return System.Net.IPAddress.TryParse(uri.Host.Trim('[', ']'), out var ip) && System.Net.IPAddress.IsLoopback(ip);
    }
}

/// <summary>A server in the list: its name, its address and when it was last played on.</summary>
public sealed class ServerEntry
{
    public DateTime? Played { get; set; }
    public string Name { get; set; } = "";
    public string Address { get; set; } = "";
}

/// <summary>What a server tells about itself.</summary>
public sealed class ServerInfo
{
    public string? Title { get; set; }
    public string? Version { get; set; }
    public int Online { get; set; }
    public int Max { get; set; }
    public int Structures { get; set; }
    public string? Motd { get; set; }
    public string? Id { get; set; }
    public string? Name { get; set; }
}

/// <summary>What a reachable server answers with.</summary>
public sealed class ServerStatus
{
    public bool Up;
    public ServerInfo? Info;
    public int Ms;
    /// A server that is up but runs another version than this one.
    public bool WrongVersion => Up && Info?.Version != GameInfo.Version;
}
