namespace Game.Shared;

/// <summary>
/// A material a piece can be in: what making one takes, and what use does to it.
/// </summary>
/// <param name="PerUnit">How much <see cref="Item"/> one unit of the piece takes
/// ("wood", "stone" and "tawnite" carry 1, emberglass 0.5) — combined with the piece's
/// own unit count it's the whole price.</param>
/// <param name="Right">Multiplier on tool damage when the tool is for it.</param>
/// <param name="Wrong">Multiplier when it isn't — harder stuff smashes back.</param>
/// <param name="Blast">Scales blast damage on this material.</param>
/// <param name="Surface">"wood", "stone", "metal" or "glass": what a piece's sides
/// look like — the material's own look, from one place.</param>
public sealed record MaterialDef(string Id, string Name, string Item, float PerUnit,
    int Hp, int LowHp, string Tool, float Right, float Wrong, float Blast,
    uint Color, uint Dark, uint Trim, int Level, string Surface);

/// <summary>
/// Every structural piece's tiers — the chain a piece walks
/// wood → stone → tawnite → veldrite → emberglass, one hammer step at a time. A stone-look
/// piece (<see cref="PieceDef.StoneLook"/>) is the wood piece's material twin: the same
/// shape, in the other look.
/// </summary>
[Tunable("hammer", "The hammer: mending and upgrading")]
public static class Materials
{
  /// <summary>What a brand-new piece is made of.</summary>
  public const int Wood = 0;
  /// <summary>The first thing a wood piece can be upgraded to.</summary>
  public const int Stone = 1;

  /// <summary>
  /// Array order is the tier number. Wood = 0 and Stone = 1, the `mat &lt;= Stone` test in Of, the
  /// `m &gt; Stone` test in Name and Next's index + 1 all depend on it. Appending a row extends the
  /// upgrade chain.
  /// </summary>
  public static readonly MaterialDef[] All =
  {
    new("wood", "Wood", "wood", 1f, 400, 250, "wood", 2f, 1f, 1f, 11172426u, 7754290u, 0u, 1, "wood"),
    new("stone", "Stone", "stone", 1f, 1500, 900, "stone", 2f, 0.3f, 0.3f, 10000530u, 7237228u, 0u, 4, "stone"),
    new("tawnite", "Tawnite", "tawnite", 1f, 3200, 1900, "stone", 1f, 0.15f, 0.26f, 13601605u, 9657130u, 15907962u, 14, "metal"),
    new("veldrite", "Veldrite", "veldrite", 1f, 5600, 3400, "stone", 0.7f, 0.1f, 0.22f, 5148556u, 3105890u, 8378060u, 22, "metal"),
    new("emberglass", "Emberglass", "emberglass", 0.5f, 9000, 5400, "stone", 0.5f, 0.06f, 0.18f, 4864572u, 3023910u, 16738876u, 30, "glass"),
  };

  /// <summary>A piece's material-twin index (its shape's wood-or-stone sibling; -1 for
  /// a fixture, or a shape with no twin at all) — the pair is found by the shape they
  /// share. Precomputed once from the catalogue.</summary>
  private static readonly int[] Twin = BuildTwins();

  /// <summary>
  /// Runs once at type initialisation and reads Defs.Pieces, which must already be filled. A pair
  /// needs the same Shape and the same Tiled flag. Span and fixture pieces never start one.
  /// </summary>
  private static int[] BuildTwins()
  {
    var twin = new int[Defs.Pieces.Length];
    Array.Fill(twin, -1);
    for (int i = 0; i < twin.Length; i++)
    {
      var ti = Defs.Pieces[i];
      if (ti.Fixture || ti.Span || ti.StoneLook)
        continue;  // only a plain wood-look piece starts a pair
      for (int j = 0; j < twin.Length; j++)
      {
        if (j == i)
          continue;
        var tj = Defs.Pieces[j];
        if (tj.Fixture || !tj.StoneLook)
          continue;  // the sibling must be a stone-look piece
        if (tj.Shape == ti.Shape && tj.Tiled == ti.Tiled)
        {
          twin[i] = j;
          twin[j] = i;
          break;  // the first matching stone-look sibling makes the pair
        }
      }
    }
    return twin;
  }

  /// <summary>True for a piece whose material can be upgraded at all — one with a
  /// twin on either side of the pair.</summary>
  public static bool Structural(Piece p) =>
    (uint)p < (uint)Twin.Length && Twin[(int)p] >= 0;

  /// <summary>The piece's wood-or-stone sibling. Null for anything that isn't
  /// structural.</summary>
  public static Piece? TwinOf(Piece p)
  {
    if (!Structural(p))
      return null;
    return (Piece)Twin[(int)p];
  }

