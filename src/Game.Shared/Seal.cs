using System;
using System.Buffers.Binary;
using System.Security.Cryptography;

namespace Game.Shared;

/// <summary>Challenge-response proof that a joiner knows the shared secret.</summary>
public static class JoinCheck
{
    public const int SecretSize = 32, NonceSize = 16;

    /// <summary>
    /// Both sides must append nonce, secret and server key in this same order. The result is 64
    /// uppercase hex characters.
    /// </summary>
    public static string Hash(byte[] nonce, byte[] secret, byte[] serverKey)
    {
        using var hash = IncrementalHash.CreateHash(HashAlgorithmName.SHA256);
        hash.AppendData(nonce);
        hash.AppendData(secret);
        hash.AppendData(serverKey);
        return Convert.ToHexString(hash.GetHashAndReset());
    }

    public static bool LooksLikeHash(string s) => s != null && s.Length == 64 && System.Linq.Enumerable.All(s, char.IsAsciiHexDigit);
}

/// <summary>
/// Message encryption once a link is trusted, keyed off the proven secret. AES-GCM with
/// a 16-byte tag: an attacker who rewrote a message would get cheating for free, so
/// a failed open is a dropped message exactly like a failed decode already is.
/// The nonce is the direction plus a counter, never repeated under one key, which is
/// what makes GCM safe to be used for a whole session.
/// </summary>
public sealed class Seal : IDisposable
{
    public const int Extra = 16;

    private readonly AesGcm _out, _in;
    private readonly byte _mine, _theirs;
    private ulong _sent, _got;

    /// <summary>
    /// Both directions share one key. The side byte in the nonce keeps the two counter streams from
    /// ever producing the same nonce.
    /// </summary>
    public Seal(byte[] secret, bool server)
    {
        _out = new AesGcm(secret, Extra);
        _in = new AesGcm(secret, Extra);
        // The server seals with 1 and the client with 2, so each side's _theirs is the other
        // side's _mine.
        _mine = server ? (byte)1 : (byte)2;
        _theirs = server ? (byte)2 : (byte)1;
    }

    /// <summary>
    /// Byte 0 is the side, bytes 1 to 3 are zero, and bytes 4 to 11 are the counter in big-endian
    /// order.
    /// </summary>
    private static void Number(Span<byte> nonce, byte side, ulong count)
    {
        nonce.Clear();
        nonce[0] = side;
        BinaryPrimitives.WriteUInt64BigEndian(nonce.Slice(4), count);
    }

    public byte[] Close(ReadOnlySpan<byte> plain)
    {
        Span<byte> nonce = stackalloc byte[12];
        // Open expects exactly the next counter, so messages must be opened in the order they were
        // sealed.
        Number(nonce, _mine, _sent++);
        // The 16-byte tag comes first, followed by the ciphertext of the same length as the plain
        // input.
        var sealed_ = new byte[Extra + plain.Length];
        _out.Encrypt(nonce, plain, sealed_.AsSpan(Extra), sealed_.AsSpan(0, Extra));
        return sealed_;
    }

    /// <summary>Returns the decrypted length or -1 when the message does not verify.</summary>
    public int Open(ReadOnlySpan<byte> sealed_, Span<byte> into)
    {
        var dataLen = sealed_.Length - Extra;
        // into must hold the whole plain message. A message shorter than the tag is rejected.
        if (dataLen < 0 || dataLen > into.Length) return -1;
        Span<byte> nonce = stackalloc byte[12];
        Number(nonce, _theirs, _got);
        try
        {
            _in.Decrypt(nonce, sealed_.Slice(Extra), sealed_.Slice(0, Extra), into.Slice(0, dataLen));
        }
        catch (CryptographicException)
        {
            return -1;
        }
        // The counter advances only when a message verifies, so a rejected message does not use up
        // a number.
        _got++;
        return dataLen;
    }

    public void Dispose()
    {
        _out.Dispose();
        _in.Dispose();
    }
}
