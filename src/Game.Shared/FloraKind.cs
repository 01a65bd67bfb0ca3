namespace Game.Shared;

// The 37 kinds of ground plants and litter.
public enum FloraKind : byte
{
    // Grass carpets and clumps
    Grass, TallGrass, DryGrass, FrostGrass, Fern, // 0..4

    // Flowering plants
    Clover, FlowerYellow, FlowerWhite, FlowerRed, FlowerViolet, FlowerBlue, FlowerPink, // 5..11

    // Ground cover
    Heather, Shrub, Sapling, // 12..14

    // Water plants
    Reeds, WaterWeed, Lily, // 15..17

    // Dry country
    Scrub, Sage, DesertBloom, Bones, // 18..21

    /// <summary>
    /// Each kind's byte value is its place in this list, as the trailing numbers show, so adding a
    /// kind anywhere but the end renumbers every kind after it.
    /// </summary>
    Toadstools, // 22

    // Stone
    Pebbles, Stone, FlatStone, MossyStone, StandingStone, // 23..27

    // Woodland litter
    Twigs, Log, Stump, // 28..30

    // Snow
    IceShard, SnowDrift, // 31..32

    // On bark and rock
    Lichen, Moss, Driftwood, Shells, // 33..36
}