  /// <summary>The material a piece is, given its look and the asked-for tier: a wood-look
  /// piece is always wood, a stone-look piece is stone unless a higher tier in range is
  /// asked for. -1 for a non-structural piece.</summary>
  public static int Of(Piece p, int mat)
  {
    if (!Structural(p))
      return -1;
    bool stone = Defs.Pieces[(int)p].StoneLook;
    // Examples: a stone-look piece asked for tier 3 is 3; asked for 0, 1 or an out-of-range 7 it
    // is 1. A wood-look piece is always 0.
    if (!stone || mat <= Stone || mat >= All.Length)
      return stone ? Stone : Wood;
    return mat;
  }

  /// <summary>The named tier a piece is made of — its hammer def (<see cref="All"/>),
  /// looked up by the same <see cref="Of"/> index everything else uses. Null for a
  /// piece that isn't built in any tiered material at all.</summary>
  public static MaterialDef? Def(Piece p, int mat)
  {
    int m = Of(p, mat);
    return m < 0 ? null : All[m];
  }

  /// <summary>Which look a piece's sides count as — its own tier's
  /// <see cref="MaterialDef.Surface"/> — or null where there's nothing to count.</summary>
  public static string? Surface(Piece p, int mat) => Def(p, mat)?.Surface;

  /// <summary>
  /// Matches trimmed and case-insensitive, so " Stone " finds tier 1. Null or an unknown id gives
  /// -1.
  /// </summary>
  public static int Index(string? id) => id == null
    ? -1
    : Array.FindIndex(All, m => string.Equals(m.Id, id.Trim(), StringComparison.OrdinalIgnoreCase));

  /// <summary>The squat pieces — fence, low wall, low gate — which take their tier's
  /// low HP. One place, so everything agrees on who a low piece is.</summary>
  public static bool Low(Piece p) => Defs.Pieces[(int)p].Shape is
    PieceShape.Fence or PieceShape.LowWall or PieceShape.Gate;

  /// <summary>Hits a piece takes at a tier; a low piece takes its tier's low HP and a
  /// foundation its share of the tier's HP. A piece with no tier wears its own
  /// catalogue HP (Defs.PieceHp).</summary>
  public static int Hp(Piece p, int mat)
  {
    var m = Def(p, mat);
    if (m == null)
      return Defs.PieceHp(p);
    if (Low(p))
      return m.LowHp;
    // FoundationHp is clamped to 0.05–100 before scaling. A 1500-HP stone tier with a factor of
    // 0.5 gives 750. The result is never below 1.
    return Placing.IsFoundation(p)
      ? Math.Max(1, (int)MathF.Round(m.Hp * Math.Clamp(Placing.FoundationHp, 0.05f, 100f)))
      : m.Hp;
  }

  /// <summary>Health by material, door style and the piece's own row: the piece's
  /// <see cref="Hp(Piece, int)"/> times the door style's share, never less than 1.</summary>
  public static int Hp(Piece p, int mat, int style) =>
    Math.Max(1, (int)MathF.Round(Hp(p, mat) * Doors.HpShare(p, style)));

  /// <summary>How many "units" of material a piece is made of — the sum of its own
  /// wood and stone counts. Every hammer price is priced through <see cref="Amount"/>.</summary>
  public static int Units(Piece p)
  {
    var def = Defs.Pieces[(int)p];
    int n = def.Wood + def.Stone;
    // For example, a piece counting 4 wood and 2 stone is 6 units.
    return n < 1 ? 1 : n;  // every piece prices to at least 1 unit, even with both counts zero
  }

  /// <summary>A piece's display name in its current material — "Tawnite wall" after an
  /// upgrade of a "Stone wall". Anything else keeps its catalogue name unchanged.</summary>
  public static string Name(Piece p, int mat)
  {
    var def = Defs.Pieces[(int)p];
    int m = Of(p, mat);
    // The slice keeps the space: "Stone wall" becomes "Tawnite" + " wall". Only stone-look names
    // at tier 2 or higher are renamed.
    return m > Stone && def.Name.StartsWith("Stone ", StringComparison.Ordinal) ? All[m].Name + def.Name[5..] : def.Name;
  }

  /// <summary>How much of a tier's item a piece is made of: its whole-piece price in
  /// units, times the tier's own rate, times <paramref name="scale"/>. Rounds up, never
  /// less than 1; a scale of zero or less costs nothing.</summary>
  public static int Amount(Piece p, int material, double scale = 1.0)
  {
    if (scale <= 0.0)
      return 0;
    // The material must be a valid index into All; otherwise this throws.
    var tier = All[material];
    // The 1e-6 keeps float error from pushing an exact product up a whole unit. Examples: 6 units
    // of emberglass at 0.5 is 3; 3 units is 1.5, which rounds up to 2.
    return Math.Max(1, (int)Math.Ceiling(Units(p) * tier.PerUnit * scale - 1e-6));
  }

