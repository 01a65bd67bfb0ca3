using Game.Shared;

namespace Game.Tests;

/// <summary>What grows where, which candidate a cell picks, and how a plant is packed for a chunk.</summary>
public class FloraTests
{
    [Fact]
    public void PlantsAreFoundByIdOrNameInAnySpelling()
    {
        Assert.Equal((int)FloraKind.TallGrass, Flora.Find("Tall Grass"));
        Assert.Equal((int)FloraKind.TallGrass, Flora.Find("tall-grass"));
        Assert.Equal((int)FloraKind.TallGrass, Flora.Find("TALL_GRASS"));
        Assert.Equal((int)FloraKind.Lily, Flora.Find("lily pad"));
        Assert.Equal(-1, Flora.Find("  "));
        Assert.Equal(-1, Flora.Find("cactus"));
        Assert.Equal(("Lily Pad", "Plant", "Plant"), (Flora.Name(17), Flora.Name(-1), Flora.Name(Flora.Count)));
    }

    [Fact]
    public void PackedPlantsComeBackWithKindAndClampedPlace()
    {
        Assert.Equal((17, 3.5f, 10.25f), Flora.Unpack(Flora.Pack(17, 3.5f, 10.25f)));
        Assert.Equal((200, 0f, 4095 / 64f), Flora.Unpack(Flora.Pack(200, -1f, 100f)));   // a kind of 128 up keeps its value
    }

    [Theory]
    [InlineData(-2f, 0f, Flora.Zone.Deep)]
    [InlineData(-1.8f, 0f, Flora.Zone.Shallows)]
    [InlineData(0f, 0.9f, Flora.Zone.Shore)]
    [InlineData(1f, 0f, Flora.Zone.Beach)]
    [InlineData(1f, -0.5f, Flora.Zone.Tundra)]    // cold low ground is not sand
    [InlineData(30f, 0.9f, Flora.Zone.Alpine)]
    [InlineData(10f, 0.5f, Flora.Zone.Desert)]
    [InlineData(10f, 0.32f, Flora.Zone.Meadow)]
    [InlineData(10f, -0.5f, Flora.Zone.Tundra)]
    public void ZonesGoByHeightThenBiome(float h, float biome, Flora.Zone zone)
        => Assert.Equal(zone, Flora.ZoneAt(h, biome));

    [Fact]
    public void PickWalksWeightsBySlopeShadeAndHeight()
    {
        const Flora.Zone M = Flora.Zone.Meadow;
        // Meadow pebbles at slope 0.08 weigh about 0.1015, stone then adds about 0.061.
        Assert.Equal((int)FloraKind.Pebbles, Flora.Pick(M, 2, 0.100f, 0, 0.08f, 0, 0, 0, 1));
        Assert.Equal((int)FloraKind.Stone, Flora.Pick(M, 2, 0.102f, 0, 0.08f, 0, 0, 0, 1));
        Assert.Equal(-1, Flora.Pick(M, 2, 0f, 0, 0.35f, 0, 0, 0, 1));          // past every MaxSteep
        // On flat ground past pebbles and stone (0.0455): mossy stone only counts in the shade.
        Assert.Equal((int)FloraKind.FlatStone, Flora.Pick(M, 2, 0.0465f, 0, 0, 0, 0, 0, 1));
        Assert.Equal((int)FloraKind.MossyStone, Flora.Pick(M, 2, 0.0465f, 0, 0, 1, 0, 0, 1));
        // The fern's weight is its own: in full shade on flat ground it takes 0.14 of the undergrowth.
        Assert.Equal((int)FloraKind.Fern, Flora.Pick(M, 1, 0.139f, 0, 0, 1, 0, 0, 1));
        Assert.NotEqual((int)FloraKind.Fern, Flora.Pick(M, 1, 0.141f, 0, 0, 1, 0, 0, 1));
        // Deep water weed grows above -7 m only; past the total the cell stays empty.
        Assert.Equal((int)FloraKind.WaterWeed, Flora.Pick(Flora.Zone.Deep, 0, 0.1f, -3, 0, 0, 0, 0, 1));
        Assert.Equal(-1, Flora.Pick(Flora.Zone.Deep, 0, 0.1f, -8, 0, 0, 0, 0, 1));
        Assert.Equal(-1, Flora.Pick(Flora.Zone.Deep, 0, 0.16f, -3, 0, 0, 0, 0, 1));
        Assert.Equal(-1, Flora.Pick(Flora.Zone.Deep, 1, 0f, -3, 0, 0, 0, 0, 1));
    }

    [Fact]
    public void DriftIsTheHashAtCellCornersAndStaysWithinOne()
    {
        Assert.Equal((Hash.H2(2, -1, 5) & 0xFFFF) / 65535f, Flora.Drift(20, -10, 10, 5));
        for (var x = -30; x < 30; x++)
            Assert.InRange(Flora.Drift(x * 1.7f, x * -2.3f, 9, 3), 0f, 1f);
        Assert.True(Flora.Floats((int)FloraKind.Lily));
    }
}
