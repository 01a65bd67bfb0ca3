/*
 * Checks item rules: stack sizes and the bag slots and room they give, stack overrides, thrown
 * damage and speed, pickaxe tiers, and how item kind, slot and build map to types.
 */
using Game.Shared;

namespace Game.Tests;

public class ItemsTests
{
    /// <summary>
    /// First throws if the id is not a built-in item.
    /// </summary>
    static ItemInfo Item(string id) => Items.Builtin.First(i => i.Id == id);

    [Fact]
    public void ABagHoldsWhatItsSlotsAndStacksAllow()
    {
        Assert.Equal((64, 16, Items.MaxStack, Items.MaxStack), (Items.StackOf("flask"), Items.StackOf("tonic_renew"), Items.StackOf("wood"), Items.StackOf((string)null!)));
        // Slots round up, so 999 wood fits one slot and 1000 need two. This makes MaxStack 999. A
        // count of zero or less takes no slots.
        Assert.Equal((0L, 0L, 1L, 2L, 2L), (Items.SlotsFor("wood", 0), Items.SlotsFor("wood", -3), Items.SlotsFor("wood", 999), Items.SlotsFor("wood", 1000), Items.SlotsFor("flask", 65)));
        // 1000 wood take 2 slots, 1 flask takes 1, and 0 stone takes none, for 3 in all.
        Assert.Equal(3L, Items.SlotsUsed(new Dictionary<string, int> { ["wood"] = 1000, ["flask"] = 1, ["stone"] = 0 }));
        // The item asked about is left out of what is taken: 35 free slots of wood.
        Assert.Equal(34965L, Items.RoomFor(new Dictionary<string, int> { ["stone"] = 5, ["wood"] = 7 }, "wood", 36));
        // An overfull bag never reports less room than it already holds.
        Assert.Equal(50000L, Items.RoomFor(new Dictionary<string, int> { ["wood"] = 50000 }, "wood", 1));
        // 5000 stone need 6 slots, more than the 2 there are, so there is no room.
        Assert.Equal(0L, Items.RoomFor(new Dictionary<string, int> { ["stone"] = 5000 }, "wood", 2));
    }

    [Fact]
    public void AStackCanBeOverriddenAndPutBack()
    {
        try
        {
            // An item that is not built in can still be given a stack size.
            Items.SetStack("test_thing", 10);
            Assert.Equal(10, Items.StackOf("test_thing"));
            // Zero or the cap drops the entry, so the built-in count is gone until a reset.
            Items.SetStack("flask", 0);
            Assert.Equal(Items.MaxStack, Items.StackOf("flask"));
        }
        finally { Items.ResetStacks(); }
        // ResetStacks brings back the built-in 64 and drops the test entry.
        Assert.Equal((64, Items.MaxStack), (Items.StackOf("flask"), Items.StackOf("test_thing")));
        // The ItemInfo overload reads the item's own Stack and gives MaxStack for null.
        Assert.Equal((Items.MaxStack, 16), (Items.StackOf((ItemInfo)null!), Items.StackOf(new ItemInfo { Stack = 16 })));
    }

    [Fact]
    public void ThrownDamageAndSpeedFollowWhatTheItemIs()
    {
        Assert.Equal(6f, Items.ThrownDamage(Item("stone")));             // its own Thrown
        Assert.Equal(14.4f, Items.ThrownDamage(Item("sword")), 4);       // a weapon: 60% of 24
        Assert.Equal(4f, Items.ThrownDamage(Item("hammer")));            // a tool: 50% of 8
        Assert.Equal(2f, Items.ThrownDamage(Item("saddle")));            // never under 2
        Assert.Equal(1f, Items.ThrownDamage(Item("wood")));
        Assert.Equal(0f, Items.ThrownDamage(Item("teleport_ball")));
        Assert.Equal(0f, Items.ThrownDamage(null!));
        Assert.Equal(29f, Items.ThrownDamage(Item("spear")));
        Assert.Equal(24f * 1.2f, Items.ThrowSpeed(Item("spear"), 5), 4);  // power held to 1, sticks fly faster
        // A null item still has a speed of 9.
        Assert.Equal(9f, Items.ThrowSpeed(null!, -1));
    }

    [Fact]
    public void EachPickaxeBreaksTheNodesItsTierReaches()
    {
        // A pickaxe breaks a node when its Tier is at least what PickNeeded asks for.
        static bool Breaks(string pick, NodeKind kind, int ore) => Item(pick).Tier >= Items.PickNeeded(kind, ore);
        Assert.True(Breaks("wood_pickaxe", NodeKind.Rock, 0));
        Assert.False(Breaks("wood_pickaxe", NodeKind.Ore, 0));
        Assert.True(Breaks("pickaxe", NodeKind.Ore, 1));
        Assert.True(Breaks("tawnite_pickaxe", NodeKind.Ore, 2));
        Assert.False(Breaks("tawnite_pickaxe", NodeKind.Ore, 3));
        Assert.True(Breaks("veldrite_pickaxe", NodeKind.Ore, 3));
        Assert.Equal(0, Items.PickNeeded(NodeKind.Tree, 3));
        Assert.Equal(("a pickaxe", "a stone pickaxe", "a tawnite pickaxe", "a veldrite pickaxe"),
            (Items.PickName(0), Items.PickName(2), Items.PickName(Items.PickNeeded(NodeKind.Ore, 2)), Items.PickName(9)));
        Assert.Equal(("", "breaks rock", "breaks every ore"), (Items.PickBreaks(0), Items.PickBreaks(1), Items.PickBreaks(7)));
    }

    [Fact]
    public void KindAndSlotAreClampedAndOnlyABuildItemIsAPiece()
    {
        // Kind is clamped to 0..5 and Slot to at most 3.
        Assert.Equal((ItemType)5, new ItemInfo { Kind = 9 }.Type);
        Assert.Equal(ItemType.Material, new ItemInfo { Kind = -2 }.Type);
        Assert.Equal((WearSlot)3, new ItemInfo { Slot = 7 }.Wear);
        // Piece is Build − 1 only for kind 5 with Build within the piece table, and -1 otherwise.
        Assert.Equal((0, -1, -1, -1), (new ItemInfo { Kind = 5, Build = 1 }.Piece, new ItemInfo { Kind = 5, Build = 0 }.Piece,
            new ItemInfo { Kind = 5, Build = Defs.Pieces.Length + 1 }.Piece, new ItemInfo { Kind = 4, Build = 1 }.Piece));
        Assert.False(Item("bark_helmet").Holdable);
    }
}
