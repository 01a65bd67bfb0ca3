using System.Numerics;

namespace Game.Shared;

/// <summary>One thing a ray can meet: a span of local space, in metres.</summary>
public readonly record struct HitBox(float X0, float X1, float Y0, float Y1, float Z0, float Z1);

/// <summary>
/// Where a strike lands. The game's model and every plugin's go through this, so what is hit
/// and what is struck are always the same statement and the same numbers.
/// </summary>
public static class Hit
{
    /// <summary>
    /// Rock and Ore ignore variant. A tree variant not listed here, 0 and 2 among them, gets Pine.
    /// Any other kind is a cactus at 1, caps at 2, and a bush otherwise.
    /// </summary>
    public static HitBox[] Node(NodeKind kind, int variant) => kind switch
    {
        NodeKind.Tree => variant switch { 1 => Leafy, 3 => DeadTree, 4 => Birch, 5 => Palm, 6 => Oak, 7 => Spire, _ => Pine },
        NodeKind.Rock => Rock,
        NodeKind.Ore  => Ore,
        _ when variant == 1 => Cactus,
        _ when variant == 2 => Caps,
        _ => Bush,
    };

    /// <summary>A vector of world space into the local space of an object facing yaw, scaled.</summary>
    private static Vector3 Local(Vector3 v, float yaw, float scale)
    {
        float c = MathF.Cos(yaw), s = MathF.Sin(yaw);
        // This rotates about Y by yaw, then divides by scale, so boxes are tested in unscaled
        // model units. Corners applies the inverse rotation, so the wireframe matches the test.
        return new Vector3(v.X * c - v.Z * s, v.Y, v.X * s + v.Z * c) / scale;
    }

    /// <summary>
    /// The nearest thing a ray meets, by slabs in that object's own space - so a rotated and a scaled
    /// tree are hit with the shape the model is drawn with. <paramref name="part"/> is -1 on a miss.
    /// </summary>
    public static bool Ray(HitBox[] boxes, Vector3 pos, float yaw, float scale, Vector3 o, Vector3 d, out float t, out int part)
    {
        t = float.MaxValue;
        part = -1;
        // A zero or negative scale is taken as 1, since the transform divides by it.
        if (scale <= 0) scale = 1;
        // The direction goes through the same linear map as the point, so t measures along d
        // itself. With a unit-length d, t is in world metres.
        Vector3 p = Local(o - pos, yaw, scale), dir = Local(d, yaw, scale);
        for (int i = 0; i < boxes.Length; i++)
        {
            var b = boxes[i];
            // t0 starts at 0, so a box behind the origin is missed, and a ray that starts inside a
            // box hits it at t = 0.
            float t0 = 0, t1 = float.MaxValue;
            // Only a strictly nearer box replaces the hit, so on a tie the earlier box keeps it.
            // part is that box's index in the array.
            if (Slab(p.X, dir.X, b.X0, b.X1, ref t0, ref t1) && Slab(p.Y, dir.Y, b.Y0, b.Y1, ref t0, ref t1) && Slab(p.Z, dir.Z, b.Z0, b.Z1, ref t0, ref t1) && t0 < t)
            {
                t = t0;
                part = i;
            }
        }
        return part >= 0;
    }

    private static bool Slab(float o, float d, float min, float max, ref float t0, ref float t1)
    {
        // A ray parallel to this slab never crosses its faces, so it passes only if its origin
        // already lies between them.
        if (MathF.Abs(d) < 1e-7f) return o >= min && o <= max;
        float a = (min - o) / d, b = (max - o) / d;
        if (a > b) (a, b) = (b, a);
        if (a > t0)  t0 = a;
        if (b < t1) t1 = b;
        return t0 <= t1;
    }

    /// <summary>
    /// How far the nearest of these boxes is from a point: zero when the point is inside one.
    /// </summary>
    public static float Distance(HitBox[] boxes, Vector3 pos, float yaw, float scale, Vector3 point)
    {
        if (scale <= 0) scale = 1;
        Vector3 p = Local(point - pos, yaw, scale);
        float best = float.MaxValue;
        foreach (var b in boxes)
        {
            float dx = MathF.Max(0, MathF.Max(b.X0 - p.X, p.X - b.X1));
            float dy = MathF.Max(0, MathF.Max(b.Y0 - p.Y, p.Y - b.Y1));
            float dz = MathF.Max(0, MathF.Max(b.Z0 - p.Z, p.Z - b.Z1));
            float d  = MathF.Sqrt(dx * dx + dy * dy + dz * dz);
            if (d < best) best = d;
        }
        // This converts back to world metres. For example, a point 0.5 outside a box at scale 2 is
        // 1 metre away.
        return best * scale;
    }

