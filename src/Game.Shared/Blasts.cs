namespace Game.Shared;

/// <summary>Fuses, charges and how a blast's damage is shared out.</summary>
[Tunable("blasts", "Fuses and blasts")]
public static class Blasts
{
    public const float TntFuse = 3.5f, TntRadius = 6f, TntDamage = 90f, TntPieces = 480f;
    public const int TntStack = 16;
    /// <summary>The fuse lighter's item id.</summary>
    public const string TntLighter = "fuse_lighter";
    /// <summary>The floor of how long a fuse may run.</summary>
    public const float MinFuse = 0.2f;
    public const float MaxFuse = 60f;
    public const float MaxRadius = 40f;
    public const float MaxDamage = 10000f;
    public const float MaxPieces = 1000000f;
    /// <summary>
    /// This is 480 / 90 ≈ 5.33. It follows TntPieces and TntDamage if either changes.
    /// </summary>
    public const float PiecesPerDamage = TntPieces / TntDamage;
    public const float View = 230f;
    public const float Lift = 0.15f;

    public const float ChestUp = 0.9f, HeadUp = 0.7f, MobUp = 0.5f;
    public const int Knocked = 16;
    public const float KnockNear = 1.8f, KnockFar = 0.4f, KnockStep = 1.5f;

    // --- What a blast is worth, per piece --------------------------------
    /// <summary>The share a wooden piece takes.</summary>
    public static float WoodShare = 1f;
    /// <summary>The share a stone piece, or one built with hard ore, takes.</summary>
    public static float HardShare = 0.3f;

    public static int MaxCharges = 64;
    public static int PileAtOnce = 8;
    public static double PerSecond = 16, Burst = 3;
    public static double ChainDelay = 0.3, ChainStep = 0.07;

    /// <summary>
    /// The share of a blast a piece takes, from what it is made of: stone-looking, mostly stone,
    /// or built with tawnite, veldrite or emberglass is hard; anything else is wood.
    /// </summary>
    public static float PieceShare(Piece p)
    {
        // p must be a valid index into Defs.Pieces.
        var d = Defs.Pieces[(int)p];
        // When stone and wood counts are equal this test fails, and the piece is judged only by
        // its extra cost.
        if (d.StoneLook || d.Stone > d.Wood) return HardShare;
        // A single listed ore among the extra costs makes the piece hard, whatever the amount.
        foreach (var (it, _) in Defs.ExtraCost(p))
            if (it is "tawnite" or "veldrite" or "emberglass") return HardShare;
        return WoodShare;
    }

    /// <summary>The share of a blast's damage a point this far from the charge keeps: linear, none at the radius.</summary>
    public static float Falloff(float distance, float radius)
        => radius <= 0 ? 0 : Math.Clamp(1 - distance / radius, 0, 1);
}
