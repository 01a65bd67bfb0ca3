using System.Buffers.Binary;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text.Json;
using System.Threading.Channels;
using System.Net.WebSockets;
using Game.Shared;

namespace Game.Client;

/// <summary>Client side of the central accounts API.</summary>
public sealed class Api(string baseUrl)
{
    /// <summary>
    /// Both URLs come from the same trimmed base, so a trailing slash or spaces never doubles a
    /// separator in a path.
    /// </summary>
    public readonly string BaseUrl = baseUrl.Trim().TrimEnd('/');
    public readonly string AuthUrl = Central.AuthOf(baseUrl.Trim().TrimEnd('/'));
    public string? Token;  // session token, kept from any reply that carries one

    /// <summary>Never fails - a connection problem, an unreadable reply or a timeout all get a message instead of an exception.</summary>
    private async Task<AuthResponse> Send(HttpMethod method, string path, object? body)
    {
        try
        {
            // Only login and "me" go to the sign-in service; every other path goes to BaseUrl.
            var reply = await Link.Send(path is "/api/login" or "/api/me" ? AuthUrl : BaseUrl, method, path, Token,
                body == null ? null : JsonSerializer.Serialize(body, body.GetType(), Wire.Json));
            var parsed = reply.Json<AuthResponse>();
            if (parsed == null)
                return new AuthResponse { Error = reply.Ok ? "Unexpected reply from the server." : $"Server error ({reply.Status})." };
            // A 401 on "me" or "join" drops the token, so later calls report "not signed in"
            // without a request.
            if (reply.Status == 401 && path is "/api/me" or "/api/join") Token = null;
            // This runs after the 401 clear, so a reply that carries a fresh token still leaves
            // one set.
            if (parsed.Token != null) Token = parsed.Token;
            // A failed reply whose body has no error of its own still reports one, so callers can
            // treat a null Error as success.
            if (!reply.Ok && parsed.Error == null) parsed.Error = $"Server error ({reply.Status}).";
            return parsed;
        }
        catch (HttpRequestException) { return new AuthResponse { Error = "Can't reach Untitled Survival's sign-in service. Check your connection." }; }
        catch (OperationCanceledException) { return new AuthResponse { Error = "Untitled Survival's sign-in service took too long to answer." }; }
    }

    /// <summary>Straight to the sign-in service. A login is answered by the SERVICE itself, so it is never asked through each game server.</summary>
    public Task<AuthResponse> Login(string user, string pass) => Send(HttpMethod.Post, "/api/login",
            new AuthRequest { Username = user, Password = pass });

    public Task<AuthResponse> SaveAvatar(Avatar a) => Send(HttpMethod.Put, "/api/avatar", a);

    /// <summary>
    /// Worn and owned cosmetics. Passing a wear request changes what is worn on the
    /// way, so the device picks the new colours up without signing out and back in.
    /// </summary>
    public async Task<MyCosmetics> Cosmetics(WearRequest? wear = null)
    {
        if (Token == null) return new MyCosmetics { Error = "You are not signed in. Log in again." };
        try
        {
            // A server with no shop answers 404 and that is not an error - the kit
            // is simply not there for anyone on it yet.
            var reply = wear == null
                ? await Link.Send(BaseUrl, HttpMethod.Get, "/api/cosmetics/mine", Token)
                : await Link.Send(BaseUrl, HttpMethod.Post, "/api/cosmetics/wear", Token,
                    JsonSerializer.Serialize(wear, Wire.Json));
            if (reply.Status == 404) return new MyCosmetics();
            var parsed = reply.Json<MyCosmetics>();
            if (parsed == null) return new MyCosmetics
            {
                Error = reply.Ok ? "Unexpected reply from the shop." : $"The shop could not be asked ({reply.Status}).",
            };
            if (!reply.Ok && parsed.Error == null) parsed.Error = $"The shop could not be asked ({reply.Status}).";
            return parsed;
        }
        catch (HttpRequestException) { return new MyCosmetics { Error = "Can't reach Untitled Survival's shop. Check your connection." }; }
        catch (OperationCanceledException) { return new MyCosmetics { Error = "Untitled Survival's shop took too long to answer." }; }
        catch (JsonException) { return new MyCosmetics { Error = "Unexpected reply from the shop." }; }
    }
    public Task<AuthResponse> Me() => Send(HttpMethod.Get, "/api/me", null);

    /// <summary>Tell the accounts service this session is joining a server (so that server can verify it with us). Null on success, else an error.</summary>
    public async Task<string?> Join(string hash, string serverId)
    {
        // Checked before any request. Send turns every failure into an Error, so a null here means
        // the join was accepted.
        if (Token == null) return "You are not signed in. Log in again.";
        return (await Send(HttpMethod.Post, "/api/join", new JoinRequest { Hash = hash, Server = serverId })).Error;
    }

    /// <summary>What the directory has on a server right now, or null if it cannot be read (the client then falls back to the join code it was given).</summary>
    public async Task<ServerReg?> Standing(string serverId)
    {
        try
        {
            // Both 200 and 404 bodies are parsed. Any other status, a timeout or an unreadable
            // body gives null, so the caller falls back.
            var reply = await Link.Send(BaseUrl, HttpMethod.Get, $"/api/servers/{Uri.EscapeDataString(serverId)}", null, null, 8);
            return reply.Status is 200 or 404 ? reply.Json<ServerReg>() : null;
        }
        catch (Exception) { return null; }
    }
}
