/*
 * Checks CosmeticRules.Clean, which drops cosmetics with nothing to show and holds every field of
 * the rest within bounds, and In, which finds the piece kept for a slot.
 */
using Game.Shared;

namespace Game.Tests;

public class CosmeticRulesTests
{
    [Fact]
    public void CleanKeepsOnePiecePerSlotWithItsArtInBounds()
    {
        var hat = new CosmeticInfo { Id = "h", Name = " ", Slot = " Hat ", Price = -5, Note = new string('n', 200),
            Boxes = [null!, new ItemBox(9, float.NaN, -9, 0, float.PositiveInfinity, 2, 0xFF123456)] };
        var cape = new CosmeticInfo { Id = "c", Name = new string('x', 50), Slot = "cape", Pattern = " STRIPE ", Length = 5, Color = 0xAA000001 };
        var trail = new CosmeticInfo { Id = "t", Slot = "trail", Fx = new CosmeticFx { Shape = "blob", Rate = 100, Size = float.NaN } };
        // h2 is a second hat, so only the first hat is kept.
        var kept = CosmeticRules.Clean([hat, new CosmeticInfo { Id = "h2", Slot = "hat", Boxes = [new ItemBox()] }, cape, trail]);

        Assert.Equal(["h", "c", "t"], kept.Select(c => c.Id));
        var h = kept[0];
        // A blank name takes the id, a negative price becomes 0, the note is cut to 120
        // characters, and the slot is trimmed and made lower-case.
        Assert.Equal(("hat", "h", 0, 120), (h.Slot, h.Name, h.Price, h.Note.Length));
        var b = Assert.Single(h.Boxes);
        // The null box is dropped. X 9 and D 2 are held to 1.5, Z −9 to −1.5, W 0 is raised to
        // 0.01, NaN becomes 0, and the colour loses its top byte.
        Assert.Equal((1.5f, 0f, -1.5f, 0.01f, 0.1f, 1.5f, 0x123456u), (b.X, b.Y, b.Z, b.W, b.H, b.D, b.C));
        var c = kept[1];
        // The name is cut to 40 characters, the pattern is trimmed and lower-cased, and a length
        // of 5 is held to 1.2.
        Assert.Equal((40, "stripe", 1.2f, 0x000001u), (c.Name.Length, c.Pattern, c.Length, c.Color));
        var fx = kept[2].Fx;
        // An unknown shape falls back to square, the rate is capped at 40, and a NaN size becomes
        // 0.08.
        Assert.Equal(("square", 40f, 0.08f), (fx.Shape, fx.Rate, fx.Size));
        Assert.Same(c, CosmeticRules.In(kept, "cape"));
        Assert.Null(CosmeticRules.In(null, "cape"));
    }

    [Fact]
    public void APieceWithNothingToShowIsDropped()
    {
        Assert.Empty(CosmeticRules.Clean(null));
        // Everything here is dropped: a null entry, an empty id, an id longer than 32 characters,
        // an unknown slot, a hat without boxes, boxes that are all null, and an aura without an
        // effect.
        Assert.Empty(CosmeticRules.Clean([
            null!,
            new CosmeticInfo { Id = "", Slot = "cape" },
            new CosmeticInfo { Id = new string('i', 33), Slot = "cape" },
            new CosmeticInfo { Id = "shoes", Slot = "feet" },
            new CosmeticInfo { Id = "bare", Slot = "hat" },
            new CosmeticInfo { Id = "nulls", Slot = "back", Boxes = [null!] },
            new CosmeticInfo { Id = "still", Slot = "aura" },
        ]));
        var many = new CosmeticInfo { Id = "m", Slot = "hat", Boxes = Enumerable.Range(0, 40).Select(_ => new ItemBox()).ToList() };
        // The box list is cut to MaxBoxes.
        Assert.Equal(CosmeticInfo.MaxBoxes, CosmeticRules.Clean([many])[0].Boxes.Count);
    }
}
