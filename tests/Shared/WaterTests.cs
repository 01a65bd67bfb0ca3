/*
 * Checks the water model piece by piece. It covers a lake's level and volume from its fill, and a
 * river's carried flow from its per-vertex surface, width and bed. It also covers the builder's
 * lookup tables for pipes, wires, ports and power, and the HydroTile text that packs a chunk's
 * corner heights against a floor. Each test builds its inputs inline and shares no state; the
 * Balance collection keeps it from running in parallel with other classes in that collection.
 */
using System.Numerics;
using Game.Shared;

namespace Game.Tests;

/// <summary>Lakes and rivers, the builder's waterworks, and a chunk's water surface on the wire.</summary>
[Collection("Balance")]
public class WaterTests
{
    [Fact]
    public void LakeLevelRisesWithTheRootOfItsFill()
    {
        // With R 4, D 2 and L0 10, an empty lake sits at 8 and a quarter fill at 9, so the level
        // climbs D times the square root of the fill above L0 minus D; fill 2 gives 10 rather than
        // 8 + 2·√2, so fill counts at most as 1.
        var lake = new Lake { R = 4, D = 2, L0 = 10, Fill = 0.25f };
        Assert.Equal(9f, lake.Level, 5);
        lake.Fill = 0;
        Assert.Equal(8f, lake.Level, 5);
        lake.Fill = 2;
        Assert.Equal(10f, lake.Level, 5);
        Assert.Equal(50.27f, lake.Cubes, 2);
        // A default WaterSpot reports the None kind.
        Assert.Equal(WaterSpot.None, default(WaterSpot).Kind);
    }

    // Ten vertices 5 m apart whose surface falls 0.05 a vertex: a slope of 0.01 everywhere.
    static River Even(float width = 4)
    {
        var r = new River
        {
            P = Enumerable.Range(0, 10).Select(i => new Vector2(i * 5, 0)).ToArray(),
            S = Enumerable.Range(0, 10).Select(i => 10 - 0.05f * i).ToArray(),
            W = Enumerable.Repeat(width, 10).ToArray(),
            Bed = Enumerable.Repeat(1f, 10).ToArray(),
        };
        return r;
    }

    [Fact]
    public void RiverCarriesTheMedianFlowOfItsReach()
    {
        // The expected flow has Manning's shape, 4 × 0.5^(2/3) × √slope / roughness, where 0.1 is
        // the square root of the even 0.01 slope.
        var expect = 4 * MathF.Pow(0.5f, 2f / 3f) * 0.1f / HydroRules.Roughness;
        var river = Even();
        // End is the last usable vertex: 9 for ten points, and -1 for a river with none.
        Assert.Equal(9, river.End);
        Assert.Equal(expect, river.Carries, 3);
        river.W[3] = 40;                              // one wide stretch does not decide it
        Assert.Equal(expect, river.Carries, 3);
        river.S[5] = 0.01f;                           // runs out at 5
        Assert.Equal(5, river.End);
        Assert.Equal(expect, river.Carries, 3);
        // With every surface at 0.3 no section slopes, so the fallback applies: 2 is half the
        // width of 4.
        river.S = Enumerable.Repeat(0.3f, 10).ToArray();
        Assert.Equal(2f, river.Carries);              // nothing usable: half the first section
        Assert.Equal(-1, new River().End);
    }

