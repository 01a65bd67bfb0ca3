/*
 * Tests the level curve, which maps a level to the total XP it needs and back, plus the XP earned
 * for each kind of work and the level at which a recipe opens. One test overrides the curve
 * through the global Balance tuning and restores it with Balance.Apply(null), so the class shares
 * the "Balance" collection.
 */
using Game.Shared;

namespace Game.Tests;

[Collection("Balance")]
public class LevelsTests
{
    [Fact]
    public void XpClimbsALevelAtATime()
    {
        // Levels below 1 read as level 1 and levels past Max as Max; each level costs at least 10
        // XP more than the one before.
        Assert.Equal((0L, 90L, 460L), (Levels.XpFor(1), Levels.XpFor(2), Levels.XpFor(3)));
        Assert.Equal(Levels.XpFor(1), Levels.XpFor(-1));
        Assert.Equal(Levels.XpFor(Levels.Max), Levels.XpFor(99));
        for (var n = 2; n <= Levels.Max; n++) Assert.True(Levels.XpFor(n) >= Levels.XpFor(n - 1) + 10);
        // LevelOf inverts the curve with inclusive thresholds: 89 XP is still level 1 and exactly
        // 90 is level 2.
        Assert.Equal([1, 1, 1, 2, 3, Levels.Max], new long[] { -5, 0, 89, 90, 460, long.MaxValue }.Select(Levels.LevelOf));
        // Part is the share of the way through the current level: 275 is halfway from 90 to 460,
        // and at the top level it stays 1.
        Assert.Equal(0.5f, Levels.Part(275));
        Assert.Equal(1f, Levels.Part(long.MaxValue));
    }

    [Fact]
    public void TheCurveFollowsTheServersTuning()
    {
        try
        {
            Balance.Set("levels.curve-base", 184);
            // A base of 184 makes the level-2 figure 180, so the tuned base is not used as it
            // stands.
            Assert.Equal(180, Levels.XpFor(2));
            // Clamped so the curve never overflows.
            Balance.Set("levels.curve-power", 99);
            Assert.True(Levels.XpFor(Levels.Max) > Levels.XpFor(Levels.Max - 1));
        }
        finally { Balance.Apply(null); }
        Assert.Equal(90, Levels.XpFor(2));
    }

    [Fact]
    public void WorkIsWorthItsXp()
    {
        Assert.Equal((4, 10, 16), (Levels.OreWorth(0), Levels.OreWorth(3), Levels.OreWorth(99)));
        // Kill XP follows both arguments: 40 with the flag gives 10, without it 4, and a figure of
        // 1 still earns 1.
        Assert.Equal((10, 4, 1), (Levels.KillWorth(40, true), Levels.KillWorth(40, false), Levels.KillWorth(1, false)));
        // Crafting is floored at 1 for a negative input and still rises at 10,000, giving 301.
        Assert.Equal((1, 3, 301), (Levels.CraftWorth(-2), Levels.CraftWorth(5), Levels.CraftWorth(10_000)));
        Assert.Equal((15, 25, 60), (Levels.TaskWorth(-1), Levels.TaskWorth(2), Levels.TaskWorth(20)));
    }

    [Fact]
    public void ARecipeOpensByItsNameThenItsMaterial()
    {
        // An exact recipe name is tried first, then its material prefix; an unknown name opens at
        // level 1.
        Assert.Equal(3, Levels.Opening("wood_double_door"));
        Assert.Equal(1, Levels.Opening("wood_wall"));
        Assert.Equal(4, Levels.Opening("stone_wall"));
        Assert.Equal(1, Levels.Opening("no_such_thing"));
        Assert.Equal(2, Items.Builtin.First(i => i.Id == "axe").Level);
        // An item that already carries a level keeps it and does not take its recipe's level.
        Assert.Equal(7, Levels.Stamped(new ItemInfo { Id = "axe", Level = 7 }).Level);
    }
}
