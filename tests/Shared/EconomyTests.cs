/*
 * Checks the task and ability tables: how task goals and rewards grow per round, ability order and
 * prices, and that the free keys never clash with ability keys.
 */
using Game.Shared;

namespace Game.Tests;

public class EconomyTests
{
    [Fact]
    public void ATaskAsksForMoreAndPaysMoreEachRound()
    {
        var wood = Economy.Task("wood");
        // Round 2 asks for 90 wood and pays 20.
        Assert.Equal("Gather 90 wood", wood.GoalAt(2));
        Assert.Equal(20, wood.RewardAt(2));
        // Rounds are held to 0..9.
        Assert.Equal((30, 300), (wood.TargetAt(-1), wood.TargetAt(99)));
        Assert.Equal(48, wood.RewardAt(99));
        // Ids are matched exactly, so "Wood" finds nothing.
        Assert.Null(Economy.Task("Wood"));
        Assert.Equal(Economy.Tasks.Length, Economy.Tasks.Select(t => t.Id).Distinct().Count());
    }

    [Fact]
    public void AbilitiesCostMoreDownTheListAndOnlyTheLastNameAKey()
    {
        var dash = Economy.Ability("dash");
        // Dash uses Q, needs level 12 and costs 30000.
        Assert.Equal(("Q", 12, 30000), (dash.Key, dash.Level, dash.Price));
        Assert.Null(Economy.Ability("Dash"));
        var prices = Economy.Abilities.Select(a => a.Price).ToArray();
        Assert.Equal(prices.Order(), prices);
        // The first four abilities have no key and no level.
        Assert.All(Economy.Abilities.Take(4), a => Assert.Equal(("", 0), (a.Key, a.Level)));
    }

    [Fact]
    public void FreeKeysAreNoneTheAbilitiesPlayWith()
    {
        // A key field may hold several keys separated by spaces, so each one is split out.
        var taken = Economy.Abilities.SelectMany(a => a.Key.Split(' ')).ToHashSet();
        Assert.Contains("SPACE", taken);
        Assert.DoesNotContain(Economy.FreeKeys, taken.Contains);
        Assert.Equal(Economy.FreeKeys.Length, Economy.FreeKeys.Distinct().Count());
    }
}
