/*
 * Holds the per-item data of the game's catalogue. ItemInfo carries an item's numbers, recipe and
 * a list of ItemBox parts, and exposes Kind, Slot and Build through read-only properties that
 * clamp or range-check them. ItemBox converts material names to number codes and back through one
 * shared table.
 */
using System.Text.Json.Serialization;

namespace Game.Shared;

public sealed class ItemBox
{
    public const int Plain = 1;
    public const int Rock = 3;
    public const int Crystal = 7;
    public const int Glow = 8;
    public const int Boards = 9;
    public const int Blocks = 10;
    public const int Metal = 11;
    public const int Cloth = 12;
    public const int Glass = 13;
    public const int Snow = 14;
    public const int Timber = 16;
    public const int Fur = 18;

    public float X { get; set; }
    public float Y { get; set; }
    public float Z { get; set; }
    public float W { get; set; }
    public float H { get; set; }
    public float D { get; set; }
    public uint C { get; set; }
    public int M { get; set; }
    public float R { get; set; }
    public float T { get; set; }
    public int A { get; set; }

    public ItemBox() { }

    public ItemBox(float x, float y, float z, float w, float h, float d, uint c)
    {
        X = x; Y = y; Z = z; W = w; H = h; D = d; C = c;
    }

    public ItemBox(float x, float y, float z, float w, float h, float d, uint c, int m, float r = 0f)
    {
        X = x; Y = y; Z = z; W = w; H = h; D = d; C = c; M = m; R = r;
    }

    /// <summary>
    /// A null, empty or blank name gives 0. Otherwise the trimmed name is matched against Names
    /// ignoring case, so " Wood " gives Boards, 9. An unknown name also gives 0.
    /// </summary>
    public static int MaterialId(string name)
    {
        if (string.IsNullOrWhiteSpace(name)) return 0;
        foreach (var (material, id) in Names)
            if (string.Equals(material, name.Trim(), StringComparison.OrdinalIgnoreCase)) return id;
        return 0;
    }

    /// <summary>
    /// The reverse look-up: the first name in Names paired with this id, or null for an id missing
    /// from the table, such as 0.
    /// </summary>
    public static string? MaterialName(int id)
    {
        foreach (var (material, materialId) in Names)
            if (materialId == id) return material;
        return null;
    }

    /// <summary>
    /// Both look-ups read this table. Its names are the only ones MaterialId accepts, and its order
    /// decides which name MaterialName returns for an id.
    /// </summary>
    static readonly (string Name, int Id)[] Names =
    {
        ("plain", Plain), ("rock", Rock), ("crystal", Crystal), ("glow", Glow),
        ("wood", Boards), ("stone", Blocks), ("metal", Metal), ("cloth", Cloth),
        ("glass", Glass), ("snow", Snow), ("timber", Timber), ("fur", Fur)
    };
}

public sealed class ItemInfo
{
    public string Id { get; set; } = "";
    public string Name { get; set; } = "";
    public string? Blurb { get; set; }
    public int Kind { get; set; }
    public float Damage { get; set; }
    public float Reach { get; set; }
    public float Cooldown { get; set; }
    public float Armor { get; set; }
    public int Slot { get; set; }
    public float Food { get; set; }
    public float Heal { get; set; }
    public uint Color { get; set; }
    public string? Gathers { get; set; }
    public int Bonus { get; set; }
    public List<ItemBox>? Boxes { get; set; }

    public Dictionary<string, int>? Recipe { get; set; }
    public bool Custom { get; set; }
    public int Build { get; set; }
    public int Durability { get; set; }
    public int Tier { get; set; }
    public string? Station { get; set; }
    public string? Smelts { get; set; }
    public int SmeltNeed { get; set; }
    public float SmeltTime { get; set; }
    public float Burns { get; set; }
    public string? Acts { get; set; }
    public string? Sets { get; set; }
    public bool Warm { get; set; }
    public float Thrown { get; set; }
    public bool Sticks { get; set; }
    public int Stack { get; set; }
    public int Level { get; set; }
    public string? Effect { get; set; }
    public float EffectSecs { get; set; }
    public int EffectLevel { get; set; }
    public string? Lighter { get; set; }
    public bool Teleports { get; set; }
    public float Fuse { get; set; }
    public float Blast { get; set; }
    public float BlastDamage { get; set; }
    public float BlastPieces { get; set; }
    public bool Bursts { get; set; }
    public string? Leaves { get; set; }

    /// <summary>
    /// Every type but Armor counts as holdable, including the clamped values of Type.
    /// </summary>
    public bool Holdable => Type != ItemType.Armor;
    /// <summary>
    /// A Kind outside 0 to 5 is clamped, so 9 reads as (ItemType)5 and -1 as (ItemType)0.
    /// </summary>
    public ItemType Type => (ItemType)Math.Clamp(Kind, 0, 5);
    /// <summary>
    /// Build counts from 1: Build 1 is Defs.Pieces[0] and Build 71 is Pieces[70]. A Build of 0, one
    /// past the table, or any kind but Build gives -1.
    /// </summary>
    [JsonIgnore]
    public int Piece => Kind == (int)ItemType.Build ? Build > 0 && Build <= Defs.Pieces.Length ? Build - 1 : -1 : -1;
    /// <summary>
    /// Slot is clamped to 0 to 3 the same way.
    /// </summary>
    public WearSlot Wear => (WearSlot)Math.Clamp(Slot, 0, 3);

    /// <summary>
    /// MemberwiseClone copies shallowly, so the copy shares the Boxes list and Recipe dictionary
    /// with the original, and editing either changes both.
    /// </summary>
    public ItemInfo Copy() => (ItemInfo)MemberwiseClone();
}
