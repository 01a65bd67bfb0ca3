/*
 * Tests the sound name catalogue: which names are known, that the list is sorted with no
 * duplicates, and that every building piece maps to a material with all its action sounds. Names
 * are built by joining an action or a body to a suffix, so a gap in the catalogue shows up as an
 * unknown name.
 */
using Game.Shared;

namespace Game.Tests;

public class SoundNamesTests
{
    [Fact]
    public void KnownNamesAreThePlainOnesAndEachBodysOwn()
    {
        Assert.True(SoundNames.Known("click") && SoundNames.Known("wolfattack") && SoundNames.Known("rabbitidle"));
        Assert.False(SoundNames.Known("rabbitattack"));   // not a biter
        // Matching is case-sensitive, and null is simply unknown.
        Assert.False(SoundNames.Known("WolfIdle"));
        Assert.False(SoundNames.Known(null!));
        // All must already be in ordinal order with no repeats.
        Assert.Equal(SoundNames.All.Order(StringComparer.Ordinal), SoundNames.All);
        Assert.Equal(SoundNames.All.Count, SoundNames.All.Distinct().Count());
        Assert.All(SoundNames.Bodies, b => Assert.Contains(b + "death", SoundNames.All));
    }

    [Fact]
    public void EveryPieceSoundsLikeAMaterialThatHasItsSounds()
    {
        // The campfire sounds like stone, and an out-of-range index falls back to wood.
        Assert.Equal(("metal", "stone", "stone", "wood", "wood", "wood"), (SoundNames.Material((int)Piece.MetalWorkbench),
            SoundNames.Material((int)Piece.StoneWall), SoundNames.Material((int)Piece.Campfire), SoundNames.Material((int)Piece.Wall),
            SoundNames.Material((int)Piece.Chest), SoundNames.Material(-1)));
        // Each of the five actions joined to each piece's material must be a known name.
        foreach (var p in Enum.GetValues<Piece>())
            foreach (var act in new[] { "hit", "knock", "break", "place", "step" })
                Assert.True(SoundNames.Known(act + SoundNames.Material((int)p)), $"{act} for {p}");
    }
}
