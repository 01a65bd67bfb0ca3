/*
 * Checks the crafting recipes: matching a filled grid against a list of recipes, reading shaped
 * layouts from rows of letters, laying a recipe back into a grid, and working out craft time and
 * station. Grid builds each test grid from one-letter cells, so each case reads as a small
 * picture, row by row.
 */
using Game.Shared;

namespace Game.Tests;

public class RecipesTests
{
    /// <summary>
    /// S, K, W and M become stone, stick, wood and meat, and anything else, such as ".", an empty
    /// cell; nine cells make a 3 by 3 grid and four a 2 by 2.
    /// </summary>
    static string[] Grid(params string[] cells) => cells.Select(c => c switch { "S" => "stone", "K" => "stick", "W" => "wood", "M" => "meat", _ => "" }).ToArray();

    [Fact]
    public void AGridMakesTheRecipeLaidInIt()
    {
        var pickaxe = Recipes.BuiltinFor("pickaxe")!;
        // Match must give back the very same instance that Lay laid out, not an equal copy.
        Assert.Same(pickaxe, Recipes.Match(Recipes.Builtin, Recipes.Lay(pickaxe, 3)!, 3));
        // Mirrored and moved aside, it still fits; upside down it does not.
        Assert.Equal("axe", Recipes.Match(Recipes.Builtin, Grid(".", "S", "S", ".", "K", "S", ".", "K", "."), 3)?.Item);
        Assert.Null(Recipes.Match(Recipes.Builtin, Grid("K", ".", ".", "S", ".", ".", "S", ".", "."), 3));
        // A shapeless recipe fits wherever its parts lie, but only with nothing else in the grid.
        Assert.Equal("roast_meat", Recipes.Match(Recipes.Builtin, Grid("W", ".", ".", "M"), 2)?.Item);
        // The extra stick leaves more in the grid than roast_meat's parts, so nothing fits.
        Assert.Null(Recipes.Match(Recipes.Builtin, Grid("W", "K", ".", "M"), 2));
        Assert.Null(Recipes.Match(Recipes.Builtin, Grid(".", ".", "."), 2));
    }

    [Fact]
    public void AShapedFitWinsAndTheFirstShapelessOneOtherwise()
    {
        // loose and loose2 hold the same two parts in the opposite order, and shaped lays wood
        // then stick in one row, as in the top row of grid.
        var loose = Recipes.Shapeless("a", "a", 1, null, ("wood", 1), ("stick", 1));
        var loose2 = Recipes.Shapeless("b", "b", 1, null, ("stick", 1), ("wood", 1));
        var shaped = Recipes.Shaped("c", "c", 1, null, ["WK"], Recipes.Letters)!;
        var grid = Grid("W", "K", ".", ".");
        // The shaped recipe wins even though loose comes first in the list.
        Assert.Same(shaped, Recipes.Match([loose, shaped], grid, 2));
        Assert.Same(loose, Recipes.Match([loose, loose2], grid, 2));
        // A mirrored row still counts as the same recipe, but the parts stacked in a column do
        // not.
        Assert.True(Recipes.Same(shaped, Recipes.Shaped("d", "d", 1, null, ["KW"], Recipes.Letters)!));
        Assert.False(Recipes.Same(shaped, Recipes.Shaped("d", "d", 1, null, ["K", "W"], Recipes.Letters)!));
        Assert.True(Recipes.Same(loose, loose2));
        Assert.False(Recipes.Same(loose, shaped));
    }

