/*
 * A box stored as two corner points, kept exactly as passed.
 */
using System.Numerics;

namespace Game.Shared;

public struct Box
{
    public Vector3 Min;
    public Vector3 Max;
    public Box(Vector3 min, Vector3 max) { Min = min; Max = max; }
}
