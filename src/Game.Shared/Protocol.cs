// The wire. Every state-changing message in the game, in one place, named the
// way the browser and the server both expect it. Properties go out in camelCase,
// are read back case-insensitively, and are left out while they hold their
// default value.

namespace Game.Shared;

using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;

/// <summary>
/// Encode and Decode share the one options object below, so whatever Encode writes, Decode reads
/// back under the same naming and omission rules.
/// </summary>
public static class Wire
{
    /// <summary>
    /// Writes the UTF-8 JSON bytes directly, with no intermediate string. Zero, false and null
    /// fields are skipped, so a message that sets only T, X, Y and Z stays a few properties long
    /// even though NetMsg declares dozens.
    /// </summary>
    public static byte[] Encode(NetMsg m) => JsonSerializer.SerializeToUtf8Bytes(m, Json);
    /// <summary>
    /// Returns null instead of throwing when the bytes are not valid JSON for NetMsg, including an
    /// empty span or a wrongly typed value. The JSON literal null also yields null, so callers must
    /// check for null before reading T. Only JsonException is caught; any other exception still
    /// reaches the caller.
    /// </summary>
    public static NetMsg? Decode(ReadOnlySpan<byte> utf8)
    {
        try { return JsonSerializer.Deserialize<NetMsg>(utf8, Json); }
        catch (JsonException) { return null; }
    }

    /// <summary>
    /// System.Text.Json locks an options instance once it has been used, so this shared object must
    /// be fully set up here. The omission rule compares each value against its type's default (0,
    /// false, null), not against property initializers, which matters for T and RecipeInfo.N.
    /// </summary>
    public static readonly JsonSerializerOptions Json = new()
    {
        PropertyNamingPolicy       = JsonNamingPolicy.CamelCase,
        PropertyNameCaseInsensitive = true,
        DefaultIgnoreCondition     = JsonIgnoreCondition.WhenWritingDefault,
    };
}

/// <summary>Server -> client chunk model.</summary>
public sealed class ChunkInfo
{
    /// <summary>
    /// Zero coordinates are omitted like any other default. Chunk (0, 0) therefore goes out with
    /// neither cx nor cz and still reads back as (0, 0).
    /// </summary>
    public int          Cx     { get; set; }
    public int          Cz     { get; set; }
    /// <summary>Standing-block indices the client must skip when meshing.</summary>
    public List<int>?   Gone   { get; set; }
    public List<StructInfo>? Structs { get; set; }
    public List<DropInfo>?   Drops   { get; set; }
    public string?            Land { get; set; }
    public List<int>?    Flora  { get; set; }
    public string?            Bare  { get; set; }
    public string?               Hydro { get; set; }
}

public sealed class HydroInfo
{
    public int    Cx {get;set;}
    public int    Cz {get;set;}
    public string?  Full {get;set;}
    public string?  Cells {get;set;}
    public float Floor {get;set;}
}

/// <summary>The whole wire protocol in one type. Most fields are absent from most messages.</summary>
public sealed class NetMsg
{
    /// <summary>
    /// T names the message kind and decides which other fields a reader looks at. Its initializer
    /// "" is not the string default null, so T is written on every message, even when empty; a
    /// message arriving without t keeps "".
    /// </summary>
    public string T {get;set;} = "";

    // ---- "pos" ----
    public float X {get;set;}
    public float Y {get;set;}
    public float Z {get;set;}
    public float Yaw {get;set;}
    public int A {get;set;}
    public int Pid {get;set;}

    // ---- structure acquisition ----
    public int Cx {get;set;}
    public int Cz {get;set;}
    public int I {get;set;}
    public int Piece {get;set;}
    public int Gx {get;set;}
    public int Y2 {get;set;}
    public int Gz {get;set;}
    public int Rot {get;set;}

    // open
    public int Seed {get;set;}
    public bool Caves {get;set;}
    public float Ore {get;set;}
    public List<long>? Shut {get;set;}
    public bool Rivers {get;set;}

    public List<long>? WetShut {get;set;}
    /// <summary>
    /// The long keys travel as JSON property names in string form, for example {"42": 0.5}, and are
    /// parsed back into long on read.
    /// </summary>
    public Dictionary<long, float>? Fills {get;set;}

    public long[]? LooseKeys {get;set;}
    public float[]? LooseTops {get;set;}

    // live water, one entry per chunk
    public List<HydroInfo>? Hydro {get;set;}
    public List<long>? LiveRivers {get;set;}

    // welcome
    public int WaterStyle {get;set;}