    [Fact]
    public void ALayoutThatCannotBeReadGivesNoRecipe()
    {
        // Four cells wide or four tall, an unknown letter, rows with no part in them, or no rows
        // at all each give null.
        Assert.Null(Recipes.Shaped("a", "a", 1, null, ["WWWW"], Recipes.Letters));
        Assert.Null(Recipes.Shaped("a", "a", 1, null, ["Z"], Recipes.Letters));
        Assert.Null(Recipes.Shaped("a", "a", 1, null, ["..", ". "], Recipes.Letters));
        Assert.Null(Recipes.Shaped("a", "a", 1, null, [], Recipes.Letters));
        Assert.Null(Recipes.Shaped("a", "a", 1, null, ["W", "W", "W", "W"], Recipes.Letters));
        // Blank rows and columns round the one wood are trimmed to a 1 by 1 shape, and a count of
        // 0 comes back as 1.
        var r = Recipes.Shaped("a", "a", 0, null, [".W.", "..."], Recipes.Letters)!;
        Assert.Equal((1, 1, 1, "wood"), (r.N, r.W, r.H, Assert.Single(r.Cells!)));
        // Laying out: too big for the grid gives null, and parts go in the order of their ids.
        Assert.Null(Recipes.Lay(Recipes.BuiltinFor("chest")!, 2));
        // Five wood cannot go into the four cells of a 2 by 2 grid.
        Assert.Null(Recipes.Lay(Recipes.Shapeless("x", "x", 1, null, ("wood", 5)), 2));
        Assert.Equal(["meat", "wood", "", ""], Recipes.Lay(Recipes.BuiltinFor("roast_meat")!, 2)!);
        Assert.Null(Recipes.Trim(["wood"], 2));
    }

    [Fact]
    public void ACraftTakesItsIngredientsTimeAndStation()
    {
        // Two wood and two sticks are 1.4 s of work, snapped to 1.5; halves round to even.
        Assert.Equal(1.5f, Recipes.TimeFor(Recipes.Shapeless("x", "x", 1, null, ("wood", 2), ("stick", 2))));
        Assert.Equal(2f, Recipes.TimeFor(Recipes.Shapeless("x", "x", 1, null, ("stick", 5), ("stone", 3)), piece: true));
        Assert.Equal(Recipes.MinTime, Recipes.TimeFor(Recipes.Shapeless("x", "x", 1, null, ("stick", 1))));
        // Ten emberglass reaches MaxTime, and an id that is not known gives MinTime, like a single
        // stick.
        Assert.Equal(Recipes.MaxTime, Recipes.TimeFor(Recipes.Shapeless("x", "x", 1, null, ("emberglass", 10))));
        Assert.Equal(Recipes.MinTime, Recipes.TimeFor(Recipes.Shapeless("x", "x", 1, null, ("what", 1))));
        // Built in: worked out, halved for a piece, cooked, or set.
        Assert.Equal((3.5f, 1f, Recipes.CookSecs, 30f), (Recipes.BuiltinFor("pickaxe")!.Secs, Recipes.BuiltinFor("wood_wall")!.Secs,
            Recipes.BuiltinFor("roast_meat")!.Secs, Recipes.BuiltinFor("tnt")!.Secs));
        // Three wide goes to a workbench; the item takes the recipe's cost and station.
        var pick = Items.Builtin.First(i => i.Id == "tawnite_pickaxe");
        // Each part's count is kept, and the tawnite pickaxe needs workbench2 rather than
        // workbench.
        Assert.Equal(new Dictionary<string, int> { ["tawnite"] = 3, ["stick"] = 2 }, pick.Recipe);
        Assert.Equal("workbench2", pick.Station);
        // The stick recipe needs no station, and wood has no recipe at all.
        Assert.Equal(("workbench", null, null), (Items.Builtin.First(i => i.Id == "pickaxe").Station,
            Items.StationFor(Recipes.BuiltinFor("stick")!), Items.Builtin.First(i => i.Id == "wood").Recipe));
    }

    [Theory]
    [InlineData(90.5f, "1 min 30 s")]
    [InlineData(60f, "1 min")]
    [InlineData(2.5f, "2.5 s")]
    [InlineData(12.5f, "12 s")]
    [InlineData(3f, "3 s")]
    public void TimeTextReadsAsAPersonWould(float secs, string text) => Assert.Equal(text, Recipes.TimeText(secs));
}
