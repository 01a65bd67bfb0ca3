using System.Numerics;

namespace Game.Shared;

/// <summary>
/// One joint of a cave's road, in world metres: where it is, its floor height, its radius and
/// clearance, and the node it leads on from.
/// </summary>
public readonly record struct CaveNode(float X, float Z, float Floor, float Radius, float Clear, int From);

/// <summary>
/// A dug cave: which two-metre squares are cut, open or lidded, the floor, roof, hill and dimness
/// on a one-metre grid, and the road along it.
/// </summary>
public sealed class Cave
{
    /// <summary>Fine grid steps to a square.</summary>
    public const int Sub = 2;
    /// <summary>Metres to a fine grid step.</summary>
    public const float Fine = 1;
    public long Key;
    public Vector3 Mouth;
    public float MouthYaw, Deepest, Length;

    /// <summary>
    /// X0, Z0, W and H are counted in two-metre squares; FW and FH are counted in fine steps.
    /// FineIndex offsets by X0 * Sub.
    /// </summary>
    internal int X0, Z0, W, H, FW, FH;

    /// <summary>World metres at the grid's SW corner.</summary>
    public float MinX => X0 * 2f;
    public float MinZ => Z0 * 2f;
    /// <summary>World metres at the grid's NE corner.</summary>
    public float MaxX => (X0 + W - 1) * 2f;
    public float MaxZ => (Z0 + H - 1) * 2f;

    byte SqAt(int ix, int iz)
    {
        // The unsigned compare catches both sides. Anything outside reads as uncut. Rows in Squares
        // are W wide, even though the last column and row are never read.
        if ((uint)(ix - X0) >= (uint)(W - 1) || (uint)(iz - Z0) >= (uint)(H - 1)) return 0;
        return Squares[(iz - Z0) * W + ix - X0];
    }

    public bool LidAt(int ix, int iz) => SqAt(ix, iz) == 2;
    public bool CutSquare(int ix, int iz) => SqAt(ix, iz) != 0;
    public bool OpenAt(int ix, int iz) => SqAt(ix, iz) == 1;

    int FineIndex(int fx, int fz)
    {
        int x = fx - X0 * Sub, z = fz - Z0 * Sub;
        // A result of -1 makes FloorF, RoofF and HillF return NaN, DimF return 0, and HollowF
        // return false. Every comparison with NaN is false.
        if ((uint)x >= (uint)FW || (uint)z >= (uint)FH) return -1;
        return z * FW + x;
    }

    public float FloorF(int fx, int fz)
    {
        int i = FineIndex(fx, fz);
        return i < 0 ? float.NaN : Floor[i];
    }

    public float RoofF(int fx, int fz)
    {
        int i = FineIndex(fx, fz);
        return i < 0 ? float.NaN : Roof[i];
    }

    public float HillF(int fx, int fz)
    {
        int i = FineIndex(fx, fz);
        return i < 0 ? float.NaN : Hill[i];
    }

    public float DimF(int fx, int fz)
    {
        int i = FineIndex(fx, fz);
        return i < 0 ? 0 : Dim[i];
    }

    public bool HollowF(int fx, int fz)
    {
        int i = FineIndex(fx, fz);
        return i >= 0 && Hollow[i];
    }

    /// <summary>
    /// A fine-grid sheet's height at world (x, z), interpolated over the triangle of its cell the
    /// point falls in; NaN outside the grid.
    /// </summary>
    internal float At(float[] sheet, float x, float z)
    {
        float fx = x / Fine - X0 * Sub, fz = z / Fine - Z0 * Sub;
        int ix = (int)MathF.Floor(fx), iz = (int)MathF.Floor(fz);
        // The cell needs its +1 neighbours, so the last fine row and column start no cell. A
        // negative floor becomes a huge unsigned value and is rejected.
        if ((uint)ix >= (uint)(FW - 1) || (uint)iz >= (uint)(FH - 1)) return float.NaN;
        float u = fx - ix, v = fz - iz;
        int i = iz * FW + ix;
        float e = sheet[i + 1], n = sheet[i + FW];
        // The cell splits along its SE–NW diagonal. At u = v = 0.5 both formulas give (e + n) / 2,
        // so the surface has no step across the diagonal.
        if (u + v <= 1)
        {
            float sw = sheet[i];
            return sw + (e - sw) * u + (n - sw) * v;
        }
        float ne = sheet[i + FW + 1];
        return ne + (n - ne) * (1 - u) + (e - ne) * (1 - v);
    }

    public CaveNode[] Path = Array.Empty<CaveNode>();

    /// <summary>Square status: 0 uncut, 1 open, 2 lidded.</summary>
    internal byte[] Squares = Array.Empty<byte>();
    internal float[] Floor = Array.Empty<float>();
    internal float[] Roof = Array.Empty<float>();
    internal float[] Hill = Array.Empty<float>();
    internal float[] Dim = Array.Empty<float>();
    internal bool[] Hollow = Array.Empty<bool>();
}

