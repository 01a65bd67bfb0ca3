using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Numerics;

namespace Game.Shared;

/// <summary>A standing body of water, keyed by where its surface touched
/// down so the builder pass and the living sim agree on which lake is
/// which without comparing cell sets.</summary>
public sealed class Lake
{
    public long Id;
    /// <summary>
    /// Level runs from L0 - D when Fill is 0 up to L0 when Fill is 1. The square root lifts it fast
    /// at first, so Fill 0.25 already stands at L0 - D/2. Fill outside 0..1 is clamped only inside
    /// Level, not in the field. R 4 and D 2 give Cubes of about 50.3.
    /// </summary>
    public float X, Z, R, D, L0;

    /// <summary>The surface height: the basin's floor plus its depth
    /// scaled by the square root of <see cref="Fill"/>.</summary>
    public float Level => L0 - D + (float)Math.Sqrt(Math.Clamp(Fill, 0f, 1f)) * D;

    /// <summary>Cubes the pool holds when full.</summary>
    public float Cubes
    {
        // Capacity: π r² d / 2.
        get { return MathF.PI * R * R * D / 2f; }
    }

    /// <summary>0..1 within the basin volume.</summary>
    public float Fill = 1f;
}

/// <summary>A river, keyed by exactly what <see cref="Rivers.Sources"/>
/// asked for its fall from, so a source reshaped upstream heals this one.
/// Everything is parallel to <see cref="P"/>.</summary>
public sealed class River
{
    public long Id;
    /// <summary>
    /// Carries indexes S, W and Bed at P's indices, so each must be at least as long as P. With the
    /// empty defaults, End is -1.
    /// </summary>
    public Vector2[] P = Array.Empty<Vector2>();
    public float[] S = Array.Empty<float>();
    public float[] W = Array.Empty<float>();
    public float[] V = Array.Empty<float>();
    public float[] G = Array.Empty<float>();   // fall per segment, the flow charge
    public float[] Bed = Array.Empty<float>(); // real bed depth at each vertex
    public float Pool;                        // spring-pool radius (0 = none yet)
    public int Grade = 1;

    /// <summary>The first vertex whose surface has run out, or the last one.</summary>
    public int End
    {
        get
        {
            // A surface of 0.01 or less counts as run out. A river that never runs out ends at its
            // last vertex.
            for (int i = 0; i < S.Length; i++) if (S[i] <= 0.01f) return i;
            return S.Length - 1;
        }
    }

    /// <summary>The water the river carries — the median of the flow
    /// along its reach, so one steep or flat stretch does not decide it.</summary>
    public float Carries
    {
        get
        {
            int end = End;
            // Each sample reads the vertex before it, so start is at least 1. A pool pushes it
            // further out: Pool 6 gives ceil(6 × 1.3 / 4) = 2.
            int start = Math.Max(1, Pool > 0 ? (int)Math.Ceiling(Pool * 1.3f / 4f) : 1);
            var flows = new List<float>();
            // Floored at 0.005 so a zero or negative roughness cannot divide by zero or flip the
            // sign.
            float n = Math.Max(0.005f, HydroRules.Roughness);
            // End and the vertex just before it are kept out, since each sample reads i + 1.
            for (int i = start; i < end - 1 && i < P.Length - 1; i++)
            {
                // The first surface under 0.5 ends sampling. Water further down is not counted,
                // even where it deepens again.
                if (S[i] < 0.5f) break;
                float seg = Vector2.Distance(P[i - 1], P[i + 1]);
                // The fall across the two neighbours, over their distance, held to 0.003..0.2. The
                // 0.5 floor keeps close vertices from giving a huge slope. A fall of 1 over 10
                // gives 0.1.
                float slope = Math.Clamp((S[i - 1] - S[i + 1]) / Math.Max(0.5f, seg), 0.003f, 0.2f);
                float area = W[i] * Bed[i];
                float radius = Bed[i] / 2.0f;   // wet area over wetted perimeter for a box section
                // Manning's form, area × radius^(2/3) × √slope / n. For example, W 4, Bed 1, slope
                // 0.01 and n 0.03 give 4 × 0.63 × 0.1 / 0.03 ≈ 8.4.
                flows.Add(area * MathF.Pow(radius, 2f / 3f) * (float)Math.Sqrt(slope) / n);
            }
            // With no usable sample, half the first vertex's cross-section stands in.
            if (flows.Count == 0) return W[0] * Bed[0] * 0.5f;
            flows.Sort();
            // The middle of the sorted list. With an even count this is the upper of the two
            // middle values.
            return flows[flows.Count / 2];
        }
    }
}

/// <summary>What stands where a thing does, for anything that takes or
/// gives water without standing in it: a builder facing the same source
/// as his pump, the pump's own suction.  One question, one answer.</summary>
public readonly record struct WaterSpot(int Kind, long Id, float Level, Vector2 Flow)
{
    /// <summary>
    /// None is 0, so a default WaterSpot reads as no water.
    /// </summary>
    public const int None = 0, SeaKind = 1, LakeKind = 2, RiverKind = 3, LooseKind = 4;
}

/// <summary>
/// The waterworks: water as the builder shapes it — a bucket carried,
/// a pipe laid, a pump run by hand — and the power that drives the
/// machines along them.
/// </summary>
[Tunable("water", "Water, pipes and power")]
public static class Waterworks
{
    public const int BucketStack = 16;

    /// <summary>A full bucket stacks to 8.</summary>
    public const int FullBucketStack = 8;

