using System.Buffers.Binary;
using System.Collections.Concurrent;
using System.Net.WebSockets;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Threading.Channels;
using Game.Shared;

namespace Game.Client;

/// <summary>
/// The client's connection to the game. The wire is the game's own protocol - framed on raw TCP, or carried
/// over a WebSocket (see <see cref="Link"/>). Every message after the login is sealed on its own.
/// </summary>
public sealed class NetClient : IDisposable
{
    /// <summary>
    /// Open and Closed are written by the background task and read from other threads, hence
    /// volatile.
    /// </summary>
    public volatile bool Open;
    /// <summary>
    /// Every writer uses ??=, so the first reason recorded is the one kept.
    /// </summary>
    public volatile string? Closed;          // why the connection ended
    public readonly ConcurrentQueue<NetMsg> Inbox = new();
    /// <summary>
    /// Unbounded, so Send never blocks. Messages queued before the handshake finishes go out,
    /// sealed, once the sender starts. After Dispose, TryWrite fails and the message is dropped.
    /// </summary>
    private readonly Channel<byte[]> _out = Channel.CreateUnbounded<byte[]>();  // outgoing plain messages
    private readonly CancellationTokenSource _cts = new();

    public NetClient(string gameUrl, Api accounts, string name)
    {
        // Fire-and-forget: Run catches everything itself and reports through Closed.
        _ = Task.Run(() => Run(gameUrl, accounts, name));
    }

    public void Send(NetMsg m) => _out.Writer.TryWrite(Wire.Encode(m));

    private async Task Run(string url, Api accounts, string name)
    {
        var ct = _cts.Token;
        try
        {
            using var pipe = ServerAddress.IsTcp(url) ? (IPipe)await TcpPipe.Connect(url, ct) : await WebPipe.Connect(url, ct);

            // Identity: the server sends a fresh nonce and its public key. The accounts service is told a hash of the nonce,
            // a fresh secret and that key, so the server can check the session with it; the secret itself goes to the server
            // sealed under its key and keys the rest of the connection.
            var first = await pipe.Receive(ct);
            if (first == null) { Closed ??= pipe.Reason ?? "The server closed the connection."; return; }
            var challenge = Wire.Decode(first);
            // A kick ends the attempt with the server's text. A challenge needs all three fields
            // non-empty, or the server is taken to be another version.
            if (challenge is { T: "kick" } || challenge is not { T: "challenge", Id: { Length: > 0 }, Text: { Length: > 0 }, Name: { Length: > 0 } })
            {
                Closed ??= challenge is { T: "kick" } ? challenge.Text ?? "The server turned you away." : "That server speaks a different version of the game.";
                return;
            }
            var serverKey = Convert.FromBase64String(challenge.Id);
            var secret = RandomNumberGenerator.GetBytes(JoinCheck.SecretSize);   // per connection, so a captured login cannot be replayed
            // The join must be recorded before the login is sent, because the server checks the
            // session as soon as the login arrives.
            if (await accounts.Join(JoinCheck.Hash(Convert.FromBase64String(challenge.Text), secret, serverKey), challenge.Name) is { } joinError)
            { Closed ??= joinError; return; }
            string sealed_;
            // Only the holder of the server's private key can recover the secret. A malformed key
            // or a failed encryption is caught below as a version mismatch.
            using (var rsa = RSA.Create()) { rsa.ImportSubjectPublicKeyInfo(serverKey, out _); sealed_ = Convert.ToBase64String(rsa.Encrypt(secret, RSAEncryptionPadding.OaepSHA256)); }
            await pipe.Send(Wire.Encode(new NetMsg { T = "login", Name = name, Text = sealed_ }), ct);

            // The login itself goes unsealed; sealing starts only with the messages after it.
            using var seal = new Seal(secret, server: false);
            // Open becomes true only after the login is sent; the 426 handler below depends on
            // that.
            Open = true;
            // Sender: seal each queued message and hand it to the wire.
            _ = Task.Run(async () =>
            {
                try
                {
                    await foreach (var message in _out.Reader.ReadAllAsync(ct))
                        await pipe.Send(seal.Close(message), ct);
                }
                catch { }
            });
            var plain = new byte[65536];
            while (true)
            {
                var sealedMsg = await pipe.Receive(ct);
                if (sealedMsg == null) break;
                // The buffer is reused and only grows: a 70,000-byte sealed message needs more
                // than 65,536, so it becomes 70,000.
                if (sealedMsg.Length - Seal.Extra > plain.Length) plain = new byte[sealedMsg.Length];
                int got = seal.Open(sealedMsg, plain);
                // A message that fails to open ends the connection rather than being skipped.
                if (got < 0) { Closed ??= "The connection to the server was tampered with."; break; }
                // A message that opens but does not decode is dropped silently.
                if (Wire.Decode(plain.AsSpan(0, got)) is { } msg) Inbox.Enqueue(msg);
            }
            Closed ??= pipe.Reason ?? "The server closed the connection.";
        }
        catch (OperationCanceledException) { Closed ??= "Disconnected."; }
        catch (WebSocketException wse) when (!Open && wse.Message.Contains("426"))
        { Closed ??= "This version of the game is out of date. Start it from the launcher to update."; }
        catch (Exception ex) when (ex is FormatException or CryptographicException)  // the server's reply (key, ciphertext) is unreadable
        { Closed ??= "That server speaks a different version of the game."; }
        catch (Exception) { Closed ??= Open ? "Lost connection to the server." : "Can't connect to that server."; }
        finally { Open = false; }
    }

