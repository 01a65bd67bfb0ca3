namespace Game.Shared;

/// <summary>
/// The numbers of the world's own water: springs, ponds and rivers.
///
/// Tunable as one group, `/tune hydro`.
/// </summary>
[Tunable(
    "hydro",
    "Water that runs by itself: springs, ponds and rivers")]
public static class HydroRules
{
    /// <summary>
    /// How far a surface may be from being level before it moves.
    /// </summary>
    public static float Roughness = 0.06f;

    /// <summary>
    /// How much of a square's depth runs on down a slope.
    /// </summary>
    public static float RiverShare = 0.8f;

    /// <summary>
    /// How much of a spring's flow is its own square.
    /// </summary>
    public static float SpringBury = 0.6f;

    /// <summary>The fastest a square can take what is already in it.</summary>
    public static float MaxSpeed = 4f;

    /// <summary>How deep a square has to be to take part at all. In metres.</summary>
    public static float WetDepth = 0.01f;

    /// <summary>Below this a square is held still rather than recomputed forever.</summary>
    public static float CalmDepth = 0.0004f;

    /// <summary>How many squares a tick may spend on this, so a wide river cannot take a tick away.</summary>
    public static int MaxSquares = 400;

    /// <summary>How often the changed water is sent.</summary>
    public static float SendSeconds = 0.25f;

    /// <summary>
    /// How much one square may change before it is worth sending.
    /// </summary>
    public static float SendDepth = 0.005f;
}
