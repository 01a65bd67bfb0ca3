/*
 * Tests how building pieces move through material tiers: the hammer's next step, upgrade and build
 * costs, names, hit points, blast factors and repair costs. Tiers belong to the stone shapes.
 * Wooden shapes report tier 0, and pieces without tiers, such as the chest, answer with null or
 * -1.
 */
using Game.Shared;

namespace Game.Tests;

public class MaterialsTests
{
    [Fact]
    public void TheHammerWalksAPieceUpOneTierAtATime()
    {
        // From the wooden wall the hammer goes to the stone shape; within that shape it climbs one
        // tier at a time, tier 4 is the last, and a chest has no next step.
        Assert.Equal((Piece.StoneWall, 0, 1), Materials.Next(Piece.Wall, 0));
        Assert.Equal((Piece.StoneWall, 2, 2), Materials.Next(Piece.StoneWall, 1));
        Assert.Null(Materials.Next(Piece.StoneWall, 4));
        Assert.Null(Materials.Next(Piece.Chest, 0));
        // Stepping a stone wall down to tier 0 gives back the wooden wall.
        Assert.Equal((Piece.Wall, 0, 0), Materials.Step(Piece.StoneWall, 3, 0));
        Assert.Equal(("stone", 6), Materials.UpgradeCost(Piece.Wall, 0));
        Assert.Equal(("emberglass", 3), Materials.UpgradeCost(Piece.StoneWall, 3));
        Assert.Equal(("emberglass", 2), Materials.UpgradeCost(Piece.StoneLowWall, 3));  // 1.5 rounds up
        // Zero as the third argument makes the same upgrade free.
        Assert.Equal(("emberglass", 0), Materials.UpgradeCost(Piece.StoneWall, 3, 0));
        Assert.Null(Materials.UpgradeCost(Piece.StoneWall, 4));
        // The wooden wall's build cost stays in wood whatever tier is passed.
        Assert.Equal(("wood", 6), Materials.Made(Piece.Wall, 3));
        Assert.Null(Materials.Made(Piece.Chest, 0));
        // Within the stone shape the name follows the tier, while the wooden shape keeps one name.
        Assert.Equal("Tawnite Wall", Materials.Name(Piece.StoneWall, 2));
        Assert.Equal(("Stone Wall", "Wooden Wall"), (Materials.Name(Piece.StoneWall, 1), Materials.Name(Piece.Wall, 2)));
    }

    [Fact]
    public void ALookHoldsOnlyTheTiersItCanBe()
    {
        // Of holds a tier to what the shape allows: a stone wall's 0 or 7 reads as 1, a wooden
        // wall is 0, and a chest is -1.
        Assert.Equal((1, 1, 3, 0, -1), (Materials.Of(Piece.StoneWall, 0), Materials.Of(Piece.StoneWall, 7),
            Materials.Of(Piece.StoneWall, 3), Materials.Of(Piece.Wall, 3), Materials.Of(Piece.Chest, 0)));
        Assert.Equal(("metal", null), (Materials.Surface(Piece.StoneWall, 3), Materials.Surface(Piece.Chest, 0)));
        // Index trims and ignores case; null or an unknown material gives -1.
        Assert.Equal((1, -1, -1), (Materials.Index(" Stone "), Materials.Index(null), Materials.Index("oak")));
        Assert.Equal((2, 1), (Materials.Units(Piece.Campfire), Materials.Units(Piece.PictureFrame)));
    }

    [Fact]
    public void HitPointsComeFromTheTierTheShapeAndTheStyle()
    {
        Assert.Equal(1500, Materials.Hp(Piece.StoneWall, 1));
        Assert.Equal(1900, Materials.Hp(Piece.StoneFence, 2));        // low pieces
        Assert.Equal(750, Materials.Hp(Piece.StoneFoundation, 1));    // a foundation's share
        // Glass on a tier-1 stone door gives 750, half the stone wall's 1500, the same figure as a
        // foundation's share.
        Assert.Equal(750, Materials.Hp(Piece.StoneDoor, 1, Doors.Glass));
        Assert.Equal(0.26f, Materials.BlastFactor(Piece.StoneWall, 2));
        // A piece without tiers falls back to its blast share.
        Assert.Equal(Blasts.PieceShare(Piece.Chest), Materials.BlastFactor(Piece.Chest, 0));
    }

    [Fact]
    public void AMendCostsItsShareOfThePiece()
    {
        Assert.Equal([("stone", 2)], Materials.RepairCost(Piece.StoneWall, 1, 40));       // 6 x 0.2, up
        Assert.Equal([("stone", 3)], Materials.RepairCost(Piece.StoneWall, 1, 500));      // held to 100
        // Zero damage costs nothing to mend, and so does zero as the fourth argument on the next
        // line.
        Assert.Empty(Materials.RepairCost(Piece.StoneWall, 1, 0));
        Assert.Empty(Materials.RepairCost(Piece.StoneWall, 1, 50, 0));
        // Without a tier, out of the catalogue's wood and stone.
        Assert.Equal([("wood", 1), ("stone", 1)], Materials.RepairCost(Piece.MetalWorkbench, 0, 50));
        // A picture frame has no materials to mend with.
        Assert.Empty(Materials.RepairCost(Piece.PictureFrame, 0, 100));
    }
}