/// <summary>How caves are dug, what ore and rock they hold, and what spawns in them.</summary>
[Tunable("caves", "Caves: sharp rocks and what lives there")]
public static class CaveRules
{
    public const float Chance = 0.66f;
    public const float MouthMinGround = 3.5f;
    public const float MouthMaxGround = 44f;
    public const float WayMinGround = 3f;
    public const float HillsideSlope = 0.16f;
    public const float GentleSlope = 0.07f;
    public const float MainLengthMin = 80f;
    public const float MainLengthMore = 80f;
    public const float MainDepthMin = 9f;
    public const float MainDepthMore = 20f;
    public const float SideArmsMax = 2.2f;
    public const float SideLengthMin = 24f;
    public const float SideLengthMore = 34f;
    public const float SideDeeperMin = 2f;
    public const float SideDeeperMore = 8f;
    public const float DropPerMetre = 0.2f;
    public const float DropMore = 0.1f;
    public const float TunnelRadius = 2.7f;
    public const float TunnelRadiusMore = 0.7f;
    public const float SideRadius = 2.4f;
    public const float SideRadiusMore = 0.5f;
    public const float TunnelHeight = 3.3f;
    public const float TunnelHeightMore = 0.8f;
    public const float ChamberRadius = 7.5f;
    public const float SideChamberRadius = 6f;
    public const float ChamberRadiusMore = 4f;
    public const float ChamberHeight = 5.5f;
    public const float ChamberHeightMore = 3.5f;
    public const float FirstChamberAfter = 26f;
    public const float FirstChamberMore = 22f;
    public const float NextChamberAfter = 30f;
    public const float NextChamberMore = 26f;
    public const float ChamberNeedsHill = 9f;
    public const int MinRoofedSquares = 60;
    public const float WidthVaries = 0.12f;
    public const float HeightVaries = 0.1f;
    public const float WallWanders = 0.12f;
    public const float FloorRise = 0.22f;
    public const float FloorRiseMax = 0.9f;
    public const float FloorRough = 0.14f;
    public const float RoofRough = 0.4f;
    public const float BankFrom = 0.8f;
    public const float BankOut = 1.45f;
    public const float Reach = 1.9f;
    public const float DarkFrom = 1.5f;
    public const float DarkFull = 20f;
    public const float NodeMinHeadroom = 2.4f;
    public const float NodeMinDark = 0.3f;

    /// <summary>
    /// Bands are keyed by an upper depth bound and must stay in ascending order. Each weight row
    /// sums to 1, and a weight's position is the ore number.
    /// </summary>
    public static readonly (float Depth, double[] Weights)[] OreByDepth =
    {
        (10, new[] { 0.55, 0.45, 0, 0 }),
        (20, new[] { 0.20, 0.55, 0.25, 0 }),
        (30, new[] { 0.00, 0.40, 0.52, 0.08 }),
        (float.MaxValue, new[] { 0.00, 0.20, 0.55, 0.25 }),
    };

    public static float SharpFall = 0.9f;
    public static float SharpDamage = 6f;
    public static float SharpDamagePerMetre = 5f;
    public static float MobShare = 0.25f;
    public static float SpawnNearCave = 40f;

    public static int WantOutside = 2;
    public static int WantInside = 2;
    public static float WantMoreEvery = 6;
    public static int WantMax = 7;
    public static int WantMoreOnHard = 1;
    public static float WantRadius = 80;

    public const float WalkMinDark = 0.12f;
    public const float WalkMinHeadroom = 1.7f;
    public static float SpawnMinDark = 0.55f;

    /// <summary>Which ore a vein is, picked by weight from the band of <see cref="OreByDepth"/> its depth falls in.</summary>
    public static byte OreAt(float depth, double pick)
    {
        // The first band whose bound exceeds the depth is used, so a depth of exactly 10 falls in
        // the second band. A NaN depth never skips, so it takes the first band.
        foreach (var (bound, weights) in OreByDepth)
        {
            if (depth >= bound) continue;
            double acc = 0;
            // Example: at depth 5, a pick of 0.6 passes 0.55 and stops at 1.0, giving ore 1. The
            // pick is expected in 0–1. A negative pick returns ore 0 even where its weight is 0.
            for (int i = 0; i < weights.Length; i++) { acc += weights[i]; if (pick < acc) return (byte)i; }
            // A pick at or past the row's sum falls back to the last ore with any weight, never to
            // one weighted 0.
            for (int i = weights.Length - 1; i >= 0; i--) if (weights[i] > 0) return (byte)i;
        }
        // This is reached only for a depth of at least float.MaxValue.
        return 0;
    }

    public static float SpawnChance = 0.3f;
    public static float SpawnDeeper = 18;
    public static float SpawnMaxFar = 78;
    public static float SpawnMinFar = 11;
    public static float SpawnUnseenWithin = 46;
    public const double OreChance = 0.20;
    public const double OreChanceDeep = 0.16;
    public const double OreDeepAt = 24;
    public const double SharpRockChance = 0.2;
    public const double BoulderChance = 0.05;
    public const double SurfaceOreKept = 0.6;
}
