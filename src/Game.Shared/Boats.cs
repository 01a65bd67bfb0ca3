using System.Numerics;

namespace Game.Shared;

/// <summary>
/// A boat as the world reasons about it: a hull outline, and where it sits and how it leans on
/// the ground or the water beneath it.
/// </summary>
[Tunable("boats", "Boats")]
public static class Boats
{
    /// <summary>Half the hull's width.</summary>
    public const float HalfWidth = 0.62f;
    /// <summary>The stern, boat-local.</summary>
    public const float Stern = -1.12f;
    /// <summary>Where the side ends and the bow begins.</summary>
    public const float Shoulder = 0.9f;
    /// <summary>The bow, boat-local.</summary>
    public const float Bow = 1.72f;
    public const float Keel = -0.2f;
    public const float Floor = -0.105f;
    public const float Rail = 0.4f;
    public const float Inner = 0.22f;

    /// <summary>World position of the boat-local point (lx,lz).</summary>
    public static (float X, float Z) World(float bx, float bz, float yaw, float lx, float lz)
    {
        // This rotates the local point by yaw and adds the boat's position. A yaw of 0 leaves
        // local axes equal to world axes.
        float s = MathF.Sin(yaw), c = MathF.Cos(yaw);
        return (bx + lx * c + lz * s, bz - lx * s + lz * c);
    }

    /// <summary>The boat-local position of the world point (x,z).</summary>
    public static (float LX, float LZ) Local(float bx, float bz, float yaw, float x, float z)
    {
        // This is the exact inverse of World, so World(Local(x, z)) gives back (x, z) up to
        // rounding.
        float s = MathF.Sin(yaw), c = MathF.Cos(yaw);
        float dx = x - bx, dz = z - bz;
        return (dx * c - dz * s, dx * s + dz * c);
    }

    /// <summary>
    /// How far outside the hull outline a boat-local point lies (negative inside), and the outward
    /// normal of the side it is measured against.
    /// </summary>
    public static float Edge(float lx, float lz, out float nx, out float nz)
    {
        // The outline is convex, so the largest signed distance to its side lines is negative
        // inside and zero on the hull. Outside near a corner it is less than the straight distance
        // to that corner. The default normal is always replaced on the first side.
        float inner = float.NegativeInfinity;
        nx = 0; nz = -1;
        for (int i = 0; i < Outline.Length; i++)
        {
            var a = Outline[i];
            var b = Outline[(i + 1) % Outline.Length];
            float ex = b.X - a.X, ez = b.Z - a.Z;
            float len = MathF.Sqrt(ex * ex + ez * ez);
            // This is the side's left-hand perpendicular. It points outward because Outline runs
            // up the left side, round the bow and down the right. No two neighbouring points
            // coincide, so len is never zero.
            float tx = -ez / len, tz = ex / len;
            float d = (lx - a.X) * tx + (lz - a.Z) * tz;
            if (d > inner) { inner = d; nx = tx; nz = tz; }
        }
        return inner;
    }

    /// <summary>
    /// Where the boat sits and how she leans. Afloat when the water over her centre clears the
    /// highest ground under her by <see cref="Draught"/>; otherwise she lies on the ground, pitched
    /// and rolled to follow it within <see cref="MaxTilt"/>, with the lean reduced if it would put
    /// her below the water line.
    /// </summary>
    public static Pose Rest(WorldGen gen, float x, float z, float yaw)
    {
        // Height at each of the feeling points (boat-local), in the world frame: ground only.
        Span<float> g = stackalloc float[Feel.Length];
        float dry = float.NegativeInfinity;   // the highest ground under her
        for (int k = 0; k < Feel.Length; k++)
        {
            var (qx, qz) = World(x, z, yaw, Feel[k].X, Feel[k].Z);
            g[k] = gen.HeightAt(qx, qz);
            if (g[k] > dry) dry = g[k];
        }

        float sea = gen.Sea(x, z);
        // Both tests must pass. The water must cover the ground at the centre, and the highest
        // felt ground must sit at least Draught below sea level.
        if (gen.HeightAt(x, z) < sea && sea - dry >= Draught)
            return new Pose(sea, 0, 0, true, dry, sea);

        // Pitch along the fore and aft line, roll across it, each within the tilt limit.
        float maxPitch = MathF.Tan(Math.Clamp(MaxTilt, 0f, 0.6f));
        // Feel[0] and Feel[9] are the centreline points at z -1.08 and 0.85, giving a 1.93 m
        // baseline. Reordering Feel breaks this.
        float along = Math.Clamp((g[9] - g[0]) / (Feel[9].Z - Feel[0].Z), -maxPitch, maxPitch);
        // The right points (5, 8, at x 0.58) are averaged against the left points (4, 7) over 1.16
        // m. Example: right ground 0.2 higher at both gives 0.4 / 2.32 ≈ 0.17.
        float across = Math.Clamp((g[8] + g[5] - g[7] - g[4]) / (2 * (Feel[8].X - Feel[7].X)), -maxPitch, maxPitch);

        // Below the water line at full lean: bisect for the largest share of the lean that keeps her at it.
        float lean = 1;
        float y = Lie(g, along, across, 1);
        if (y < sea)
        {
            float lo = 0, hi = 1;
            // Twelve halvings pin the share to within 1/4096. If no share keeps her at the water
            // line, lo stays 0 and she lies level.
            for (int it = 0; it < 12; it++)
            {
                float mid = (lo + hi) / 2;
                if (Lie(g, along, across, mid) >= sea) lo = mid; else hi = mid;
            }
            lean = lo;
            y = Lie(g, along, across, lean);
        }
        return new Pose(y, -MathF.Atan(along * lean), MathF.Atan(across * lean), false, dry, sea);
    }

