using System;
using System.Buffers.Binary;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Game.Shared;

/// <summary>What every client and the server think the land looks like, lock-free to read.</summary>
public sealed class LandEdits
{
    /// <summary>
    /// Chunk side in points. At relies on this being 32, because it uses &gt;&gt; 5 and &amp; 31 in
    /// place of division and remainder.
    /// </summary>
    public const int N = 32;

    private readonly ConcurrentDictionary<long, float[]> _chunks = new();

    public bool Any => !_chunks.IsEmpty;

    /// <summary>
    /// The arithmetic shift floors negative coordinates, and &amp; 31 stays within 0..31, so vx =
    /// -1 reads point 31 of chunk -1. Untouched chunks read 0.
    /// </summary>
    public float At(int vx, int vz) =>
        _chunks.TryGetValue(WorldGen.Key(vx >> 5, vz >> 5), out var moved)
            ? moved[(vz & 31) * N + (vx & 31)]
            : 0f;

    /// <summary>The full grid of one chunk, null when it is untouched.</summary>
    public float[]? Chunk(int cx, int cz) =>
        _chunks.TryGetValue(WorldGen.Key(cx, cz), out var moved) ? moved : null;

    /// <summary>The grid for editing, created flat the first time a chunk is dented.</summary>
    public float[] Need(int cx, int cz) =>
        _chunks.GetOrAdd(WorldGen.Key(cx, cz), _ => new float[N * N]);

    /// <summary>Store a chunk grid; an all-zero grid is no dent at all and is dropped.</summary>
    public void Set(int cx, int cz, float[]? moved)
    {
        // Any grid that is missing, the wrong size or flat removes the chunk, so At never indexes
        // a short array.
        if (moved == null || moved.Length != N * N || Flat(moved))
        {
            _chunks.TryRemove(WorldGen.Key(cx, cz), out _);
            return;
        }
        _chunks[WorldGen.Key(cx, cz)] = moved;
    }

    public void Clear() => _chunks.Clear();

    /// <summary>Every dented chunk, for saving the world.</summary>
    public IEnumerable<(int Cx, int Cz, float[] Moved)> All()
    {
        foreach (var (key, moved) in _chunks)
        {
            // The high 32 bits of the key are cx and the low 32 bits are cz.
            var cx = (int)(key >> 32);
            var cz = (int)key;
            yield return (cx, cz, moved);
        }
    }

    public static bool Flat(float[] moved)
    {
        // Half a centimetre is below what Pack keeps, since it rounds to whole centimetres.
        foreach (var m in moved) if (MathF.Abs(m) >= 0.005f) return false;
        return true;
    }

    /// <summary>Centimetres per point: 320 m of range either way at 0.01 m of detail, about 2.7 KB per dented chunk.</summary>
    public static string Pack(float[] moved)
    {
        var raw = new byte[N * N * 2];
        for (var i = 0; i < N * N; i++)
        {
            // Example: 1.234 m becomes 123. The clamp to ±32000 cm keeps every value inside a
            // short.
            BinaryPrimitives.WriteInt16LittleEndian(raw.AsSpan(i * 2),
                (short)Math.Clamp(MathF.Round(moved[i] * 100f), -32000f, 32000f));
        }
        return Convert.ToBase64String(raw);
    }

    public static float[]? Unpack(string text)
    {
        // A packed grid is 2048 bytes, or 2732 Base64 characters. Anything longer, or anything
        // that decodes to a different size, is rejected.
        if (string.IsNullOrEmpty(text) || text.Length > 4096) return null;
        var raw = new byte[N * N * 2];
        if (!Convert.TryFromBase64String(text, raw, out var written) || written != raw.Length) return null;
        var moved = new float[N * N];
        for (var i = 0; i < N * N; i++) moved[i] = BinaryPrimitives.ReadInt16LittleEndian(raw.AsSpan(i * 2)) / 100f;
        return moved;
    }
}
