using System.Numerics;

namespace Game.Shared;

/// <summary>Beds: the furnishing, its model, its name, and the numbers for waking.</summary>
[Tunable("beds", "Beds and waking")]
public static class Beds
{
    /// <summary>The furnishing's item id.</summary>
    public const string Item = "bed";

    public const float Width = 1f, Length = 1.9f;
    /// <summary>The surface you lie on, above the ground it stands on.</summary>
    public const float Top = 0.62f;

    // --- The name the bed takes ------------------------------------------
    /// <summary>How long a bedside name may be.</summary>
    public const int NameLength = 24;
    /// <summary>What a bed that was left unnamed is called.</summary>
    public const string Unnamed = "Bed";

    /// <summary>
    /// A name as it is stored and shown: styling stripped, one line, no angle brackets, at most
    /// <see cref="NameLength"/>, and <see cref="Unnamed"/> if nothing is left.
    /// </summary>
    public static string CleanName(string typed)
    {
        // Line breaks become spaces before the styling is stripped, which would drop them, and
        // angle brackets after it, so a name stays on one line and no bracketed tag survives. A
        // null name is treated as empty and ends as Unnamed.
        string s = Styled.Strip((typed ?? "").Replace('\n', ' ').Replace('\r', ' ')).Replace('<', ' ').Replace('>', ' ').Trim();
        // Trimmed again after the cut, because a cut that lands just after a space would leave a
        // trailing space. The stored name can therefore be shorter than NameLength.
        if (s.Length > NameLength) s = s[..NameLength].Trim();
        return s.Length == 0 ? Unnamed : s;
    }

    /// <summary>Seconds as a person reads them: "42 s", or "12:40" once a minute is there. Rounds up.</summary>
    public static string Clock(double seconds)
    {
        // Rounding up means a timer with 0.2 s left reads "1 s", not "0 s". Negative time reads "0
        // s". Minutes never roll into hours: 759.1 reads "12:40" and 3700 reads "61:40".
        int s = (int)Math.Ceiling(Math.Max(0, seconds));
        return s < 60 ? $"{s} s" : $"{s / 60}:{s % 60:00}";
    }

    /// <summary>
    /// The arguments are the centre x,y,z, then the size w,h,d, a colour, the material as an int,
    /// and an optional r.
    /// </summary>
    static ItemBox B(float x, float y, float z, float w, float h, float d, uint c, int m, float r = 0)
        => new(x, y, z, w, h, d, c, m, r);

    /// <summary>Slats, four legs, a headboard, a mattress, a pillow and a blanket.</summary>
    public static List<ItemBox> Model()
    {
        const uint wood = 0x8A5E38, blanket = 0xE8E0CC, pillow = 0xF6F1E4;
        const int timber = ItemBox.Timber, cloth = ItemBox.Cloth;
        return new()
        {
            B(0, -0.06f, 0.14f, 0.2f, 0.035f, 0.36f, wood, timber),        // support slats
            B(-0.09f, -0.045f, -0.035f, 0.028f, 0.13f, 0.028f, 0x6E4828, timber, 0.5f), // leg
            B( 0.09f, -0.045f, -0.035f, 0.028f, 0.13f, 0.028f, 0x6E4828, timber, 0.5f),
            B(0,  0.000f,  -0.035f, 0.17f, 0.100f, 0.020f, 0x9A6C42, timber),   // headboard
            B(-0.09f, -0.065f, 0.315f, 0.028f, 0.08f, 0.028f, 0x6E4828, timber, 0.5f), // leg
            B( 0.09f, -0.065f, 0.315f, 0.028f, 0.08f, 0.028f, 0x6E4828, timber, 0.5f),
            B(0, -0.025f, 0.140f, 0.18f, 0.040f, 0.330f, blanket, cloth, 0.5f),    // mattress
            B(0,  0.005f,  0.020f, 0.13f, 0.030f, 0.070f, pillow, cloth, 0.9f),     // pillow
            B(0, -0.012f, 0.200f, 0.19f, 0.030f, 0.200f, 0xC8452E, cloth, 0.4f),    // blanket
            B(0,  0.008f, 0.105f, 0.19f, 0.022f, 0.040f, blanket, cloth, 0.6f),     // blanket, folded back
        };
    }

    public static float WakeBeside = 1.45f;
    public static float WakeUp = 0.08f;
    public static float WakeDry = 1.1f;
    public static float WakeLevel = 0.75f;
    /// <summary>How far away a bed may be set down.</summary>
    public static float SetReach = 6f;
}