    /// <summary>Where a respawn puts you.</summary>
    public float Sx {get;set;}
    public float Sz {get;set;}

    // ---- time / survival / identity ----
    public double Time {get;set;}
    public float Health {get;set;}
    public float Hunger {get;set;}
    public float Air {get;set;}
    public string? Id {get;set;}
    public string? Name {get;set;}
    public string? Text {get;set;}
    public Avatar? Avatar {get;set;}
    public Dictionary<string, int>? Inv {get;set;}
    public int Coins {get;set;}
    public string? Tag {get;set;}
    public uint Color {get;set;}
    public List<string>? Cmds {get;set;}
    public List<CommandDef>? More {get;set;}
    public Dictionary<string, int>? Tasks {get;set;}
    public Dictionary<string, int>? Tiers {get;set;}
    public List<string>? Abilities {get;set;}
    public int Weather {get;set;}
    public float[]? Sky {get;set;}
    public long Xp {get;set;}
    public int Lv {get;set;}
    public List<AbilityDef>? AbilityDefs {get;set;}
    public List<TaskDef>? TaskDefs {get;set;}
    /// <summary>
    /// A false flag is never written, so only true goes out, and an absent noLevels reads as false.
    /// </summary>
    public bool NoLevels {get;set;}

    // balance
    public Dictionary<string, double>? Balance {get;set;}

    // ---- population ----
    public List<PlayerInfo>? Players {get;set;}
    public List<PlayerSnap>? Snaps {get;set;}

    // ---- world ----
    public List<ChunkInfo>? Chunks {get;set;}
    public StructInfo? Struct {get;set;}
    public BoxInfo? Box {get;set;}
    public FxInfo? Fx {get;set;}

    // ---- items ----
    public List<ItemInfo>? Items {get;set;}
    public List<RecipeInfo>? Recipes {get;set;}

    // craft
    public int Grid {get;set;}
    public List<string>? Cells {get;set;}

    // equip
    public List<string>? Hotbar {get;set;}
    public List<string>? Bag {get;set;}
    public List<string>? Worn {get;set;}

    // territory
    public List<RegionInfo>? Regions {get;set;}

    // coin
    public DropInfo? Drop {get;set;}

    // editor
    public int Mode {get;set;}

    // npc "say"
    public List<string>? Lines {get;set;}

    public List<BedInfo>? Beds {get;set;}
    /// <summary>
    /// Holos and Bars nest whole NetMsg objects, written with the same options, so each nested
    /// entry carries its own t and drops its own defaults.
    /// </summary>
    public List<NetMsg>?   Holos {get;set;}
    public List<NetMsg>?   Bars {get;set;}
    public List<int>?     Wear {get;set;}

    // mobs
    public List<MobType>? MobTypes {get;set;}
    public MobInfo? Mob {get;set;}
    public List<MobSnap>? Mobs {get;set;}

    public int Max {get;set;}
    public List<CosmeticInfo>? Cosmetics {get;set;}

    // belt
    public List<SlotInfo>? Slots {get;set;}
    public List<float>? Span {get;set;}
    public List<float>? Fr {get;set;}
    public string? On {get;set;}
    public List<BeltLoad>? Loads {get;set;}

    // hydro
    public List<int>? Ix {get;set;}
    public List<float>? Hs {get;set;}

    // effects
    public List<EffectInfo>? EffectDefs {get;set;}
    public List<BrewInfo>? Brews {get;set;}
    public List<EffectState>? Effects {get;set;}
}

/// <summary>A recipe, shaped (Cells) or shapeless (Parts).</summary>
public sealed class RecipeInfo
{
    public int W {get;set;}
    public int H {get;set;}
    public List<string>? Cells {get;set;}
    public Dictionary<string, int>? Parts {get;set;}
    public string? Station {get;set;}
    public bool Custom {get;set;}

    /// <summary>The time the station takes over this. Absent on the wire when zero.</summary>
    public float Secs {get;set;}

    /// <summary>
    /// Like T, Id and Item start as "" and so are written even when left empty.
    /// </summary>
    public string Id {get;set;} = "";
    public string Item {get;set;} = "";
    /// <summary>
    /// The omission rule tests N against 0, not 1, so a count of 1 is always written. A recipe with
    /// N = 0 is left out on the wire and reads back as 1.
    /// </summary>
    public int N {get;set;} = 1;