    /// <summary>
    /// Where a boat lies with a given lean: high enough that no feeling point is below the ground
    /// under it, less <see cref="Keel"/>, plus a small clearance.
    /// </summary>
    static float Lie(ReadOnlySpan<float> ground, float along, float across, float lean)
    {
        float hit = float.NegativeInfinity;
        for (int k = 0; k < Feel.Length; k++)
            hit = MathF.Max(hit, ground[k] - lean * (along * Feel[k].Z + across * Feel[k].X));
        // Subtracting Keel lifts the origin 0.2 so the keel, not the origin, meets the ground,
        // with 4 cm to spare. With ground 1.0 and no lean, Y is 1.24.
        return hit - Keel + 0.04f;
    }

    /// <summary>The rotation for a pose's lean: roll about Z, then pitch about X.</summary>
    public static Matrix4x4 Lean(in Pose p)
    {
        if (p.Pitch == 0 && p.Roll == 0) return Matrix4x4.Identity;
        return Matrix4x4.CreateRotationZ(p.Roll) * Matrix4x4.CreateRotationX(p.Pitch);
    }

    /// <summary>
    /// Whether a boat holding <paramref name="from"/> may hold <paramref name="to"/>, having come
    /// <paramref name="dist"/> metres to get there. Into the water always; aground above the water,
    /// only up a rise of at most <see cref="DragRise"/> a metre; otherwise no higher than where she
    /// is, or than just under the water line.
    /// </summary>
    public static bool MayGo(in Pose from, in Pose to, float dist, float slack = 0.004f)
    {
        if (to.Afloat) return true;
        // This branch covers a boat aground and more than 3 cm above sea level, and also a NaN Y
        // or Sea. Example: over 2 m she may rise 0.1 m plus slack.
        if (!from.Afloat && !(from.Y <= from.Sea + 0.03f)) return to.Top <= from.Top + DragRise * dist + slack;
        // This covers a boat afloat or at the water line. She may not end higher than her current
        // top or just under sea level, whichever is higher.
        return to.Top <= MathF.Max(from.Top, from.Sea - Draught) + slack;
    }

    /// <summary>How much water over the ground under her floats her.</summary>
    public static float Draught = 0.24f;
    public static float DragSpeed = 1.3f;
    /// <summary>How fast the ground may rise under her per metre of her going when she is dragged.</summary>
    public static float DragRise = 0.05f;
    /// <summary>How far over she may lean.</summary>
    public static float MaxTilt = 0.3f;

    public static float Apart = 1.3f;
    public static float RailStep = 0.3f;

    /// <summary>
    /// Edge relies on this order and on the shape staying convex.
    /// </summary>
    static readonly (float X, float Z)[] Outline =
    {
        (-HalfWidth, Stern), (-HalfWidth, Shoulder), (0, Bow), (HalfWidth, Shoulder), (HalfWidth, Stern),
    };

    /// <summary>The boat-local points at which the ground under her is felt.</summary>
    static readonly (float X, float Z)[] Feel =
    {
        (0, -1.08f), (-0.56f, -1.08f), (0.56f, -1.08f),   // the stern
        (0, -0.45f), (-0.58f, -0.45f), (0.58f, -0.45f),
        (0,  0.20f), (-0.58f, 0.20f),  (0.58f, 0.20f),
        (0,  0.85f), (-0.56f, 0.85f),  (0.56f, 0.85f),
        (0,  1.30f), (-0.30f, 1.30f),  (0.30f, 1.30f),    // the bow
        (0,  1.70f),                                       // the tip
    };

    /// <summary>
    /// Where she lies and which way she leans, with the ground top and sea level <see cref="Rest"/> measured.
    /// </summary>
    public readonly record struct Pose(float Y, float Pitch, float Roll, bool Afloat, float Top = 0, float Sea = 0);
}
