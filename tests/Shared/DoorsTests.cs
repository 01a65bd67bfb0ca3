/*
 * Checks door styles: which pieces can wear one, how styles cycle, which level each needs, what HP
 * share and material each costs, and how a styled door is named.
 */
using Game.Shared;

namespace Game.Tests;

public class DoorsTests
{
    [Fact]
    public void OnlyDoorsWearAStyleAndItCycles()
    {
        // Only doors keep a style. An out-of-range style or a non-door gives Plain.
        Assert.Equal((Doors.Glass, Doors.Plain, Doors.Plain), (Doors.Of(Piece.Door, 2), Doors.Of(Piece.Door, 9), Doors.Of(Piece.Wall, 2)));
        // Next steps from style 1 to Glass and wraps from 3 to Plain.
        Assert.Equal((Doors.Glass, Doors.Plain, Doors.Plain), (Doors.Next(Piece.StoneDoubleDoor, 1), Doors.Next(Piece.Door, 3), Doors.Next(Piece.Wall, 1)));
        Assert.Equal((true, false, false), (Doors.Glazed(Piece.Door, Doors.Window), Doors.Glazed(Piece.Door, Doors.Barred), Doors.Glazed(Piece.Wall, Doors.Window)));
        Assert.Equal((2, -1, -1), (Doors.Index(" GLASS "), Doors.Index(null!), Doors.Index("oak")));
        // A glass door keeps half its HP, and other pieces keep all of it.
        Assert.Equal((0.5f, 1f), (Doors.HpShare(Piece.Door, Doors.Glass), Doors.HpShare(Piece.Wall, Doors.Glass)));
        // An unknown style needs the same level as Plain.
        Assert.Equal((14, 1, 1), (Doors.Level(Doors.Barred), Doors.Level(Doors.Plain), Doors.Level(99)));
    }

    [Fact]
    public void AStyleCostsItsMaterialDoubledForADoubleDoor()
    {
        Assert.Equal(("glass", 5), Doors.Cost(Piece.Door, Doors.Glass));
        // A double door costs twice the glass of a single door.
        Assert.Equal(("glass", 10), Doors.Cost(Piece.DoubleDoor, Doors.Glass));
        // The third argument scales the cost: 10 × 0.5 = 5.
        Assert.Equal(("glass", 5), Doors.Cost(Piece.DoubleDoor, Doors.Glass, 0.5));
        Assert.Equal(("glass", 1), Doors.Cost(Piece.Door, Doors.Window, 0.3));
        Assert.Equal(("tawnite", 3), Doors.Cost(Piece.StoneDoor, Doors.Barred));
        // Plain costs nothing, and so does a factor of 0 or a piece that is not a door.
        Assert.Null(Doors.Cost(Piece.Door, Doors.Plain));
        Assert.Null(Doors.Cost(Piece.Door, Doors.Glass, 0));
        Assert.Null(Doors.Cost(Piece.Wall, Doors.Glass));
    }

    [Fact]
    public void ADoorIsNamedForItsMaterialAndStyle()
    {
        // Material index 2 names Tawnite and 3 names Veldrite.
        Assert.Equal("Tawnite Glass Door", Doors.Name(Piece.StoneDoor, 2, Doors.Glass));
        Assert.Equal("Veldrite Window Double Door", Doors.Name(Piece.StoneDoubleDoor, 3, Doors.Window));
        // An unknown style adds no word, and a wall ignores the style.
        Assert.Equal("Wooden Door", Doors.Name(Piece.Door, 0, 9));
        Assert.Equal("Stone Wall", Doors.Name(Piece.StoneWall, 1, Doors.Glass));
    }
}
