namespace Game.Shared;

/// <summary>One thing a potion can do.</summary>
public sealed class EffectInfo
{
    public string Id { get; set; } = "";
    public string Name { get; set; } = "";

    /// <summary>Styled text.</summary>
    public string Blurb { get; set; }

    public uint Color { get; set; }

    /// <summary>
    /// What the chip shows, or null for none.
    /// </summary>
    public string Icon { get; set; }

    public bool Bad { get; set; }

    /// <summary>Not one of the game's own.</summary>
    public bool Custom { get; set; }

    /// <summary>
    /// A new effect has one level unless it says otherwise.
    /// </summary>
    public int Levels { get; set; } = 1;
}

/// <summary>One thing a player is feeling right now.</summary>
public sealed class EffectState
{
    public string Id { get; set; } = "";

    /// <summary>Strength, from 1.</summary>
    public int L { get; set; }

    /// <summary>
    /// Seconds left on it.
    /// </summary>
    public float S { get; set; }

    /// <summary>Magnitude.</summary>
    public float M { get; set; }
}

/// <summary>One brew: what it makes and how long it takes.</summary>
public sealed class BrewInfo
{
    public string Id { get; set; } = "";
    public string Item { get; set; } = "";
    public int N { get; set; } = 1;

    /// <summary>The <see cref="EffectInfo"/> it is based on.</summary>
    public string Base { get; set; } = "";

    /// <summary>The ingredients, by item and count.</summary>
    public Dictionary<string, int> Parts { get; set; } = new();

    public float Seconds { get; set; }
    public bool Custom { get; set; }

    /// <summary>A copy with its own ingredient table, so changing one does not change the other.</summary>
    public BrewInfo Copy()
    {
        // MemberwiseClone shares the Parts dictionary, so it is replaced with a copy. The other
        // members are strings and values, so sharing them lets no change in one reach the other.
        var copy = (BrewInfo)MemberwiseClone();
        copy.Parts = new Dictionary<string, int>(Parts);
        return copy;
    }
}
