/*
 * Tests the Balance table of tunable values, which are looked up by trimmed, lower-case key. Set
 * writes through to the game's static fields, Differing lists values away from their usual ones,
 * and Apply resets everything before applying a list. Each test ends with Apply(null) so later
 * tests see the usual values.
 */
using Game.Shared;

namespace Game.Tests;

/// <summary>Balance changes global values: every test that tunes or reads tuned values sits in this collection.</summary>
[CollectionDefinition("Balance")]
public class BalanceCollection;

/// <summary>
/// Tests in one xUnit collection never run in parallel, so no two of them change the shared values
/// at once.
/// </summary>
[Collection("Balance")]
public class BalanceTests
{
    [Fact]
    public void AValueIsFoundSetAndPutBackByKey()
    {
        var found = Balance.Find(" Placing.Foundation-HP ");
        Assert.NotNull(found);
        // The key comes back trimmed and lower-case. Usual is the default value, and Row is false
        // for a plain value.
        Assert.Equal(("placing.foundation-hp", "number", 0.5, false), (found.Key, found.Kind, found.Usual, found.Row));

        int raised = 0;
        // Counts Changed events so the test can check that Set and Apply each raise it exactly
        // once.
        Action count = () => raised++;
        Balance.Changed += count;
        try
        {
            // Key lookup ignores case and surrounding spaces. The value lands in the static field
            // BreakTime.LetGo.
            Assert.True(Balance.Set(" Breaking.Let-Go ", 2.5));
            Assert.Equal(2.5f, BreakTime.LetGo);
            Assert.Equal(2.5, Balance.Get("breaking.let-go"), 6);
            Assert.Equal(2.5, Balance.Differing()["breaking.let-go"], 6);
            Assert.Equal(1, raised);

            // Apply(null) refuses nothing and puts every value back to its usual one, so LetGo
            // returns to 0.9.
            Assert.Empty(Balance.Apply(null));
            Assert.Equal(0.9f, BreakTime.LetGo);
            Assert.DoesNotContain("breaking.let-go", Balance.Differing().Keys);
            Assert.Equal(2, raised);
        }
        finally
        {
            Balance.Changed -= count;
            // Runs again even on failure, so a half-finished test does not leak a tuned value.
            Balance.Apply(null);
        }
    }

    [Fact]
    public void SetRefusesWhatItCannotWriteAndClampsWhatItCan()
    {
        try
        {
            // Unknown keys and NaN are refused, and the value stays at its usual 2.
            Assert.False(Balance.Set("levels.no-such-thing", 1));
            Assert.False(Balance.Set("levels.gather-xp", double.NaN));
            Assert.Equal(2, Levels.GatherXp);
            // A whole number is rounded, and anything is held to ±1e9.
            Assert.True(Balance.Set("levels.gather-xp", 2.6));
            // 2.6 rounds to 3.
            Assert.Equal(3, Levels.GatherXp);
            Balance.Set("levels.gather-xp", -5e12);
            // -5e12 is held to -1e9.
            Assert.Equal(-1_000_000_000, Levels.GatherXp);
            // Array elements are numbered from 1.
            Assert.Equal(10, Balance.Get("breaking.wall.3"));
            // An index past the end of the array reads as 0.
            Assert.Equal(0, Balance.Get("breaking.wall.9"));
        }
        finally { Balance.Apply(null); }
    }

    [Fact]
    public void ApplyResetsFirstAndLeavesRowsAloneWhenTheyAreNotAllowed()
    {
        const string row = "brew.tonic_venom.seconds";
        Assert.True(Balance.Find(row)!.Row);
        try
        {
            Balance.Set("levels.gather-xp", 9);
            Balance.Set(row, 45);
            // The result lists refused keys untrimmed, in the order given: an unknown key, a NaN,
            // and a row while rows are off. catch-xp is applied. gather-xp was not in the list, so
            // the reset puts it back to 2.
            var refused = Balance.Apply([new(" Nope ", 1), new("levels.ore-xp", double.NaN), new(row, 50), new("levels.catch-xp", 7)], rows: false);
            Assert.Equal([" Nope ", "levels.ore-xp", row], refused);
            Assert.Equal(7, Levels.CatchXp);
            Assert.Equal(2, Levels.GatherXp);
            // With rows off, even the reset leaves the row at its earlier 45.
            Assert.Equal(45f, Tonics.Brews.First(b => b.Id == "tonic_venom").Seconds);
            Assert.DoesNotContain(row, Balance.Differing(rows: false).Keys);
            Assert.Contains(row, Balance.Differing().Keys);
        }
        finally { Balance.Apply(null); }
        // After a full reset the row is back to its usual 30.
        Assert.Equal(30f, Tonics.Brews.First(b => b.Id == "tonic_venom").Seconds);
    }

    [Fact]
    public void KeysAndNumbersAreWrittenTheSameWayEverywhere()
    {
        // Kebab breaks a name where the case changes and keeps capital runs such as HP together. A
        // digit does not start a new word, so Level2Cost becomes level2cost.
        Assert.Equal("digging-break-interval", Balance.Kebab("DiggingBreakInterval"));
        Assert.Equal("max-hp", Balance.Kebab("MaxHP"));
        Assert.Equal("hp-regen", Balance.Kebab("HPRegen"));
        Assert.Equal("level2cost", Balance.Kebab("Level2Cost"));
        // Text drops tiny float noise and rounds to six decimal places.
        Assert.Equal("3", Balance.Text(3.0000000001));
        Assert.Equal("0.123457", Balance.Text(0.1234567));
    }
}