    [Fact]
    public void WaterworksSortPiecesIntoPipesWiresPortsAndSwitches()
    {
        // A wall also reports a flow of 2, so a positive PipeFlow alone does not mark a pipe.
        Assert.Equal((8f, 2f, 2f), (Waterworks.PipeFlow(Piece.GlassPipe), Waterworks.PipeFlow(Piece.Pipe), Waterworks.PipeFlow(Piece.Wall)));
        Assert.Equal((true, false), (Waterworks.IsPipe(Piece.Pipe), Waterworks.IsPipe(Piece.Wire)));
        Assert.Equal((240, 60), (Waterworks.WireCarries(Piece.HeavyWire), Waterworks.WireCarries(Piece.Wire)));
        Assert.True(Waterworks.IsWire(Piece.HeavyWire));
        Assert.All(new[] { Piece.WaterTank, Piece.HandPump, Piece.Spout }, p => Assert.True(Waterworks.HasPort(p)));
        Assert.False(Waterworks.HasPort(Piece.Battery));
        Assert.Equal((false, true, true), (Waterworks.Switches(Piece.HandPump), Waterworks.Switches(Piece.ElectricPump), Waterworks.Switches(Piece.Spout)));
        // Holds covers both water in a tank and charge in a battery, and is 0 for a chest.
        Assert.Equal((1500f, 60f, 0f), (Waterworks.Holds(Piece.WaterTank), Waterworks.Holds(Piece.Battery), Waterworks.Holds(Piece.Chest)));
        // Draws takes the smelter's load from Living.SmelterPower and is 0 for a furnace.
        Assert.Equal((6, Living.SmelterPower, 0), (Waterworks.Draws(Piece.ElectricPump), Waterworks.Draws(Piece.Smelter), Waterworks.Draws(Piece.Furnace)));
        Assert.Equal(new Vector3(3, 1.6f, -1), Waterworks.Port(1, 2, -1));
    }

    [Fact]
    public void HydroTileRoundTripsInMillimetresAndOutOfRangeIsDry()
    {
        // Corners start as NaN, meaning dry; four are then set around a floor of -3.5.
        var top = new float[HydroTile.NN];
        Array.Fill(top, float.NaN);
        const float floor = -3.5f;
        (top[1], top[2], top[3], top[4]) = (floor + 1.5f, floor - 1, floor + 70, floor + 1.2344f);
        var into = new float[HydroTile.NN];
        // Pack stores each corner as a millimetre offset from the floor: +1.5 reads back as -2 and
        // +1.2344 as floor + 1.234, while -1 below the floor and +70 above it come back dry.
        Assert.True(HydroTile.Unpack(HydroTile.Pack(top, floor), into, out var got));
        Assert.Equal(floor, got);
        Assert.True(float.IsNaN(into[0]) && float.IsNaN(into[2]) && float.IsNaN(into[3]));
        Assert.Equal(-2f, into[1], 4);
        Assert.Equal(floor + 1.234f, into[4], 4);
        // Fits accepts NaN and the floor itself but not 65.5 above it.
        Assert.Equal((true, true, false), (HydroTile.Fits(float.NaN, floor), HydroTile.Fits(floor, floor), HydroTile.Fits(floor + 65.5f, floor)));

        // Rejected texts leave the caller's corners as they were.
        var bad = new byte[HydroTile.NN * 2 + 4];
        // A buffer of the expected size whose leading float, the floor, is NaN is refused.
        BitConverter.GetBytes(float.NaN).CopyTo(bad, 0);
        Assert.False(HydroTile.Unpack(Convert.ToBase64String(bad), into, out _));
        // A text of the wrong length is refused, and so is one made only of 'A' characters.
        Assert.False(HydroTile.Unpack(Convert.ToBase64String(new byte[12]), into, out _));
        Assert.False(HydroTile.Unpack(new string('A', 2748), into, out _));
        Assert.Equal(-2f, into[1], 4);
    }

    [Fact]
    public void ChangedCellsOverwriteOnlyTheirCornersAndTheLaterPairWins()
    {
        var into = new float[HydroTile.NN];
        // Pairs are corner index and height; index 5 appears twice, and the later NaN wins.
        var text = HydroTile.PackCells([(5, 2f), (7, 3f), (5, float.NaN), (2000, 1f)], 0);
        Assert.True(HydroTile.UnpackCells(text, into, 0));
        Assert.True(float.IsNaN(into[5]));
        Assert.Equal(3f, into[7], 4);
        // Corner 6 was never named, so it keeps its prior 0.
        Assert.Equal(0f, into[6]);
        Assert.False(HydroTile.UnpackCells(Convert.ToBase64String(new byte[3]), into, 0));

        // A new tile reports no wet corner until one is set.
        var tile = new HydroTile(-1, 2);
        Assert.False(tile.Any());
        tile.Top[9] = 1;
        Assert.True(tile.Any());
    }
}
