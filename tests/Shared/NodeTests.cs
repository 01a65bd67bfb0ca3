/*
 * Tests the fields a ResourceNode derives from its kind, variant, scale and index, the ore hit and
 * trace-stone rules, the weighted ore pick by depth, and crop stages. An ore node reads its place
 * from its index: 243 is in a cave, 244 and 259 are buried, and 260 is neither. A buried seam
 * takes the hits OreRules gives its grade.
 */
using Game.Shared;

namespace Game.Tests;

/// <summary>Trees, rocks, ore and bushes standing in the world, ore by depth, and crops.</summary>
[Collection("Balance")]
public class NodeTests
{
    /// <summary>
    /// Builds a bare node; scale defaults to 1 and index to 0.
    /// </summary>
    static ResourceNode Node(NodeKind kind, byte variant, float scale = 1, int index = 0)
        => new() { Kind = kind, Variant = variant, Scale = scale, Index = index };

    [Fact]
    public void GreatOakScalesAndTakesEightSwings()
    {
        var oak = Node(NodeKind.Tree, 6, 1.5f);
        Assert.Equal(("Great Oak", "wood", 8, 0), (oak.Name, oak.Gives, oak.MaxHp, oak.Tier));
        // Radius and height grow with scale: at 1.5 they read 0.9 and 9.9.
        Assert.Equal(0.9f, oak.Radius, 5);
        Assert.Equal(9.9f, oak.Height, 4);
        Assert.Equal(5, Node(NodeKind.Tree, 0).MaxHp);
        Assert.Equal(("woodcap", 1), (Node(NodeKind.Bush, 2).Gives, Node(NodeKind.Bush, 2).MaxHp));
    }

    [Fact]
    public void RocksTurnBouldersAtTheSameScaleTheyTakeTenHits()
    {
        // The boulder line falls between scale 1.7 and 1.71; crossing it raises hits from 6 to 10.
        Assert.Equal(("Rock", 6), (Node(NodeKind.Rock, 0, 1.7f).Name, Node(NodeKind.Rock, 0, 1.7f).MaxHp));
        Assert.Equal(("Boulder", 10), (Node(NodeKind.Rock, 0, 1.71f).Name, Node(NodeKind.Rock, 0, 1.71f).MaxHp));
        // Variant 3 is sharp at any scale and takes only 4 hits even at scale 2.
        var sharp = Node(NodeKind.Rock, 3, 2f);
        Assert.Equal(("Sharp Rocks", 4, true), (sharp.Name, sharp.MaxHp, sharp.Sharp));
    }

    [Fact]
    public void OreGivesByVariantAndBuriedSeamsTakeTheirGradesHits()
    {
        // In a cave, veldrite takes 6 hits; buried at index 259 it takes OreRules.Hits(2), which
        // is 9.
        Assert.Equal(("Veldrite Ore", "veldrite_ore", 2, 6), Ore(2, 243));
        Assert.Equal(("Emberglass", "emberglass", 5, 4), Ore(5, 100));   // past 2 is emberglass
        Assert.Equal(("Cinder Seam", "cinder", 1, OreRules.Hits(0)), Ore(0, 244));
        Assert.Equal(9, Ore(2, 259).Item4);                              // veldrite's hits, buried
        Assert.True(Node(NodeKind.Ore, 0, index: 243).InCave);
        Assert.Equal((false, true), (Node(NodeKind.Ore, 0, index: 244).InCave, Node(NodeKind.Ore, 0, index: 244).Buried));
        Assert.False(Node(NodeKind.Ore, 0, index: 260).Buried);

        // Local helper returning an ore node's name, item, tier and hits.
        static (string, string, int, int) Ore(byte v, int index)
        {
            var n = Node(NodeKind.Ore, v, 1, index);
            return (n.Name, n.Gives, n.Tier, n.MaxHp);
        }
    }

    [Fact]
    public void OreRulesGiveHitsAndTraceStonesByDepth()
    {
        // A grade out of range still gets a figure: 42 gives 7.
        Assert.Equal((8, 9, 7), (OreRules.Hits(1), OreRules.Hits(2), OreRules.Hits(42)));
        Assert.Equal(4, OreRules.Stones(16));     // 4.5 rounds to even
        // Trace stones fall with depth: a negative depth gives 7 and a depth of 500 gives 2.
        Assert.Equal(7, OreRules.Stones(-10));
        Assert.Equal(2, OreRules.Stones(500));
    }

    /// <summary>
    /// Each row gives a depth, a pick and the expected ore. The depth chooses a band, and the pick
    /// is walked through that band's running weight sums.
    /// </summary>
    [Theory]
    [InlineData(5f, 0.6, 1)]          // passes 0.55, stops under 1.0
    [InlineData(5f, 0.2, 0)]
    [InlineData(10f, 0.1, 0)]         // exactly 10 is the second band: 0.1 < 0.20
    [InlineData(10f, 0.3, 1)]
    [InlineData(25f, 0.1, 1)]         // ore 0 weighs nothing in the third band
    [InlineData(5f, 1.0, 1)]          // at the sum: the last ore with weight, not ore 3
    [InlineData(40f, -0.5, 0)]        // a negative pick gives ore 0 even there
    [InlineData(float.NaN, 0.6, 1)]   // NaN takes the first band
    [InlineData(float.MaxValue, 0.9, 0)]
    public void OreAtPicksByWeightFromItsDepthBand(float depth, double pick, byte ore)
        => Assert.Equal(ore, CaveRules.OreAt(depth, pick));

    [Fact]
    public void CropsStageByAgeAndAreFoundBySeed()
    {
        var berries = Crops.Find("berries")!;
        Assert.Equal("Berry Bush", berries.Name);
        // Stages grow with age and stop at 4; a negative age is stage 0.
        Assert.Equal(2, Crops.Stage(berries, 400));
        Assert.Equal(4, Crops.Stage(berries, 600));
        Assert.Equal(4, Crops.Stage(berries, 1e6f));
        Assert.Equal(0, Crops.Stage(berries, -5));
        // Lookup is by seed id; an unknown id and null both give null.
        Assert.Null(Crops.Find("wheat"));
        Assert.Null(Crops.Find(null!));
    }
}
