/*
 * Checks that the shared building tables agree with one another. Each Piece value must have one
 * def and one builtin item, and that item must have boxes and a recipe whose station and costs
 * match the def. Wood and stone pieces must pair up as twins. Materials must give different blast
 * shares and break times. A piece's boxes at a quarter turn must be its unturned boxes rotated.
 */
using System.Numerics;
using Game.Shared;

namespace Game.Tests;

public class DefsTests
{
    [Fact]
    public void EveryPieceIsOneItemWithItsModelAndRecipe()
    {
        // Defs.Pieces is indexed by (int)Piece, so its length must equal the enum's count. Builtin
        // item ids must also be distinct, so each def's id names exactly one item.
        Assert.Equal(Enum.GetValues<Piece>().Length, Defs.Pieces.Length);
        Assert.Equal(Items.Builtin.Length, Items.Builtin.Select(i => i.Id).Distinct().Count());
        for (var i = 0; i < Defs.Pieces.Length; i++)
        {
            var def = Defs.Pieces[i];
            var item = Assert.Single(Items.Builtin, it => it.Id == def.Id);
            Assert.Equal(i, item.Piece);
            Assert.NotEmpty(item.Boxes ?? []);
            // The recipe Recipes builds (its clash check ran to get here) is the def's counts.
            var recipe = Recipes.BuiltinFor(def.Id);
            Assert.NotNull(recipe);
            Assert.Equal(Defs.StationOf((Piece)i), recipe.Station);
            var cost = recipe.Cost();
            Assert.Equal(cost, item.Recipe);
            // GetValueOrDefault reads a missing wood or stone entry as 0, so a def with Wood 0
            // matches a recipe that has no wood entry at all.
            Assert.Equal(def.Wood, cost.GetValueOrDefault("wood"));
            Assert.Equal(def.Stone, cost.GetValueOrDefault("stone"));
            // The remaining cost entries must equal ExtraCost's (key, value) pairs as sequences,
            // so their order has to match as well as their contents.
            Assert.Equal(cost.Where(c => c.Key is not ("wood" or "stone")).Select(c => (c.Key, c.Value)),
                Defs.ExtraCost((Piece)i));
        }
    }

    [Fact]
    public void TwinsPairWoodAndStonePieces()
    {
        Assert.Equal(Piece.StoneWall, Materials.TwinOf(Piece.Wall));
        Assert.Equal(Piece.StoneFlatRoof, Materials.TwinOf(Piece.FlatRoof));
        Assert.Equal(Piece.Foundation, Materials.TwinOf(Piece.StoneFoundation));
        Assert.Null(Materials.TwinOf(Piece.Chest));
        // For each structural piece, TwinOf must give a value, or the ! below throws. The twin
        // must differ in StoneLook and have the same id once "stone_" is rewritten as "wood_".
        foreach (var p in Enum.GetValues<Piece>().Where(Materials.Structural))
        {
            var (a, b) = (Defs.Pieces[(int)p], Defs.Pieces[(int)Materials.TwinOf(p)!.Value]);
            Assert.NotEqual(a.StoneLook, b.StoneLook);
            Assert.Equal(a.Id.Replace("stone_", "wood_"), b.Id.Replace("stone_", "wood_"));
        }
    }

    [Fact]
    public void WoodStoneAndFixturesBlastAndBreakDifferently()
    {
        Assert.Equal(Blasts.WoodShare, Blasts.PieceShare(Piece.Wall));
        Assert.Equal(Blasts.HardShare, Blasts.PieceShare(Piece.StoneWall));
        Assert.Equal(Blasts.HardShare, Blasts.PieceShare(Piece.Battery)); // no wood or stone, but tawnite
        // The three break times must all differ, and the chest's must be the fixed
        // BreakTime.Fixture.
        var wall = BreakTime.Seconds(Piece.Wall, 0, "");
        var stone = BreakTime.Seconds(Piece.StoneWall, 1, "");
        var chest = BreakTime.Seconds(Piece.Chest, 0, "");
        Assert.Equal(3, new[] { wall, stone, chest }.Distinct().Count());
        Assert.Equal(BreakTime.Fixture, chest);
        Assert.Equal(Defs.PieceHp(Piece.Chest), Materials.Hp(Piece.Chest, 0));
    }

    [Fact]
    public void TurnedBoxesAreTheUnturnedOnesTurned()
    {
        // Boxes writes at most 8 boxes into the span it is given and returns how many it wrote.
        Span<Box> flat = stackalloc Box[8], turned = stackalloc Box[8];
        // Cell (3, -1) runs from x 6, z -2; a quarter turn about its middle takes (x, z) to (8 + z, 6 - x).
        static Vector3 Turn(Vector3 v) => new(8 + v.Z, v.Y, 6 - v.X);
        foreach (var p in Enum.GetValues<Piece>())
            foreach (var open in new[] { false, true })
            {
                var n = Defs.Boxes(p, 3, 2, -1, 0, flat, open);
                Assert.InRange(n, 1, 8);
                Assert.Equal(n, Defs.Boxes(p, 3, 2, -1, 1, turned, open));
                for (var i = 0; i < n; i++)
                {
                    Assert.True(flat[i].Min.X < flat[i].Max.X && flat[i].Min.Y < flat[i].Max.Y && flat[i].Min.Z < flat[i].Max.Z, $"{p} box {i}");
                    Assert.True(flat[i].Min.Y >= 1, $"{p} stands at y2 2, one metre up");
                    // A turn can swap which corner is smaller, so the Min and Max of the two
                    // turned corners are compared, within 1e-4, with the turned call's box at the
                    // same index.
                    var (a, b) = (Turn(flat[i].Min), Turn(flat[i].Max));
                    Assert.True(Vector3.Distance(Vector3.Min(a, b), turned[i].Min) < 1e-4f, $"{p} box {i}");
                    Assert.True(Vector3.Distance(Vector3.Max(a, b), turned[i].Max) < 1e-4f, $"{p} box {i}");
                }
            }
        // An open door's leaf stands elsewhere than a shut one's.
        Defs.Boxes(Piece.Door, 0, 0, 0, 0, flat, false);
        Defs.Boxes(Piece.Door, 0, 0, 0, 0, turned, true);
        Assert.NotEqual(flat[3].Max, turned[3].Max);
    }
}