    /// <summary>The eight corners of a box, in the world, for the wireframe that shows what a swing is tested against.</summary>
    public static void Corners(HitBox b, Vector3 pos, float yaw, float scale, Span<Vector3> into)
    {
        if (scale <= 0) scale = 1;
        float c = MathF.Cos(yaw), s = MathF.Sin(yaw);
        // Bits 0, 1 and 2 of i pick the X, Y and Z side. For example, i = 5 gives X1, Y0, Z1.
        for (int i = 0; i < 8; i++)
        {
            float x = ((i & 1) == 0 ? b.X0 : b.X1) * scale;
            float y = ((i & 2) == 0 ? b.Y0 : b.Y1) * scale;
            float z = ((i & 4) == 0 ? b.Z0 : b.Z1) * scale;
            into[i] = pos + new Vector3(x * c + z * s, y, -x * s + z * c);
        }
    }

    /// <summary>Someone else's body: the torso and legs, then the head.</summary>
    public static readonly HitBox[] Player = [new HitBox(-0.40f, 0.40f, 0.0f, 1.46f, -0.26f, 0.26f), new HitBox(-0.24f, 0.24f, 1.40f, 1.90f, -0.24f, 0.24f)];

    public static readonly HitBox[] Drop = [new HitBox(-0.42f, 0.42f, -0.05f, 0.62f, -0.42f, 0.42f)];

    /// <summary>
    /// The boxes overlap in height, so one ray may pass through two of them. Ray reports the nearer
    /// box by its index, so reordering these changes the part callers get.
    /// </summary>
    private static readonly HitBox[] Pine =
    [
        new HitBox(-0.42f, 0.42f, -0.4f, 1.6f, -0.42f, 0.42f),
        new HitBox(-1.35f, 1.35f, 1.1f, 2.5f, -1.35f, 1.35f),
        new HitBox(-0.95f, 0.95f, 2.5f, 4.1f, -0.95f, 0.95f),
        new HitBox(-0.55f, 0.55f, 4.1f, 6.2f, -0.55f, 0.55f),
    ];
    private static readonly HitBox[] Leafy =
    [
        new HitBox(-0.44f, 0.44f, -0.4f, 2.6f, -0.44f, 0.44f),
        new HitBox(-1.5f, 1.5f, 2.3f, 5.1f, -1.5f, 1.5f),
    ];
    private static readonly HitBox[] DeadTree =
    [
        new HitBox(-0.5f, 0.5f, -0.4f, 3.5f, -0.5f, 0.5f),
        new HitBox(-1f, 1f, 1.6f, 4.3f, -1f, 1f),
    ];
    private static readonly HitBox[] Rock = [new HitBox(-0.85f, 0.85f, -0.3f, 0.9f, -0.8f, 0.8f)];
    private static readonly HitBox[] Cactus =
    [
        new HitBox(-0.4f, 0.4f, -0.3f, 2.9f, -0.4f, 0.4f),
        new HitBox(-0.95f, 0.95f, 0.5f, 2.1f, -0.95f, 0.95f),
    ];
    private static readonly HitBox[] Bush = [new HitBox(-0.85f, 0.85f, -0.1f, 1.15f, -0.85f, 0.85f)];
    private static readonly HitBox[] Birch =
    [
        new HitBox(-0.32f, 0.32f, -0.4f, 3.3f, -0.32f, 0.32f),
        new HitBox(-1.15f, 1.15f, 2.9f, 6.0f, -1.15f, 1.15f),
    ];
    private static readonly HitBox[] Palm =
    [
        new HitBox(-0.34f, 0.34f, -0.4f, 4.7f, -0.34f, 0.34f),
        new HitBox(-1.7f, 1.7f, 4.3f, 5.5f, -1.7f, 1.7f),
    ];
    private static readonly HitBox[] Oak =
    [
        new HitBox(-0.62f, 0.62f, -0.4f, 3.0f, -0.62f, 0.62f),
        new HitBox(-2.4f, 2.4f, 2.6f, 6.5f, -2.4f, 2.4f),
    ];
    private static readonly HitBox[] Spire =
    [
        new HitBox(-0.42f, 0.42f, -0.4f, 2.4f, -0.42f, 0.42f),
        new HitBox(-1.35f, 1.35f, 1.8f, 4.2f, -1.35f, 1.35f),
        new HitBox(-0.95f, 0.95f, 4.2f, 6.4f, -0.95f, 0.95f),
        new HitBox(-0.50f, 0.50f, 6.4f, 8.6f, -0.50f, 0.50f),
    ];
    private static readonly HitBox[] Caps = [new HitBox(-0.5f, 0.5f, -0.05f, 0.55f, -0.5f, 0.5f)];
    private static readonly HitBox[] Ore  = [new HitBox(-0.85f, 0.85f, -0.3f, 1.05f, -0.8f, 0.8f)];

    /// <summary>
    /// How far past its model a swing still hits, as a default.
    /// </summary>
    public const float Slack = 1.2f;

    /// <summary>
    /// How far past the model a swing can still land on the chest, as a default.
    /// </summary>
    public const float Chest = 1.2f;
}
