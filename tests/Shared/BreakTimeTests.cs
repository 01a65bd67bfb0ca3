using Game.Shared;

namespace Game.Tests;

public class BreakTimeTests
{
    [Theory]
    [InlineData(Piece.Wall, 0, "", 3f)]
    [InlineData(Piece.Wall, 0, "wood", 1.8f)]                 // the right tool
    [InlineData(Piece.StoneFence, 1, "", 2.4f)]               // small pieces take at least 0.4 of a wall
    [InlineData(Piece.StoneFoundation, 3, "stone", 10.08f)]   // big ones at most 1.2
    [InlineData(Piece.Still, 0, "stone", 0.9f)]               // a fixture of stone
    [InlineData(Piece.Chest, 0, "stone", 1.5f)]
    [InlineData((Piece)999, 0, "", 0f)]
    public void TakingAPieceDownTakesItsTime(Piece p, int mat, string gathers, float seconds)
        => Assert.Equal(seconds, BreakTime.Seconds(p, mat, gathers), 4);
}