    public const float PipeMin = 0.6f;
    public const float PipeMax = 12f;
    /// <summary>A pipe sits over where it was set, lifted a cube's worth so
    /// the ends of one pointing down find what's below them instead.</summary>
    public const float PipeLift = 0.5f;

    /// <summary>The height of a port above its body's grid row.</summary>
    public const float PortHeight = 0.6f;

    /// <summary>What a pipe moves: the glass one is the fast line.</summary>
    public const float WoodPipeFlow = 2f, GlassPipeFlow = 8f;
    /// <summary>
    /// A piece that is not a pipe also gets the wood rate; IsPipe tells them apart.
    /// </summary>
    public static float PipeFlow(Piece p) => p == Piece.GlassPipe ? GlassPipeFlow : WoodPipeFlow;
    public static int WireCarries(Piece p) => p == Piece.HeavyWire ? HeavyWireLimit : WireLimit;
    public static bool IsPipe(Piece p) => p == Piece.Pipe || p == Piece.GlassPipe;
    public static bool IsWire(Piece p) => p == Piece.Wire || p == Piece.HeavyWire;

    /// <summary>The pieces a pipe connects to.</summary>
    public static bool HasPort(Piece p) => p >= Piece.WaterTank && p <= Piece.Spout;

    /// <summary>Where the port of the body at grid cell (gx, y2, gz) sits.</summary>
    public static Vector3 Port(int gx, int y2, int gz) =>
        new(gx * 2f + 1f, y2 * 0.5f + PortHeight, gz * 2f + 1f);

    /// <summary>The pieces that can be switched on and off.</summary>
    public static bool Switches(Piece p) => p >= Piece.ElectricPump && p <= Piece.Spout;

    /// <summary>The pieces that take part in the works.</summary>
    public static bool IsWork(Piece p) => (p >= Piece.WaterTank && p <= Piece.Smelter) || p == Piece.WaterWheel;

    /// <summary>What a piece stores: a battery its charge, a tank its litres.</summary>
    public static float Holds(Piece p) => p switch
    {
        Piece.Battery => BatteryCapacity,
        Piece.WaterTank => TankLitres,
        _ => 0f,
    };

    /// <summary>The power a piece draws while it runs.</summary>
    public static int Draws(Piece p) => p switch
    {
        Piece.ElectricPump => PumpPower,
        Piece.Smelter => Living.SmelterPower,
        _ => 0,
    };

    /// <summary>The tank, by its own shape.</summary>
    public const float TankLitres = 1500f;

    public const int WireLimit = 60;
    public const int HeavyWireLimit = 240;

    public static float BucketLitres = 10f;
    public static float BucketReach = 5f;

    /// <summary>The flow a pump delivers, and how wide a sprinkler's
    /// reach is.</summary>
    public const float PumpFlow = 5f;
    public static float PipeFront = 5f;   // m³/s through a pipe, cap
    /// <summary>How fast a pipe drains what stands on its intake.</summary>
    public static float PipeDrain = 20f;
    public const float SprinklerRadius = 6f;

    /// <summary>A pump's suction: how far the reach reaches on the ground
    /// and how deep the source must stand.</summary>
    public static float PumpReach = 3.2f;
    public static float PumpDepth = 0.15f;

    /// <summary>A crank handle: what each turn of an engaged crank charges
    /// into the same battery the pump drinks from, capped at CrankHold.</summary>
    public static float CrankLitres = 6f;
    /// <summary>
    /// CrankHold is three turns' worth at CrankLitres 6.
    /// </summary>
    public static float CrankHold = 18f;
    public static double CrankEvery = 0.6;
    public static float PourRadius = 2.2f;
    public static float PourWet = 480f;
    public static double BucketEvery = 0.35;

    public static float ShoreReach = 4.5f;
    public static float ShoreWet = 60f;
    /// <summary>Seconds between waterings of a plot by the shore.</summary>
    public static double ShoreEvery = 20.0;

    public static float RainWet = 120f;
    public static float FlaskLitres = 1f;

    public static int PumpPower = 6;

    /// <summary>What the sprinklers there put back in.  A plot watered
    /// this way goes green in the sim too, so a builder's garden is one
    /// his people keep.</summary>
    public static float SprinklerFlow = 0.5f;

    /// <summary>Soak per second per sprinkler covering a plot, as a
    /// multiple of <see cref="FlowRules.SoakPerSecond"/>: the more of the
    /// plot sprinkled, the greener it greens.</summary>
    public static float SprinklerGain = 3.0f;

    /// <summary>What <see cref="SprinklerGain"/>-multiplied soak adds,
    /// once each time the plot's work ticks.</summary>
    public static float SprinklerWet = 150f;

    /// <summary>What the plot keeps for itself: below this, sprinkling
    /// has run dry and waits for the shore or the next rain.</summary>
    public static float SprinklerAsk = 90f;

    public static float WetMax = 900f;        // soak where a plot's own tab caps
    public static float WiltAfter = 1200f;    // dry seconds where the harvest holds
    /// <summary>The spout's own yield, in litres a second.</summary>
    public static float SpoutFlow = 2f;
    public static float SpoutRadius = 2.6f;
    public static float SpoutWet = 150f;

    /// <summary>The battery every machine in the game draws through.
    /// In/out = what it takes and gives at most.</summary>
    public static float BatteryCapacity = 60f;
    public static int BatteryIn = 8, BatteryOut = 8;

    /// <summary>The farthest a plot's perimeter stands from its crop
    /// boxes.</summary>
    public static float PlotReach = 5f;
}
