/*
 * Tests per-chunk land dents and a boat resting on a seeded world. LandEdits keeps one flat grid
 * per chunk and finds it from a world point split into a chunk and a local point. It drops any
 * grid that packs to all zeros or has the wrong size. Boats.Rest places a hull on WorldGen's
 * heights, Boats.MayGo judges a move between two resting poses, and the frame helpers convert
 * between hull and world coordinates. The class is in the "Balance" collection, so xUnit does not
 * run it in parallel with the other tests in that collection.
 */
using Game.Shared;

namespace Game.Tests;

/// <summary>Dents in the land kept per chunk, and a boat resting on the world's ground or water.</summary>
[Collection("Balance")]
public class LandTests
{
    [Fact]
    public void DentsRoundTripThroughTheChunkKeyWithNegativeChunks()
    {
        var land = new LandEdits();
        var grid = new float[LandEdits.N * LandEdits.N];
        grid[31 * 32 + 31] = 1.5f;
        // Chunk -1 spans world points -32 to -1, so world point -1 is local point 31 there; one
        // dent at index 31*32+31 answers At(-1, -1).
        land.Set(-1, -1, grid);
        land.Set(3, -7, (float[])grid.Clone());
        // Need creates the chunk on demand and returns its live grid, so writing index 0 shows at
        // the chunk's corner: -5 * 32 = -160 and 2 * 32 = 64.
        land.Need(-5, 2)[0] = -0.25f;
        Assert.Equal(1.5f, land.At(-1, -1));            // point 31 of chunk -1 both ways
        Assert.Equal(1.5f, land.At(3 * 32 + 31, -7 * 32 + 31));
        Assert.Equal(-0.25f, land.At(-160, 64));
        Assert.Equal(0f, land.At(31, 31));              // chunk 0,0 is untouched
        // All yields only the three dented chunks; sorting the pairs keeps the check free of
        // storage order.
        Assert.Equal(new[] { (-5, 2), (-1, -1), (3, -7) }, land.All().Select(c => (c.Cx, c.Cz)).Order());
        // One coordinate goes in the high 32 bits and the other is masked into the low 32 bits, so
        // a negative low half cannot sign-extend over the high one.
        Assert.Equal(-1L << 32 | 0xFFFFFFFFL, WorldGen.Key(-1, -1));
    }

    [Fact]
    public void FlatOrMisshapenGridsAreNoDent()
    {
        var land = new LandEdits();
        var grid = new float[LandEdits.N * LandEdits.N];
        grid[3] = 0.004f;                               // below what Pack keeps
        // A grid whose only dent packs to zero counts as flat, so Set keeps no chunk.
        land.Set(0, 0, grid);
        Assert.False(land.Any);
        land.Need(2, 2)[0] = 1;
        // A grid of the wrong length removes the chunk that Need just dented; it does not keep the
        // old grid.
        land.Set(2, 2, new float[10]);
        Assert.Null(land.Chunk(2, 2));
        Assert.False(land.Any);
    }

    [Fact]
    public void PackKeepsCentimetresWithinItsRange()
    {
        var grid = new float[LandEdits.N * LandEdits.N];
        (grid[0], grid[1], grid[2]) = (1.234f, 500f, -500f);
        // Values come back to the centimetre: 1.234 reads 1.23, and 500 and -500 are held to 320
        // and -320.
        var back = LandEdits.Unpack(LandEdits.Pack(grid))!;
        Assert.Equal((1.23f, 320f, -320f), (back[0], back[1], back[2]));
        // Unpack gives null for an empty string and for strings too short or too long to hold a
        // full grid.
        Assert.Null(LandEdits.Unpack(""));
        Assert.Null(LandEdits.Unpack("AAAA"));
        Assert.Null(LandEdits.Unpack(new string('A', 4100)));
    }

    // A spot on the seed's ground where every point within 3 m satisfies the test.
    static (float X, float Z) Spot(WorldGen gen, Func<float, bool> ok)
    {
        // Scans a 6 km square on a 25 m step and returns the first centre whose 7 by 7 block of
        // points, one metre apart, all pass. A given seed always gives the same spot.
        for (var x = -3000f; x < 3000; x += 25)
        for (var z = -3000f; z < 3000; z += 25)
        {
            var all = true;
            for (var dx = -3; dx <= 3 && all; dx++)
            for (var dz = -3; dz <= 3 && all; dz++)
                all = ok(gen.HeightAt(x + dx, z + dz));
            if (all) return (x, z);
        }
        throw new InvalidOperationException("no such spot on this seed");
    }

