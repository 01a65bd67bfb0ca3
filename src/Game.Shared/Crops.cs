namespace Game.Shared;

// Planted crops. A plot stores the seed it took and when it was put in, and the stage is
// worked out from age. Yields are the existing goods, so nothing new has to be fed, cooked or sold.
public sealed record CropDef(string Seed, int SeedCount, string Name, int Stages, float StageSecs, string Yield, int Min, int Max, bool Regrows, int Back, int Look);

// Look styles: the bush is a ring of berry balls around a post, the cap growth a post with
// shelves of flat caps on it, and the stalks a climbing growth.
public static class Crops
{
    public const int LookBush = 0, LookCaps = 1, LookStalks = 2;

    /// <summary>
    /// Find returns the first row with a matching seed, so a later row with the same seed is never
    /// reached. With berries' 150-second stages, a plot 400 seconds old shows stage 2, and it stays
    /// at 4 from 600 on.
    /// </summary>
    public static readonly CropDef[] All = new[]
    {
        new CropDef("berries", 3, "Berry Bush", 4, 150f, "berries", 5, 8, true, 2, Look: LookBush),
        new CropDef("woodcap", 2, "Woodcap Bed", 3, 160f, "woodcap", 3, 5, true, 1, Look: LookCaps),
    };

    public static CropDef? Find(string seed)
        => seed == null ? null : Array.Find(All, c => c.Seed == seed);

    // Which stage a plot shows is pure arithmetic.
    public static int Stage(CropDef c, float grown)
        => Math.Clamp((int)(grown / c.StageSecs), 0, c.Stages);
}
