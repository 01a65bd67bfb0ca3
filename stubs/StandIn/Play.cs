// A stand-in for the project's servers (central service, update service, game server), not the
// real thing: the game server. It speaks the wire on TCP (one tunnelled request, or play) and play
// over /ws; it greets each player and hands every message on to everyone connected.
using System.Net;
using System.Net.Sockets;
using System.Net.WebSockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using Game.Shared;
using Microsoft.AspNetCore.Http;

namespace StandIn;

public sealed class Play(Settings set, Routes routes)
{
    /// <summary>The server's key for the whole run; each connection gets its own nonce.</summary>
    readonly RSA _rsa = RSA.Create(2048);
    readonly List<Player> _players = new();

    public void Listen()
    {
        var listener = new TcpListener(set.Host, set.GamePort);
        listener.Start();
        _ = Task.Run(async () =>
        {
            while (true)
            {
                var tcp = await listener.AcceptTcpClientAsync();
                _ = Task.Run(() => Serve(tcp));
            }
        });
    }

    /// <summary>After the hello, frame 1 is one request answered with frames 2, 3... and 4; frame 5 starts play.</summary>
    async Task Serve(TcpClient tcp)
    {
        using var _ = tcp;
        try
        {
            var s = tcp.GetStream();
            if (await Frames.ReadHello(s, default) == null) return;
            var first = await Frames.Read(s, Frames.MaxFromClient, default);
            if (first?.Type == Frames.Request)
            {
                var ask = JsonSerializer.Deserialize<Frames.Ask>(first.Value.Payload, Wire.Json)!;
                var answer = routes.Handle(ask.M, ask.P, ask.T, ask.B, ((IPEndPoint)tcp.Client.RemoteEndPoint!).Address.ToString());
                await Frames.Write(s, Frames.Response, JsonSerializer.SerializeToUtf8Bytes(new Frames.Answer { S = answer.Status }, Wire.Json), default);
                if (answer.File == null)
                    await Frames.Write(s, Frames.Data, answer.Body, default);
                else
                {
                    await using var file = File.OpenRead(answer.File);
                    var buf = new byte[65536];
                    for (int n; (n = await file.ReadAsync(buf)) > 0;)
                        await Frames.Write(s, Frames.Data, buf.AsSpan(0, n), default);
                }
                await Frames.Write(s, Frames.End, [], default);
            }
            else if (first?.Type == Frames.Play)
                await Session(new TcpSide(s));
        }
        catch (Exception) { }   // a peer that goes away ends only its own connection
    }

    /// <summary>/ws: play over a WebSocket, for a client of this version only.</summary>
    public async Task Web(HttpContext ctx)
    {
        if (!ctx.WebSockets.IsWebSocketRequest)
        {
            ctx.Response.StatusCode = 400;
            return;
        }
        if (ctx.Request.Headers["X-Game-Version"] != GameInfo.Version)
        {
            ctx.Response.StatusCode = 426;
            return;
        }
        using var ws = await ctx.WebSockets.AcceptWebSocketAsync();
        try { await Session(new WebSide(ws)); }
        catch (Exception) { }
    }

    /// <summary>Challenge, the recorded join, login; then every message sealed both ways.</summary>
    async Task Session(ISide side)
    {
        var key = _rsa.ExportSubjectPublicKeyInfo();
        var nonce = RandomNumberGenerator.GetBytes(JoinCheck.NonceSize);
        await side.Send(Wire.Encode(new NetMsg
        {
            T = "challenge", Id = Convert.ToBase64String(key), Text = Convert.ToBase64String(nonce), Name = routes.Own.Id,
        }));
        var login = await side.Receive() is { } first ? Wire.Decode(first) : null;
        if (login is not { T: "login", Text: { } text })
        {
            await side.Close("Log in first.");
            return;
        }
        byte[] secret;
        try { secret = _rsa.Decrypt(Convert.FromBase64String(text), RSAEncryptionPadding.OaepSHA256); }
        catch (Exception e) when (e is FormatException or CryptographicException)
        {
            await side.Close("That login could not be read.");
            return;
        }
        // The central service must hold a join for this nonce, secret and key, made for this server.
        if (secret.Length != JoinCheck.SecretSize || routes.TakeJoin(JoinCheck.Hash(nonce, secret, key), routes.Own.Id!) is not { } name)
        {
            await side.Close("This join was not recorded with the central service. Log in again.");
            return;
        }

        using var seal = new Seal(secret, server: true);
        var me = new Player(side, seal);
        Interlocked.Increment(ref routes.Online);
        try
        {
            // The greeting goes first, before anything handed on from the others.
            await me.Send(Wire.Encode(new NetMsg { T = "welcome", Name = name, Text = $"Welcome, {name}." }));
            lock (_players) _players.Add(me);
            var plain = new byte[Frames.MaxFromClient];
            while (await side.Receive() is { } sealed_)
            {
                int got = seal.Open(sealed_, plain);
                if (got < 0) break;   // tampered with: drop the player
                if (Wire.Decode(plain.AsSpan(0, got)) == null) continue;
                var message = plain[..got];
                Player[] all;
                lock (_players) all = _players.ToArray();
                foreach (var p in all)
                {
                    try { await p.Send(message); }
                    catch (Exception) { }   // that player is on the way out
                }
            }
        }
        finally
        {
            lock (_players) _players.Remove(me);
            Interlocked.Decrement(ref routes.Online);
        }
    }

    /// <summary>One connected player: sends are sealed and written one at a time, in order.</summary>
    sealed class Player(ISide side, Seal seal)
    {
        readonly SemaphoreSlim _one = new(1, 1);

        public async Task Send(byte[] plain)
        {
            await _one.WaitAsync();
            try { await side.Send(seal.Close(plain)); }
            finally { _one.Release(); }
        }
    }

    /// <summary>One player's messages: frames 6 and 7 on the wire, or binary WebSocket messages.</summary>
    interface ISide
    {
        Task Send(byte[] message);
        /// <summary>Null once the player has gone.</summary>
        Task<byte[]?> Receive();
        Task Close(string reason);
    }

    sealed class TcpSide(Stream s) : ISide
    {
        public Task Send(byte[] message) => Frames.Write(s, Frames.Message, message, default).AsTask();

        public async Task<byte[]?> Receive()
        {
            while (await Frames.Read(s, Frames.MaxFromClient, default) is { } frame)
                if (frame.Type == Frames.Message) return frame.Payload;
            return null;
        }

        public Task Close(string reason) => Frames.Write(s, Frames.Close, Encoding.UTF8.GetBytes(reason), default).AsTask();
    }

    sealed class WebSide(WebSocket ws) : ISide
    {
        readonly byte[] _buf = new byte[16 * 1024];

        public Task Send(byte[] message) => ws.SendAsync(message, WebSocketMessageType.Binary, true, default);

        public async Task<byte[]?> Receive()
        {
            using var all = new MemoryStream();
            ValueWebSocketReceiveResult r;
            do
            {
                r = await ws.ReceiveAsync(_buf.AsMemory(), default);
                if (r.MessageType == WebSocketMessageType.Close) return null;
                all.Write(_buf, 0, r.Count);
                if (all.Length > Frames.MaxFromClient) throw new InvalidDataException("That message is too large.");
            } while (!r.EndOfMessage);
            return all.ToArray();
        }

        public Task Close(string reason) => ws.CloseOutputAsync(WebSocketCloseStatus.PolicyViolation, reason, default);
    }
}
