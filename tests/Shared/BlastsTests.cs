/*
 * Checks the TNT values, the blast falloff with distance, and the share a fixture takes from a
 * blast.
 */
using Game.Shared;

namespace Game.Tests;

public class BlastsTests
{
    [Fact]
    public void ABlastFallsOffToNothingAtItsRadius()
    {
        var tnt = Items.Builtin.First(i => i.Id == "tnt");
        // The TNT item's fields must match the Blasts constants.
        Assert.Equal((Blasts.TntFuse, Blasts.TntRadius, Blasts.TntDamage, Blasts.TntPieces, Blasts.TntLighter),
            (tnt.Fuse, tnt.Blast, tnt.BlastDamage, tnt.BlastPieces, tnt.Lighter));
        // Falloff is full at distance 0 or less, half at 3 and none at 9.
        Assert.Equal([1f, 0.5f, 0f, 1f], new[] { 0f, 3f, 9f, -1f }.Select(d => Blasts.Falloff(d, tnt.Blast)));
        // A radius of 0 gives no blast even at its centre.
        Assert.Equal(0f, Blasts.Falloff(0, 0));
    }

    [Fact]
    public void AFixtureOfMostlyStoneIsHard()
    {
        Assert.Equal(Blasts.HardShare, Blasts.PieceShare(Piece.Still));     // 5 stone, no wood
        Assert.Equal(Blasts.WoodShare, Blasts.PieceShare(Piece.Workbench)); // wood and sticks
    }
}