    /// <summary>
    /// Setting the reason first makes it visible at once. Completing the writer ends the sender
    /// loop, and cancelling ends the receive loop.
    /// </summary>
    public void Dispose()
    {
        Closed ??= "Disconnected.";
        _out.Writer.TryComplete();
        _cts.Cancel();
    }

    /// <summary>One message pipe to the game server - a raw TCP stream or a WebSocket connection (see <see cref="Link"/>).</summary>
    private interface IPipe : IDisposable
    {
        Task Send(byte[] message, CancellationToken ct);
        Task<byte[]?> Receive(CancellationToken ct);
        string? Reason { get; }
    }

    /// <summary>Raw TCP to the game server, each message carried in a frame.</summary>
    private sealed class TcpPipe : IPipe
    {
        private readonly System.Net.Sockets.TcpClient _tcp;
        private readonly System.Net.Sockets.NetworkStream _s;
        public string? Reason { get; private set; }

        private TcpPipe(System.Net.Sockets.TcpClient tcp) { _tcp = tcp; _s = tcp.GetStream(); }

        public static async Task<TcpPipe> Connect(string url, CancellationToken ct)
        {
            var tcp = await Link.Open(url, ct);
            var pipe = new TcpPipe(tcp);
            try { await Frames.Write(pipe._s, Frames.Play, "{}"u8, ct); }   // fail now, not on the handshake's read, if the link dies
            catch (Exception) { pipe.Dispose(); throw; }
            return pipe;
        }

        public Task Send(byte[] message, CancellationToken ct) => Frames.Write(_s, Frames.Message, message, ct).AsTask();

        public async Task<byte[]?> Receive(CancellationToken ct)
        {
            // Frames other than Message and Close are skipped.
            while (true)
            {
                // No single frame may exceed 16 MiB.
                var frame = await Frames.Read(_s, Frames.MaxFromServer, ct);
                if (frame is null) return null;
                // A Close frame's body is the server's reason text.
                if (frame.Value.Type == Frames.Close) { Reason = Encoding.UTF8.GetString(frame.Value.Payload); return null; }
                if (frame.Value.Type == Frames.Message) return frame.Value.Payload;
            }
        }

        public void Dispose() => _tcp.Dispose();
    }

    /// <summary>The game server over a WebSocket: each message is one binary WebSocket message.</summary>
    private sealed class WebPipe : IPipe
    {
        private readonly ClientWebSocket _ws = new();
        private readonly byte[] _buf = new byte[16 * 1024];
        private readonly MemoryStream _big = new();
        public string? Reason { get; private set; }

        public static async Task<WebPipe> Connect(string url, CancellationToken ct)
        {
            var p = new WebPipe();
            // This version header lets the server refuse an out-of-date client during the upgrade.
            p._ws.Options.SetRequestHeader("X-Game-Version", GameInfo.Version);
            var ws = (url.StartsWith("https") ? "wss" + url[5..] : "ws" + url[4..]) + "/ws";
            try { await p._ws.ConnectAsync(new Uri(ws), ct); }
            catch (Exception) { p.Dispose(); throw; }      // surface an unreachable or out-of-date server here
            return p;
        }

        public Task Send(byte[] message, CancellationToken ct) => _ws.SendAsync(message, WebSocketMessageType.Binary, true, ct);
        public async Task<byte[]?> Receive(CancellationToken ct)
        {
            // Once the socket has left Open, every call returns null.
            if (_ws.State != WebSocketState.Open) return null;
            _big.SetLength(0);
            ValueWebSocketReceiveResult r;
            // A message may arrive in fragments; they are joined until EndOfMessage.
            do { r = await _ws.ReceiveAsync(_buf.AsMemory(), ct); _big.Write(_buf, 0, r.Count); } while (!r.EndOfMessage);
            // A close with an empty description leaves Reason null, so the caller's own default is
            // shown.
            if (r.MessageType == WebSocketMessageType.Close)
            {
                var reason = _ws.CloseStatusDescription;
                if (reason is { Length: > 0 }) Reason = reason;   // the server's own close reason is shown as is
                return null;
            }
            // A copy is returned, so resetting _big on the next call cannot change it.
            return _big.ToArray();
        }
        public void Dispose() { _ws.Dispose(); _big.Dispose(); }
    }
}
