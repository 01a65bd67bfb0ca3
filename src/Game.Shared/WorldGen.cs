namespace Game.Shared;

/// <summary>
/// The world's ground as its seed makes it: the same seed gives the same land on the server and
/// every client.
/// </summary>
public sealed class WorldGen
{
    readonly Simplex2 _noise;

    public WorldGen(int seed) => _noise = new Simplex2((uint)seed);

    /// <summary>
    /// One chunk as one number: cx in the high 32 bits, cz in the low 32 as unsigned, the way
    /// LandEdits.All reads it back.
    /// </summary>
    public static long Key(int cx, int cz) => ((long)cx << 32) | (uint)cz;

    /// <summary>
    /// Ground height in metres: broad land and sea, hills on it, and a little roughness. Roughly
    /// -25 to 30, with 0 the sea.
    /// </summary>
    public float HeightAt(float x, float z) => (float)(
        2 + 18 * _noise.Noise(x / 400.0, z / 400.0)
          + 6 * _noise.Noise(x / 90.0 + 31.7, z / 90.0 - 12.3)
          + 1.5 * _noise.Noise(x / 25.0 - 7.1, z / 25.0 + 44.9));

    /// <summary>Sea level, the same everywhere.</summary>
    public float Sea(float x, float z) => 0;
}
