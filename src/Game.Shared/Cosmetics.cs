namespace Game.Shared;

/// <summary>
/// A cosmetic in the shop, as the game needs to know it: what to call it, what to draw,
/// and where it goes. The server keeps the authoritative copy.
/// </summary>
public sealed class CosmeticInfo
{
  /// <summary>How many little door/window boxes one cosmetic model may carry at most.</summary>
  public const int MaxBoxes = 32;

  /// <summary>Where a cosmetic can be worn.</summary>
  public static readonly string[] Slots = { "hat", "cape", "back", "trail", "aura" };
  /// <summary>The patterns a cape can be worn in.</summary>
  public static readonly string[] Patterns = { "plain", "border", "stripe", "split", "check" };
  /// <summary>The little shapes a trail can leave behind.</summary>
  public static readonly string[] Shapes = { "square", "spark", "ember", "leaf", "flake", "bubble", "star", "heart", "note" };

  /// <summary>
  /// Id and Name default to "" when absent from the JSON. Note, Boxes, Pattern and Fx have no
  /// default and stay null when absent.
  /// </summary>
  public string Id { get; set; } = "";
  public string Name { get; set; } = "";
  /// <summary>One of <see cref="Slots"/> — where it's worn.</summary>
  public string Slot { get; set; } = "hat";
  /// <summary>The seller's note on this one, shown on the shop page.</summary>
  public string Note { get; set; }
  public int Price { get; set; }
  /// <summary>Small door/window boxes that travel with its model, capped at
  /// <see cref="MaxBoxes"/>.</summary>
  public List<ItemBox> Boxes { get; set; }
  /// <summary>A glowing cape back.</summary>
  public bool Glow { get; set; }
  /// <summary>The colours a cape is worn in — two colours and a pattern across it.</summary>
  public uint Color { get; set; }
  public uint Color2 { get; set; }
  public string Pattern { get; set; }
  /// <summary>A hat's own length (how far its pieces reach off your head). 0 means the
  /// worn shape's default.</summary>
  public float Length { get; set; }
  /// <summary>
  /// May be null when the server sends no effect for this cosmetic.
  /// </summary>
  public CosmeticFx Fx { get; set; }
}

/// <summary>
/// What a hat's looks and a trail's travel are made of. Defaults here are simply what a
/// field left unset means.
/// </summary>
public sealed class CosmeticFx
{
  /// <summary>Little shapes leaving the one worn, per second.
  /// square spark ember leaf flake bubble star heart note</summary>
  public string Shape { get; set; } = "square";
  /// <summary>
  /// Shapes emitted per second, 8 when the field is unset.
  /// </summary>
  public float Rate { get; set; } = 8;
  public uint Color { get; set; }
  public uint Color2 { get; set; }        // colour blended in partway through
  public float Size { get; set; } = 0.08f;
  public float Life { get; set; } = 1;
  public float Rise { get; set; }         // a metre or so per second is a rise
  public float Spread { get; set; } = 0.3f;
  public float Drift { get; set; }        // sideways, if it hangs in the air
  public bool Glow { get; set; }
}

/// <summary>
/// What's worn, and what's owned — the server's copy is what the game draws from after
/// a login, and what every other player walking past you sees too.
/// </summary>
public sealed class MyCosmetics
{
  /// <summary>
  /// Starts empty so a reply without these fields reads as "owns nothing, wears nothing" rather
  /// than null.
  /// </summary>
  public List<CosmeticInfo> Owned { get; set; } = new();
  /// <summary>slot -> cosmetic id; a missing key means plain.</summary>
  public Dictionary<string, string> Wearing { get; set; } = new();
  public string Shop { get; set; }
  /// <summary>Set when the server couldn't be reached.</summary>
  public string Error { get; set; }
}

/// <summary>A wear/remove (cosmetics, equipment and ability slots all share the shape).</summary>
public sealed class WearRequest
{
  public string Slot { get; set; } = "";
  public string Id { get; set; }
}
