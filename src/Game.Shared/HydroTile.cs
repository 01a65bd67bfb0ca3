using System;
using System.Buffers.Binary;

namespace Game.Shared;

/// <summary>
/// 32&#215;32 liquid surface for one chunk, carried per chunk instead of per cell.
/// </summary>
/// <remarks>
/// A corner is NaN for *dry*: the surface runs out at that post. On the wire each corner is a millimetre offset above a
/// floor shared by the whole tile, covering <c>[floor, floor + 65.5)</c>; a top outside that range is sent as dry.
/// </remarks>
public sealed class HydroTile
{
    /// <summary>Cells per side.</summary>
    public const int N = 32;
    /// <summary>Corners per tile (<see cref="N"/>&#178;).</summary>
    public const int NN = N * N;
    /// <summary>The dry mark on the wire.</summary>
    private const ushort DryMark = 65535;
    public readonly int Cx;
    public readonly int Cz;
    public int Version;

    /// <summary>The surface in metres; NaN where dry.</summary>
    public readonly float[] Top = new float[NN];

    public HydroTile(int cx, int cz)
    {
        Cx = cx;
        Cz = cz;
        Array.Fill(Top, float.NaN);
    }

    /// <summary>True when the chunk carries any liquid at all.</summary>
    public bool Any()
    {
        foreach (var c in Top) if (!float.IsNaN(c)) return true;
        return false;
    }

    /// <summary>
    /// The floor as a 4 B float, then the corners as 2 B each: millimetre steps up to 65.5 m above
    /// <paramref name="floor"/>, 0xffff for dry. Returned as base64.
    /// </summary>
    public static string Pack(float[] top, float floor)
    {
        var raw = new byte[NN * 2 + 4];
        BinaryPrimitives.WriteSingleLittleEndian(raw, floor);
        for (int q = 0; q < NN; q++)
            BinaryPrimitives.WriteUInt16LittleEndian(raw.AsSpan(4 + q * 2), Mm(top[q], floor));
        return Convert.ToBase64String(raw);
    }

    /// <summary>Inverse of <see cref="Pack"/>, into caller-owned scratch.</summary>
    public static bool Unpack(string text, float[] into, out float floor)
    {
        floor = 0f;
        if (text.Length > 2744)
            return false;
        var raw = new byte[NN * 2 + 4];
        // A short decode is rejected so that no corners are left as zeros, which would read back
        // as wet at the floor.
        if (!Convert.TryFromBase64String(text, raw, out int written) || written != raw.Length)
            return false;
        floor = BinaryPrimitives.ReadSingleLittleEndian(raw);
        // A NaN or infinite floor would make every decoded corner NaN or infinite.
        if (!float.IsFinite(floor))
            return false;
        // Corners are written only after every check passes, so a rejected text leaves the
        // caller's array as it was.
        for (int q = 0; q < NN; q++)
            into[q] = Of(BinaryPrimitives.ReadUInt16LittleEndian(raw.AsSpan(4 + q * 2)), floor);
        return true;
    }

    /// <summary>
    /// The same corners as index and value pairs, 4 B each, for the cells that changed (dry and wet both).
    /// </summary>
    public static string PackCells(System.Collections.Generic.List<(int Q, float Top)> cells, float floor)
    {
        // The floor is not sent here, so the receiver must unpack with the same floor.
        var raw = new byte[cells.Count * 4];
        for (int k = 0; k < cells.Count; k++)
        {
            BinaryPrimitives.WriteUInt16LittleEndian(raw.AsSpan(k * 4), (ushort)cells[k].Q);
            BinaryPrimitives.WriteUInt16LittleEndian(raw.AsSpan(k * 4 + 2), Mm(cells[k].Top, floor));
        }
        return Convert.ToBase64String(raw);
    }

    /// <summary>Inverse of <see cref="PackCells"/>: changed cells only, every other corner keeps what it had.</summary>
    public static bool UnpackCells(string text, float[] into, float floor)
    {
        if (text.Length > 5469)
            return false;
        // This buffer is at least the decoded size. For example, 8 characters give 9 bytes, and at
        // most 6 are used.
        var raw = new byte[text.Length * 3 / 4 + 3];
        if (!Convert.TryFromBase64String(text, raw, out int written) || written % 4 != 0)
            return false;
        for (int k = 0; k < written / 4; k++)
        {
            int q = BinaryPrimitives.ReadUInt16LittleEndian(raw.AsSpan(k * 4));
            // Indexes of NN or more are skipped. If an index repeats, the later pair wins.
            if (q < NN)
                into[q] = Of(BinaryPrimitives.ReadUInt16LittleEndian(raw.AsSpan(k * 4 + 2)), floor);
        }
        return true;
    }

    /// <summary>Whether a corner fits the tile's spread at all.</summary>
    public static bool Fits(float top, float floor) => float.IsNaN(top) || (top >= floor && top < floor + 65.5f);

    private static ushort Mm(float top, float floor)
    {
        // A top outside the tile's 65.5 m spread is sent as dry rather than clamped, so the
        // receiver sees no liquid there.
        if (float.IsNaN(top) || top < floor || top >= floor + 65.5f) return DryMark;
        // The clamp keeps wet values below 65535, so a wet corner can never read back as dry. For
        // example, 1.5 m above the floor is sent as 1500.
        return (ushort)Math.Clamp((int)MathF.Round((top - floor) * 1000f), 0, 65534);
    }
    private static float Of(ushort v, float floor) => v == DryMark ? float.NaN : floor + v / 1000f;
}
