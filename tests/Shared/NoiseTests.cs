/*
 * Tests the three deterministic sources the world is grown from: the Rng stream, Hash.H2 and
 * Simplex2 noise. Each must repeat exactly for the same seed and change when the seed changes.
 */
using Game.Shared;

namespace Game.Tests;

/// <summary>The seeded generator, the integer hash and simplex noise the world is grown from.</summary>
public class NoiseTests
{
    [Fact]
    public void RngRepeatsBySeedAndACopyCarriesItsOwnState()
    {
        var a = new Rng(42);
        var b = new Rng(42);
        var draws = Enumerable.Range(0, 1000).Select(_ => a.Next()).ToArray();
        Assert.Equal(draws, Enumerable.Range(0, 1000).Select(_ => b.Next()));
        // Every draw lies in [0, 1).
        Assert.All(draws, d => Assert.True(d is >= 0 and < 1));
        Assert.NotEqual(draws[0], new Rng(43).Next());

        // Rng is a value type: assignment copies its state, so the copy and the original give the
        // same next draw.
        var copy = a;
        var fromCopy = copy.Next();
        Assert.Equal(fromCopy, a.Next());       // drawing from the copy did not advance a
    }

    [Fact]
    public void HashIsStableAndSeedMatters()
    {
        Assert.Equal(Hash.H2(-7, 123456, 9), Hash.H2(-7, 123456, 9));
        Assert.NotEqual(Hash.H2(-7, 123456, 9), Hash.H2(-7, 123456, 10));
        // The order of the first two arguments matters; swapping them changes the hash.
        Assert.NotEqual(Hash.H2(1, 2, 0), Hash.H2(2, 1, 0));
    }

    [Fact]
    public void SimplexRepeatsBySeedWithinMinusOneToOne()
    {
        var a = new Simplex2(7);
        var b = new Simplex2(7);
        var other = new Simplex2(8);
        var differs = false;
        for (var x = -40; x < 40; x++)
        for (var z = -40; z < 40; z++)
        {
            // Steps of 0.37 and 0.53 keep the 80 by 80 samples off whole-number points.
            double px = x * 0.37, pz = z * 0.53;
            var n = a.Noise(px, pz);
            Assert.Equal(n, b.Noise(px, pz));
            Assert.InRange(n, -1, 1);
            // A single differing sample for seed 8 is enough.
            differs |= n != other.Noise(px, pz);
        }
        Assert.True(differs);
    }
}