  /// <summary>The single next tier of a piece for one use of the hammer
  /// (wood→stone→tawnite→veldrite→emberglass, one step per use).</summary>
  public static (Piece To, int Style, int Material)? Next(Piece p, int mat) => Step(p, mat, Of(p, mat) + 1);

  /// <summary>Like <see cref="Next"/>, with the tier chosen. Material 0 always drops a
  /// stone-look piece to its wood twin; any higher tier lands on the stone-look twin.</summary>
  public static (Piece To, int Style, int Material)? Step(Piece p, int mat, int material)
  {
    // Null for a non-structural piece or a tier outside All. Next at the top tier asks for
    // All.Length, so it gets null, and UpgradeCost does too.
    if (Of(p, mat) < 0 || material < 0 || material >= All.Length)
      return null;
    var stone = Defs.Pieces[(int)p].StoneLook;
    if (material == Wood)
      // back to a brand-new piece, in the wood look
      return (stone ? TwinOf(p)!.Value : p, 0, Wood);
    // plain stone keeps style 0; anything past it carries its tier's own number
    return (stone ? p : TwinOf(p)!.Value, material == Stone ? 0 : material, material);
  }

  /// <summary>The hammer cost for one use: the next tier's item and what the piece
  /// takes of it, scaled. Null at the top of the chain.</summary>
  public static (string Item, int Amount)? UpgradeCost(Piece p, int mat, double scale = 1.0) =>
    Next(p, mat) is (_, _, var to) ? (All[to].Item, Amount(p, to, scale)) : null;

  /// <summary>What building a piece in its tier takes — its whole-piece price in the
  /// tier's own item. Null for a piece that isn't structural.</summary>
  public static (string Item, int Amount)? Made(Piece p, int mat)
  {
    int m = Of(p, mat);
    return m < 0 ? null : (All[m].Item, Amount(p, m));
  }

  /// <summary>What a mend of <paramref name="points"/> percent costs: that share of the
  /// piece's price at its current material, times <see cref="RepairShare"/> and
  /// <paramref name="scale"/>. A piece with no material pays out of its catalogue wood
  /// and stone counts instead.</summary>
  public static List<(string Item, int Amount)> RepairCost(Piece p, int mat, double points, double scale = 1.0)
  {
    var cost = new List<(string, int)>();
    // Points outside 0–100 are clamped. With RepairShare 0.5, a 40-point mend at scale 1 is a 0.2
    // share. Zero points or a zero scale returns an empty list.
    double share = Math.Clamp(points, 0.0, 100) / 100.0 * RepairShare * scale;
    if (share <= 0)
      return cost;
    int m = Of(p, mat);
    if (m >= 0)
    {
      // Example: a 6-unit stone piece at a 0.2 share costs ceil(1.2) = 2 stone. Any positive share
      // costs at least 1.
      cost.Add((All[m].Item, Math.Max(1, (int)Math.Ceiling(Units(p) * All[m].PerUnit * share - 1e-6))));
      return cost;
    }
    // no material line: paid out of its catalogue price
    var def = Defs.Pieces[(int)p];
    // A piece with no tier and zero wood and stone counts mends for nothing: the list comes back
    // empty.
    if (def.Wood > 0)
      cost.Add(("wood", Math.Max(1, (int)Math.Ceiling(def.Wood * share - 1e-6))));
    if (def.Stone > 0)
      cost.Add(("stone", Math.Max(1, (int)Math.Ceiling(def.Stone * share - 1e-6))));
    return cost;
  }

  /// <summary>How much a piece's material scales blast damage — its tier's
  /// <see cref="MaterialDef.Blast"/>, or the piece's own share where it has no tier.</summary>
  public static float BlastFactor(Piece p, int mat)
  {
    var m = Def(p, mat);
    // A piece with no tier takes its blast scale from Blasts instead of the material table.
    return m == null ? Blasts.PieceShare(p) : m.Blast;
  }

  /// <summary>The hammer's idle rate: HP back per blow, and how often one lands.</summary>
  public static float MendPerBlow = 25f, MendPace = 0.45f;

  /// <summary>Seconds the hammer waits after a hit before its mend clock starts.</summary>
  public static float MendAfterHit = 8f;

  /// <summary>Fraction of a piece's own price a full mend, broken to nothing back to
  /// full, costs.</summary>
  public static float RepairShare = 0.5f;

  /// <summary>The share of a piece's own price credited for breaking it.</summary>
  public static float BreakShare = 0.5f;
}
