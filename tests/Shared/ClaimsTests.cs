/*
 * Checks claim tiers, their radii, names and upgrade costs and times, and the overlap test between
 * two round claims.
 */
using Game.Shared;

namespace Game.Tests;

public class ClaimsTests
{
    [Fact]
    public void TiersAreClampedAndNamed()
    {
        // Tiers below 0 or above Top are clamped.
        Assert.Equal((0, Claims.Top, "tawnite"), (Claims.Of(-1), Claims.Of(99), Claims.Tier(2).Id));
        Assert.Equal((18f, 48f, 48f), (Claims.Radius(-5), Claims.Radius(99), Claims.Widest));
        // Index trims and ignores case, and gives -1 for null or an unknown material.
        Assert.Equal((1, -1, -1), (Claims.Index(" STONE "), Claims.Index(null), Claims.Index("oak")));
        Assert.Equal("Timber Claim", Claims.Title(0));
        Assert.Equal(("a stone claim", "An emberglass claim"), (Claims.A(1), Claims.A(4, capital: true)));
    }

    [Fact]
    public void AStepUpCostsItsShareAndTakesItsTime()
    {
        // The second argument scales the cost. Cost(4, 1) shows that a part never drops below one.
        Assert.Equal(new Dictionary<string, int> { ["wood"] = 40, ["stone"] = 60 }, Claims.Cost(1, 50));
        // Every part costs at least one.
        Assert.Equal(new Dictionary<string, int> { ["stone"] = 5, ["veldrite"] = 1, ["emberglass"] = 1 }, Claims.Cost(4, 1));
        Assert.Empty(Claims.Cost(0));
        Assert.Empty(Claims.Cost(Claims.Top + 1));
        Assert.Empty(Claims.Cost(2, 0));
        // Seconds(2, 50) takes 90. Tier 0 and a negative share take no time.
        Assert.Equal((90d, 0d, 0d), (Claims.Seconds(2, 50), Claims.Seconds(0), Claims.Seconds(2, -1)));
    }

    [Fact]
    public void ClaimsOverlapOnlyWhenTheyReachIntoEachOther()
    {
        // Centres 40 apart with radii 18 and 24 (sum 42) overlap by 2.
        Assert.True(Claims.Overlap(0, 0, 18, 40, 0, 24, out var by));
        Assert.Equal(2f, by, 4);
        Assert.False(Claims.Overlap(0, 0, 18, 0, 42, 24, out by));   // touching
        Assert.False(Claims.Overlap(0, 0, 18, 100, 0, 24, out by));
        // For claims far apart, by is negative: 42 − 100 = −58.
        Assert.True(by < 0);
    }
}