    [Fact]
    public void BoatsFloatOnDeepWaterAndLieOnDryLand()
    {
        var gen = new WorldGen(12345);
        var (wx, wz) = Spot(gen, h => h < -3);
        // Afloat, the pose sits at Y zero with no tilt, and Top still reports the seabed below -3.
        var afloat = Boats.Rest(gen, wx, wz, 0.4f);
        Assert.True(afloat.Afloat);
        Assert.Equal((0f, 0f, 0f), (afloat.Y, afloat.Pitch, afloat.Roll));
        Assert.True(afloat.Top < -3);

        var (lx, lz) = Spot(gen, h => h > 5);
        // On land the hull sits above the ground, and pitch and roll stay within MaxTilt, with
        // room for float rounding.
        var ground = Boats.Rest(gen, lx, lz, 1.1f);
        Assert.False(ground.Afloat);
        Assert.True(ground.Y > gen.HeightAt(lx, lz));
        Assert.True(ground.Top > 5);
        Assert.InRange(ground.Pitch, -Boats.MaxTilt - 1e-4f, Boats.MaxTilt + 1e-4f);
        Assert.InRange(ground.Roll, -Boats.MaxTilt - 1e-4f, Boats.MaxTilt + 1e-4f);
        // Off the land and into the water always; back up only as far as the water line.
        Assert.True(Boats.MayGo(ground, afloat, 1));
        Assert.False(Boats.MayGo(afloat, ground, 1));
    }

    /// <summary>
    /// A grounded boat may climb 0.05 m per metre of distance from its own Top: 0.1 m over 2 m
    /// passes, 0.2 m fails. An afloat boat, or one whose Y is near the water line, may reach a Top
    /// of -0.3 but not -0.2, even over 50 m.
    /// </summary>
    [Theory]
    [InlineData(false, 5.3f, 5f, 5.1f, 2f, true)]     // aground: 0.05 a metre over 2 m
    [InlineData(false, 5.3f, 5f, 5.2f, 2f, false)]
    [InlineData(true, 0f, -3f, -0.3f, 50f, true)]    // afloat: just under the water line
    [InlineData(true, 0f, -3f, -0.2f, 50f, false)]
    [InlineData(false, 0.02f, -3f, -0.3f, 50f, true)]    // at the water line: the afloat rule
    public void MayGoLimitsHowHighABoatClimbs(bool floating, float y, float top, float toTop, float dist, bool may)
        => Assert.Equal(may, Boats.MayGo(new Boats.Pose(y, 0, 0, floating, top, 0), new Boats.Pose(0, 0, 0, false, toTop, 0), dist));

    [Fact]
    public void HullEdgeAndLocalFrameMatchTheWorld()
    {
        // World turns the hull-local offset (0.3, 1.2) by heading 0.7 about the hull at (10, -4),
        // and Local must undo it to four places.
        var (x, z) = Boats.World(10, -4, 0.7f, 0.3f, 1.2f);
        var (lx, lz) = Boats.Local(10, -4, 0.7f, x, z);
        Assert.Equal(0.3f, lx, 4);
        Assert.Equal(1.2f, lz, 4);
        // Edge is a signed distance to the hull outline: -0.62 at the centre, zero at x = -0.62,
        // and 0.38 at x = 1, where the outward normal points straight along x.
        Assert.Equal(-0.62f, Boats.Edge(0, 0, out _, out _), 4);
        Assert.Equal(0f, Boats.Edge(-0.62f, 0, out _, out _), 4);
        Assert.Equal(0.38f, Boats.Edge(1, 0, out var nx, out var nz), 4);
        Assert.Equal((1f, 0f), (nx, nz));
        // Lean carries only tilt: a grounded pose at height 1 with no pitch or roll gives the
        // identity, with no translation.
        Assert.Equal(System.Numerics.Matrix4x4.Identity, Boats.Lean(new Boats.Pose(1, 0, 0, false)));
    }
}