    /// <summary>
    /// These three are derived and never sent. A recipe counts as shaped only when Cells exists and
    /// has at least one entry, so an empty Cells list falls back to Parts.
    /// </summary>
    [JsonIgnore] public bool     Shaped => Cells is {Count: > 0};
    /// <summary>
    /// Shaped recipes count the non-empty cells, so ["plank","","plank","stick"] gives 3. Shapeless
    /// ones sum the Parts amounts, so {plank: 2, stick: 3} gives 5, and a null Parts gives 0.
    /// </summary>
    [JsonIgnore] public int      Units  => Shaped ? Cells!.Count(c => c.Length > 0) : (Parts?.Values.Sum() ?? 0);
    /// <summary>
    /// For a shaped recipe, Size is 2 only when both W and H are at most 2, so W = 2, H = 3 gives
    /// 3. For a shapeless one, Size is 2 while Units is at most 4, so the 5-unit example gives 3.
    /// </summary>
    [JsonIgnore] public int      Size   => Shaped ? (W <= 2 && H <= 2 ? 2 : 3) : (Units <= 4 ? 2 : 3);

    /// <summary>What crafting takes from the bench.</summary>
    public Dictionary<string, int> Cost()
    {
        // Shapeless cost is a fresh copy of Parts, so a caller that decrements the result leaves
        // the recipe untouched. A null Parts costs nothing.
        if (!Shaped) return new(Parts ?? new Dictionary<string, int>());
        var d = new Dictionary<string, int>();
        // Tallies each item name across the cells and skips blanks, so
        // ["plank","plank","","stick"] becomes {plank: 2, stick: 1}. Positions are dropped and
        // only counts remain.
        foreach (var c in Cells!) if (c.Length > 0) d[c] = d.GetValueOrDefault(c) + 1;
        return d;
    }

    public RecipeInfo Copy()
    {
        // MemberwiseClone copies the Cells and Parts references as they are, so both are replaced
        // with new collections. Without that, editing the copy's cells would change the original.
        // Strings cannot change and can stay shared.
        var r = (RecipeInfo)MemberwiseClone();
        r.Cells = Cells?.ToList();
        r.Parts = Parts is null ? null : new Dictionary<string, int>(Parts);
        return r;
    }
}

public sealed class PlayerInfo { }

public sealed class PlayerSnap
{
    public int A {get;set;}
    public float H {get;set;}
}

public sealed class StructInfo
{
    public float Dmg {get;set;}
    public float Rm {get;set;}
    public float Hit {get;set;}
    public float Fill {get;set;}
    public float Flow {get;set;}
    public int Stage {get;set;}
    public int Mat {get;set;}
    public int Style {get;set;}
    public int Tier {get;set;}
    public int TierTo {get;set;}
    public float TierLeft {get;set;}
    public float TierSecs {get;set;}
}

public sealed class BoxInfo
{
    public int Cap {get;set;}
    public int Pieces {get;set;}
    public float WoodDay {get;set;}
    public float Hours {get;set;}
    public int Tier {get;set;}
    public int TierTo {get;set;}
    public float TierLeft {get;set;}
    public float TierSecs {get;set;}
    public float UpSecs {get;set;}
    public int UpLevel {get;set;}
    public float Prog {get;set;}
    public float ProgMax {get;set;}
    public float Burn {get;set;}
    public float BurnMax {get;set;}
    public int Power {get;set;}
}

/// <summary>
/// Every member is a number, so any left at zero is dropped and reads back as zero. A reader cannot
/// tell an explicit zero from an unset one, and an all-zero effect goes out as {}.
/// </summary>
public sealed class FxInfo
{
    public float X {get;set;}
    public float Y {get;set;}
    public float Z {get;set;}
    public float Size {get;set;}
    public float Life {get;set;}
    public float Speed {get;set;}
    public float Gravity {get;set;}
    public float Ox {get;set;}
    public float Oy {get;set;}
    public float Oz {get;set;}
    public float Vx {get;set;}
    public float Vy {get;set;}
    public float Vz {get;set;}
    public int Shape {get;set;}
    public float Grow {get;set;}
    public float Drag {get;set;}
    public float Spin {get;set;}
    public float Bounce {get;set;}
    public float Wind {get;set;}
    public float Fade {get;set;}
}

public sealed class RegionInfo { }

public sealed class DropInfo
{
    public float Lie {get;set;}
    public float Tip {get;set;}
}

public sealed class BedInfo
{
    public float Wait {get;set;}
}

public sealed class SlotInfo
{
    /// <summary>
    /// A slot with I = 0 and N = 0 is sent as an empty object and restored with both at zero.
    /// </summary>
    public int I {get;set;}
    public int N {get;set;}
}

public sealed class BeltLoad
{
    public float At {get;set;}
}
