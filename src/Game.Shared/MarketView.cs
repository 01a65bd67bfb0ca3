namespace Game.Shared;

/// <summary>
/// The plugin market as the game's shop sees it, read straight off the server's entry.
/// `Owned` says whether the player owns it.
/// </summary>
public sealed class MarketPlugin
{
  public string Id { get; set; } = "";
  public string Name { get; set; } = "";
  public string Summary { get; set; }
  public string Description { get; set; }
  public string Author { get; set; } = "";
  public int Price { get; set; }
  /// <summary>
  /// A listing that omits its currency reads as "usd".
  /// </summary>
  public string Currency { get; set; } = "usd";
  public string Version { get; set; } = "";
  public string GameVersion { get; set; }
  public int Downloads { get; set; }
  public DateTime Updated { get; set; }
  public string Sha256 { get; set; }
  public long Size { get; set; }
  public string File { get; set; }
  public string Url { get; set; }
  public bool Owned { get; set; }
}

/// <summary>One listing page, with the server's error folded in (Error set when it
/// couldn't be reached — the game shows that line).</summary>
public sealed class MarketPage
{
  public List<MarketPlugin> Items { get; set; } = new();
  /// <summary>
  /// Page and Pages start at 1, so an empty or failed page still reads as page 1 of 1.
  /// </summary>
  public int Page { get; set; } = 1;
  public int Pages { get; set; } = 1;
  public int Total { get; set; }
  public string Error { get; set; }
}
