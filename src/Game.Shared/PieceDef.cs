using System.Numerics;

namespace Game.Shared;

/// <summary>
/// Opens is a subset of Edge, Swings is Opens without Roller, and Ramp is Turns without Triangle.
/// Fixture depends on the order of PieceShape's members: it takes every shape from Pipe onward
/// except the two listed, so moving a member across Pipe changes it.
/// </summary>
public sealed record PieceDef(
    string Id, string Name, PieceShape Shape,
    int Wood, int Stone,
    bool StoneLook,
    bool Tiled = false)
{
    // Pieces that sit on a cell's edge.
    public bool Edge => Shape is PieceShape.Wall or PieceShape.Doorway or PieceShape.Fence
        or PieceShape.LowWall or PieceShape.Window or PieceShape.Door or PieceShape.Gate
        or PieceShape.DoubleDoor or PieceShape.Roller;

    // Pieces in a wall that can be passed through.
    public bool Opens => Shape is PieceShape.Doorway or PieceShape.Door or PieceShape.Gate
        or PieceShape.DoubleDoor or PieceShape.Roller;

    // A door that turns about a hinge, as opposed to the garage door, which rolls up into its frame.
    public bool Swings => Opens && Shape != PieceShape.Roller;

    // Ramps and stairs turn to meet the surface you aim at.
    public bool Turns => Shape is PieceShape.Slope or PieceShape.LowSlope or PieceShape.Stairs
        or PieceShape.Triangle;

    // The pieces that turn, less the roof triangle.
    public bool Ramp => Shape is PieceShape.Slope or PieceShape.LowSlope or PieceShape.Stairs;

    // Things that turn to face the player placing them.
    public bool Faces => Shape is PieceShape.Sign or PieceShape.Furnace or PieceShape.Smelter
        or PieceShape.Bench or PieceShape.Frame or PieceShape.Bed;

    // Fittings: they sit where set and stand free of the grid.
    public bool Fixture => Shape >= PieceShape.Pipe && Shape is not (
        PieceShape.Roller or PieceShape.Foundation);

    // Long thin runners: wire between equipment, a pipe between valves.
    public bool Span => Shape is PieceShape.Wire or PieceShape.Pipe;
}
