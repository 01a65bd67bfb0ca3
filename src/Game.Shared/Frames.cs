using System.Buffers.Binary;
using System.Text;

namespace Game.Shared;

/// <summary>
/// The link between the server browser and the world.
///
/// The connection opens with a hello that names the host, the port and the version being spoken.
/// After it, every frame is one type byte, a four-byte big-endian length and the payload.
/// </summary>
public static class Frames
{
    /// <summary>
    /// Every hello opens with these bytes. ReadHello returns null on anything else before it reads
    /// further.
    /// </summary>
    public static readonly byte[] Magic = [0xFE, (byte)'U', (byte)'S', (byte)'G'];

    /// <summary>
    /// This is the hello's version byte, and a hello carrying any other value is refused.
    /// </summary>
    public const byte Protocol = 1;
    public const byte Request = 1;
    public const byte Response = 2;
    public const byte Data = 3;
    public const byte End = 4;
    public const byte Play = 5;
    public const byte Message = 6;
    public const byte Close = 7;

    public const int MaxFromClient = 64 << 10;
    public const int MaxFromServer = 16 << 20;

    public sealed class Ask
    {
        public string M { get; set; } = "GET";
        public string P { get; set; } = "";
        public string? T { get; set; }
        public string? B { get; set; }
    }

    public sealed class Answer
    {
        public int S { get; set; }
    }

    /// <summary>What is said on connection, before anything else: where it is going, because one
    /// machine can be answering for more than one world, and what it is speaking.</summary>
    public static byte[] Hello(string host, int port, string version)
    {
        // The host length is written as one byte, hence the cut at 255 chars. ASCII gives one byte
        // per char, so the byte count matches the char count.
        byte[] h = Encoding.ASCII.GetBytes(host.Length > 255 ? host[..255] : host);
        byte[] v = Encoding.ASCII.GetBytes(version);
        // For example, host "a.b" and version "1.0" take 4 magic + 1 protocol + 1 length + 3 + 2
        // port + 1 length + 3 = 15 bytes.
        byte[] b = new byte[Magic.Length + 1 + 1 + h.Length + 2 + 1 + v.Length];
        Magic.CopyTo(b, 0);
        int at = Magic.Length;
        b[at++] = Protocol;
        b[at++] = (byte)h.Length;
        h.CopyTo(b, at);
        at += h.Length;
        BinaryPrimitives.WriteUInt16BigEndian(b.AsSpan(at), (ushort)port);
        at += 2;
        b[at++] = (byte)v.Length;
        v.CopyTo(b, at);
        return b;
    }

    public static async Task<(string Host, int Port, string Version)?> ReadHello(Stream s, CancellationToken ct)
    {
        byte[] one = new byte[Magic.Length + 2];
        await s.ReadExactlyAsync(one, ct);
        if (!one.AsSpan(0, Magic.Length).SequenceEqual(Magic) || one[Magic.Length] != Protocol) return null;
        // The 3 extra bytes are the port and the version length, taken in the same read as the
        // host.
        byte[] target = new byte[one[Magic.Length + 1] + 3];
        await s.ReadExactlyAsync(target, ct);
        byte[] version = new byte[target[^1]];
        await s.ReadExactlyAsync(version, ct);
        return (Encoding.ASCII.GetString(target, 0, target.Length - 3),
                BinaryPrimitives.ReadUInt16BigEndian(target.AsSpan(target.Length - 3)),
                Encoding.ASCII.GetString(version));
    }

    public static byte[] Pack(byte type, ReadOnlySpan<byte> payload)
    {
        byte[] frame = new byte[5 + payload.Length];
        frame[0] = type;
        BinaryPrimitives.WriteUInt32BigEndian(frame.AsSpan(1), (uint)payload.Length);
        payload.CopyTo(frame.AsSpan(5));
        return frame;
    }

    public static ValueTask Write(Stream s, byte type, ReadOnlySpan<byte> payload, CancellationToken ct)
        => s.WriteAsync(Pack(type, payload), ct);

    /// <summary>Null when the stream ended between frames - which is how a peer lets go, and is not an error.</summary>
    public static async Task<(byte Type, byte[] Payload)?> Read(Stream s, int max, CancellationToken ct)
    {
        byte[] head = new byte[5];
        // Reading zero bytes is a clean close between frames. Reading one to four bytes means a
        // header was cut short.
        int first = await s.ReadAtLeastAsync(head, head.Length, throwOnEndOfStream: false, ct);
        if (first == 0) return null;
        if (first < head.Length) throw new EndOfStreamException();
        uint length = BinaryPrimitives.ReadUInt32BigEndian(head.AsSpan(1));
        // The length is checked before allocating, so a stated length alone cannot make this take
        // more than max.
        if (length > max) throw new InvalidDataException("That frame is too large.");
        byte[] payload = new byte[length];
        await s.ReadExactlyAsync(payload, ct);
        return (head[0], payload);
    }
}
