/*
 * Holds a character's look as eight integer indexes into fixed color palettes and style counts,
 * with display names for the styles. Default gives a starting look, Clamp pulls each index back
 * into its list's range so it can index the arrays, and Copy gives an independent duplicate.
 */
namespace Game.Shared;

// Pure appearance data: each field indexes one of the palettes or style lists below.
public sealed class Avatar
{
    /// <summary>
    /// These counts match the lengths of the name arrays below, and Clamp bounds Hair, Body, Hat
    /// and Height by them, so a new name needs its count raised too.
    /// </summary>
    public const int HairStyles = 8;
    public const int Bodies = 2;
    public const int Hats = 4;
    public const int Heights = 5;

    public static readonly uint[] HairColors =
    {
        0x231A14, 0x4A2F1D, 0x8A5A2B, 0xC9A04E, 0xE8D9A0, // black, brown, golden, fair, blonde
        0xB5452C, 0x8C8C8C, 0xF2F2F2, 0x3B6FB5, 0xD9478C,
    };

    // Skin before shading.
    public static readonly uint[] SkinTones =
    {
        0xF6D7B8, 0xEBC096, 0xD9A066, 0xB97A4A, 0x8D5A34, // light, peach, tan, brown, dark
        0x5E3B24,
        0xE8B4A0, 0xC68E6E,
    };

    public static readonly uint[] Cloth =
    {
        0xF0642D, 0xD43D3D, 0xE8B23A, 0x4C9A52, 0x2F6B4F, 0x3A8FB7, 0x2D4F8E, 0x7A4FB5,
        0xD9478C, 0xEFE6D0, 0x8B6B4A, 0x2B2F36,
    };

    public static readonly string[] HairNames = { "Shaved", "Short", "Flat top", "Mohawk", "Long", "Bun", "Ponytail", "Bob" };
    public static readonly string[] BodyNames = { "Male", "Female" };
    public static readonly string[] HatNames = { "None", "Cap", "Beanie", "Straw hat" };
    public static readonly string[] HeightNames = { "Short", "Compact", "Average", "Tall", "Towering" };

    public int Skin { get; set; }
    public int Hair { get; set; }
    public int HairColor { get; set; }
    public int Top { get; set; }
    public int Bottom { get; set; }
    public int Hat { get; set; }
    public int Height { get; set; }
    public int Body { get; set; }

    /// <summary>
    /// Hat and Body keep their default of zero.
    /// </summary>
    public static Avatar Default() => new() { Skin = 1, Hair = 1, HairColor = 1, Top = 0, Bottom = 6, Height = 2 };

    public void Clamp()
    {
        // Eight skin tones allow 0 to 7, so 9 becomes 7 and -2 becomes 0.
        Skin = Math.Clamp(Skin, 0, SkinTones.Length - 1);
        Hair = Math.Clamp(Hair, 0, HairStyles - 1);
        HairColor = Math.Clamp(HairColor, 0, HairColors.Length - 1);
        Top = Math.Clamp(Top, 0, Cloth.Length - 1);
        Bottom = Math.Clamp(Bottom, 0, Cloth.Length - 1);
        Hat = Math.Clamp(Hat, 0, Hats - 1);
        Height = Math.Clamp(Height, 0, Heights - 1);
        Body = Math.Clamp(Body, 0, Bodies - 1);
    }

    /// <summary>
    /// Every field is an int, so the shallow clone shares nothing with the original.
    /// </summary>
    public Avatar Copy() => (Avatar)MemberwiseClone();
}
