/*
 * Defines the built-in items, the shared tuning constants, and the stack and bag-room arithmetic
 * that works on item ids. Builtin is built once, when the type initializes, from the hand-written
 * Basic list, one item per building piece from PieceItem, and the tonic items. Each of these goes
 * through Laid, which sets its cost and station from its built-in recipe, and then through
 * Levels.Stamped. Stack sizes live in a concurrent table that is filled lazily: the first StackOf
 * or SetStack call loads it from Builtin, and SlotsFor, SlotsUsed and RoomFor all count slots
 * through StackOf. The throwing helpers work out damage and launch speed from item fields.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;

namespace Game.Shared;

/// <summary>Tuning values and definitions for items.</summary>
public static class Items
{
    /// <summary>Slots in the hotbar.</summary>
    public const int HotbarSlots = 9;
    /// <summary>Slots in a bag.</summary>
    public const int BagSlots = 36;
    /// <summary>Most slots a bag grows to.</summary>
    public const int BagSlotsMax = 2000;
    /// <summary>How many of one item fit in a slot.</summary>
    public const int MaxStack = 999;
    /// <summary>More than anything carryable: the cap for limit-less lookups.</summary>
    public const int CarryMost = 100_000_000;
    /// <summary>Damage from a bare fist.</summary>
    public const float FistDamage = 5f;
    /// <summary>Reach of a tool with nothing saying otherwise.</summary>
    public const float DefaultReach = 2.8f;
    /// <summary>Swing pace of a tool with nothing saying otherwise.</summary>
    public const float DefaultCooldown = 0.5f;
    /// <summary>Hardest a worn suit gets.</summary>
    public const float MaxArmor = 80f;
    /// <summary>Reach of an empty hand for picking a prop back up.</summary>
    public const float PickupReach = 3.2f;
    /// <summary>Reach of a throw.</summary>
    public const float CastReach = 16f;
    /// <summary>How large a piece is drawn when it is held as an item.</summary>
    public const float FloatDepth = 0.30f;
    /// <summary>Metres/s²: how fast a lobbed ball falls.</summary>
    public const float ThrowGravity = 19f;
    /// <summary>Seconds between reaching back and letting go.</summary>
    public const float ThrowWindup = 0.9f;

    /// <summary>
    /// False until ResetStacks has run once. StackOf and SetStack check it, so the table is loaded
    /// from Builtin on first use rather than during type initialization.
    /// </summary>
    private static bool _stacksRead;
    /// <summary>
    /// Holds only stack sizes below MaxStack, keyed by item id. An id with no entry stacks to
    /// MaxStack, so the table never needs an entry for the common case.
    /// </summary>
    private static readonly ConcurrentDictionary<string, int> Stacks = new();

    /// <summary>How much of <paramref name="id"/> a bag of <paramref name="slots"/> slots can hold, given what else the bag has in it: the rest keep their own room.</summary>
    public static long RoomFor(IReadOnlyDictionary<string, int> inside, string id, int slots)
    {
        // Counts in long because the slot total of many large stacks is summed here.
        long taken = 0;
        // Adds the slots held by every other item. Entries with a zero or negative count take no
        // room, and the item being asked about is left out, so its own current slots are counted
        // as room for it rather than as taken.
        foreach ((string other, int have) in inside)
            if (have > 0 && other != id) taken += SlotsFor(other, have);
        // The result is the total amount of id the bag could hold, including what it already has,
        // not the extra room. For example, a 36-slot bag with 1500 wood and 10 stone, both at
        // stack 999: wood takes 2 slots, which leaves 34 × 999 = 33966 stone. The outer Max keeps
        // the answer from falling below what is already held when the other items overfill the
        // bag.
        return Math.Max(inside.TryGetValue(id, out int mine) ? mine : 0, Math.Max(0, slots - taken) * StackOf(id));
    }

    /// <summary>
    /// Rounds up to whole slots. At stack 999, 1000 items need (1000 + 998) / 999 = 2 slots, 999
    /// items need 1, and zero or negative counts need 0.
    /// </summary>
    public static long SlotsFor(string id, long n) => n > 0 ? (n + StackOf(id) - 1) / StackOf(id) : 0;
    /// <summary>
    /// Every entry is counted, with no filtering of the bag's own contents; SlotsFor returns 0 for
    /// non-positive counts.
    /// </summary>
    public static long SlotsUsed(IReadOnlyDictionary<string, int> inside) => inside.Sum(kv => SlotsFor(kv.Key, kv.Value));

    /// <summary>How many of an item fit in a slot.</summary>
    public static int StackOf(ItemInfo i) => i == null || i.Stack <= 0 ? MaxStack : Math.Min(i.Stack, MaxStack);

    /// <summary>How many of <paramref name="id"/> fit in a slot. A count is never believed past the cap.</summary>
    public static int StackOf(string id)
    {
        // Loads the table on first use, so a lookup never sees an empty table and returns MaxStack
        // for everything.
        if (!_stacksRead) ResetStacks();
        // A null id or an id with no entry falls back to MaxStack.
        return id != null && Stacks.TryGetValue(id, out int n) ? n : MaxStack;
    }

    /// <summary>
    /// Overrides the stack size of one id at run time. A later ResetStacks call wipes every
    /// override.
    /// </summary>
    public static void SetStack(string id, int stack)
    {
        // Loads the built-in sizes first. Without this, the next StackOf would run ResetStacks and
        // clear the override set here.
        if (!_stacksRead) ResetStacks();
        // Only sizes strictly between 0 and MaxStack are stored. Zero, negative, or MaxStack and
        // above remove the entry, which puts the id back to the full MaxStack.
        if (stack > 0 && stack < MaxStack) Stacks[id] = stack;
        else Stacks.TryRemove(id, out _);
    }

    /// <summary>
    /// Throws away every override and rebuilds the table from the Stack values in Builtin.
    /// </summary>
    public static void ResetStacks()
    {
        // Clears before refilling, so an id whose override is not among the built-in sizes returns
        // to MaxStack.
        Stacks.Clear();
        // Built-in items whose Stack is below MaxStack are added here, such as the bucket at 16,
        // the teleporter ball at 32, and the fuse lighter at 1. The same bounds are used as in
        // SetStack.
        foreach (ItemInfo i in Builtin)
            if (i.Stack > 0 && i.Stack < MaxStack) Stacks[i.Id] = i.Stack;
        // Set only after the table is filled.
        _stacksRead = true;
    }

    /// <summary>Damage of an item when thrown: 0 for one that only teleports.</summary>
    public static float ThrownDamage(ItemInfo i)
    {
        // A null item, or a teleporting item with no thrown damage of its own such as the
        // teleporter ball, does no damage.
        if (i == null || (i.Teleports && i.Thrown <= 0f)) return 0f;
        // An explicit Thrown value wins, for example stone at 6. Otherwise a weapon throws at 60%
        // of its damage and a tool at 50%, neither below 2, so the 24-damage sword throws for 14.4
        // and the 8-damage hammer for 4. Anything else does 1.
        return i.Thrown > 0f ? i.Thrown :
            i.Type == ItemType.Weapon ? MathF.Max(2f, i.Damage * 0.6f) :
            i.Type == ItemType.Tool ? MathF.Max(2f, i.Damage * 0.5f) : 1f;
    }

    /// <summary>
    /// How fast something leaves the hand, from how hard you threw it (0 to 1) and what it is. What sticks flies
    /// a fifth faster.
    /// </summary>
    public static float ThrowSpeed(ItemInfo i, float power)
        => (9f + 15f * Math.Clamp(power, 0f, 1f)) * (i != null && i.Sticks ? 1.2f : 1f);

    /// <summary>
    /// The base for every hand-made item. It copies the boxes into a new list and takes the item's
    /// colour from the first box, or white when there are none. Helpers such as Armour may
    /// overwrite that colour afterwards.
    /// </summary>
    private static ItemInfo Make(string id, string name, ItemType kind, string blurb, params ItemBox[] boxes)
        => new()
        {
            Id = id,
            Name = name,
            Kind = (int)kind,
            Blurb = blurb,
            Boxes = boxes.ToList(),
            Color = (boxes.Length > 0 ? boxes[0].C : 0xFFFFFF)
        };

    /// <summary>
    /// Same as the array form, for models built as lists.
    /// </summary>
    private static ItemInfo Make(string id, string name, ItemType kind, string blurb, List<ItemBox> boxes)
        => Make(id, name, kind, blurb, boxes.ToArray());

    /// <summary>
    /// Leaves out zero or negative amounts, so Cost(0, 0) is an empty dictionary rather than one
    /// listing 0 wood and 0 stone.
    /// </summary>
    private static Dictionary<string, int> Cost(int wood, int stone)
    {
        var r = new Dictionary<string, int>();
        if (wood > 0) r["wood"] = wood;
        if (stone > 0) r["stone"] = stone;
        return r;
    }

    /// <summary>
    /// Builds one piece of armour. The model depends on the slot, and any slot other than Head or
    /// Body gets greaves.
    /// </summary>
    private static ItemInfo Armour(string id, string name, WearSlot slot, float armor, uint main, uint trim, int wood, int stone)
    {
        // Every slot value that is neither Head nor Body falls to the greaves model.
        ItemBox[] boxes = slot switch
        {
            WearSlot.Head => ItemModels.Helmet(main, trim),
            WearSlot.Body => ItemModels.Vest(main, trim),
            _ => ItemModels.Greaves(main, trim)
        };
        // The blurb rounds the armour value to a whole percent.
        ItemInfo i = Make(id, name, ItemType.Armor, $"Takes {armor:0}% off every hit", boxes);
        i.Slot = (int)slot;
        i.Armor = armor;
        // Replaces the first-box colour that Make chose with the main colour passed in.
        i.Color = main;
        // Callers that pass 0 wood and 0 stone get an empty recipe here and then set their own
        // through With.
        i.Recipe = Cost(wood, stone);
        // The more a piece soaks, the longer it lasts.
        i.Durability = (int)MathF.Round(armor * 4f + 20f);
        // Durability is armour × 4 + 20, rounded: 6 gives 44, 24 gives 116, and 38 gives 172.
        return i;
    }

    /// <summary>
    /// Runs the setter on the same instance and returns it. This lets the item table chain extra
    /// fields onto a Make, Armour or other helper result inside one array initializer.
    /// </summary>
    private static ItemInfo With(this ItemInfo item, Action<ItemInfo> set)
    {
        set(item);
        return item;
    }

    /// <summary>
    /// Returns a setter for use with With after Armour. It must run after Armour because the blurb
    /// reads the Armor value Armour stored, and it replaces Armour's wood and stone recipe with
    /// wool.
    /// </summary>
    private static Action<ItemInfo> Woollen(int wool) => i =>
    {
        // Replaces the recipe outright, so any cost Armour set is dropped.
        i.Recipe = new() { ["wool"] = wool };
        // Keeps the cold off.
        i.Warm = true;
        // Rebuilds the blurb Armour wrote, adding the note about a full set.
        i.Blurb = $"Takes {i.Armor:0}% off every hit. A full set keeps the cold off";
    };

    /// <summary>
    /// Turns building piece number index into its inventory item. By default the model is the
    /// piece's own boxes, shrunk and centred. Shapes that have a dedicated model use that model
    /// instead.
    /// </summary>
    private static ItemInfo PieceItem(int index)
    {
        // index must be a valid index into Defs.Pieces. Builtin calls this for each index from 0
        // to Length - 1.
        PieceDef def = Defs.Pieces[index];

        // Lay the parts out as built, then shrink them to the size of an item.
        Span<Box> sample = stackalloc Box[8];
        // Room for 8 boxes on the stack. Defs.Boxes fills the span and returns how many boxes it
        // wrote. Corner roofs pass 2 instead of 0 as the fifth argument.
        int n = Defs.Boxes((Piece)index, 0, 0, 0, def.Shape == PieceShape.RoofCorner ? 2 : 0, sample, false);
        // Starts the bounding box inverted so that the first part replaces both corners.
        Vector3 lo = new(float.MaxValue), hi = new(float.MinValue);
        for (int i = 0; i < n; i++)
        {
            lo = Vector3.Min(lo, sample[i].Min);
            hi = Vector3.Max(hi, sample[i].Max);
        }

        // The centre and extent of the whole piece, used to recentre and scale every part.
        Vector3 mid = (lo + hi) / 2f, size = hi - lo;
        // Scales the largest side to FloatDepth. For example, a piece 3 wide, 3 high and 0.2 deep
        // gets scale 0.1 and becomes 0.3 × 0.3 × 0.02.
        float scale = FloatDepth / MathF.Max(size.X, MathF.Max(size.Y, size.Z));
        // Pieces with a stone look use the block colours, and all others use planks.
        uint body = def.StoneLook ? Block : Plank;
        uint trim = def.StoneLook ? BlockDark : PlankDark;
        var boxes = new List<ItemBox>();
        // Each part is recentred on the piece's middle and scaled. Its colour is then picked from
        // the shape and, for some shapes, from the part's index, so that handles, frames and steps
        // stand out.
        for (int i = 0; i < n; i++)
        {
            Vector3 c = ((sample[i].Min + sample[i].Max) / 2f - mid) * scale, s = (sample[i].Max - sample[i].Min) * scale;
            uint colour = def.Shape switch
            {
                PieceShape.Fence or PieceShape.Pillar or PieceShape.Gate => trim,
                PieceShape.Floor or PieceShape.Triangle when def.Tiled => trim,
                PieceShape.Door => i == 3 ? trim : body,
                PieceShape.DoubleDoor => i >= 3 ? trim : body,
                PieceShape.Roller => i == 1 ? trim : body,
                PieceShape.Window => i == 4 ? trim : body,
                PieceShape.Claim => i == 0 ? Block : PlankDark,
                PieceShape.Sign => i == 0 ? trim : body,
                PieceShape.Frame => trim,
                PieceShape.Campfire or PieceShape.Torch or PieceShape.Furnace or PieceShape.Smelter
                    or PieceShape.Solar => BlockDark,
                PieceShape.Roof or PieceShape.RoofCorner or PieceShape.RoofInner => trim,
                PieceShape.Stairs or PieceShape.Slope or PieceShape.LowSlope => (i % 2 == 0 ? body : trim),
                _ => body
            };
            // Lifts every part 0.12 along Z from the recentred position.
            boxes.Add(new ItemBox(c.X, c.Y, 0.12f + c.Z, s.X, s.Y, s.Z, colour));
        }

        // The hint shown for the item, chosen by shape. Bench, wire and pipe also look at which
        // piece it is, and flat floors and triangles at whether they are tiled. The tiled cases
        // come before the general ones, so they match first.
        string hint = def.Shape switch
        {
            PieceShape.Campfire => "Keeps the cold off at night",
            PieceShape.Chest => "Stores what you can't carry",
            PieceShape.Bench => Defs.BenchLevel((Piece)index) switch
            {
                1 => "Stand at it to make better tools, weapons and stonework",
                2 => "Stand at it to make tawnite gear and machines",
                _ => "Stand at it to make the best gear there is"
            },
            PieceShape.Sign => "Write on it for everyone to read",
            PieceShape.Frame => "Shows a picture from a web link. Hang it on a wall",
            PieceShape.Torch => "Lights the dark, standing or in your hand",
            PieceShape.Furnace => "Smelts ore and roasts meat. Burns cinder or wood",
            PieceShape.Smelter => "Smelts twice as fast, on power instead of fuel",
            PieceShape.Still => "Brews tonics from a flask of water and one thing more. Needs no fuel",
            PieceShape.Solar => "Makes power by day. Wire it to a smelter",
            PieceShape.Wheel => "Stand it in running water: a river turns it into power, day and night",
            PieceShape.Bed => "Yours once it stands: when you die you may wake at it instead of at the spawn point",
            PieceShape.Belt => "Carries what lies on it, point to point",
            PieceShape.Wire => (Piece)index == Piece.HeavyWire ? "Carries power, point to point: 240 watts on one line"
                : "Carries power, point to point: 60 watts on one line",
            PieceShape.Pipe => (Piece)index == Piece.GlassPipe ? "Carries water, point to point: 8 litres a second"
                : "Carries water, point to point: 2 litres a second",
            PieceShape.Tank => "Holds 1500 litres. Pipes fill it and draw from it",
            PieceShape.HandPump => "Stand it by water. Every stroke brings some up: into a bucket, a pipe or the soil at its foot",
            PieceShape.Pump => "Stand it by water and wire it up: 5 litres a second into its pipe",
            PieceShape.Sprinkler => "Fed by a pipe, it keeps every crop plot within 6 metres watered",
            PieceShape.Spout => "The end of a pipe: pours the water out where it stands",
            PieceShape.Battery => "Stores power the panels have to spare, and gives it back at night",
            PieceShape.Plot => "A bed to grow berries or woodcaps in. Crops grow while the soil is wet",
            PieceShape.Claim => "Protects a base while it is stocked",
            PieceShape.Window or PieceShape.Door or PieceShape.Gate => "Right-click it to open or close",
            PieceShape.DoubleDoor => "Two leaves that swing open, away from you. Right-click it",
            PieceShape.Roller => "Rolls up out of the way. A row of them opens as one",
            PieceShape.Slope => "A smooth way up one storey",
            PieceShape.LowSlope => "A smooth way up, as high as a low wall",
            PieceShape.Floor when def.Tiled => "A flat roof, tiled like the sloped ones",
            PieceShape.Floor => "An upper floor or a ceiling: it goes on walls",
            PieceShape.Foundation => "A base starts here: lay it on the ground, then build on it",
            PieceShape.Wall => "Built on a foundation's edge, or on a floor's",
            PieceShape.Triangle when def.Tiled => "Half a flat roof, cut corner to corner",
            PieceShape.Triangle => "Half a floor, cut corner to corner",
            PieceShape.Stairs => "Up one storey",
            PieceShape.Roof => "A sloped roof",
            PieceShape.RoofCorner => "Where two roof slopes meet, outside",
            PieceShape.RoofInner => "Where two roof slopes meet, inside",
            PieceShape.Diagonal => "A wall from corner to corner",
            _ => "Right-click to place"
        };

        // Starts from the piece's wood and stone, then lets the extra costs add new ingredients or
        // overwrite wood or stone.
        Dictionary<string, int> recipe = Cost(def.Wood, def.Stone);
        foreach ((string id, int count) in Defs.ExtraCost((Piece)index)) recipe[id] = count;
        // Shapes with a dedicated model replace the scaled boxes built above. Every other shape
        // keeps those boxes.
        boxes = def.Shape switch
        {
            PieceShape.Torch => ItemModels.Torch(),
            PieceShape.Chest => ItemModels.Chest(),
            PieceShape.Campfire => ItemModels.Campfire(),
            PieceShape.Furnace => ItemModels.Furnace(),
            PieceShape.Bench => ItemModels.Bench(Defs.BenchLevel((Piece)index)),
            PieceShape.Smelter => ItemModels.Smelter(),
            PieceShape.Still => Tonics.StillModel(),
            PieceShape.Solar => ItemModels.Solar(),
            PieceShape.Belt => ItemModels.Belt(),
            PieceShape.Wire => (Piece)index == Piece.HeavyWire ? WaterModels.HeavyWire() : ItemModels.Wire(),
            PieceShape.Pipe => (Piece)index == Piece.GlassPipe ? WaterModels.GlassPipe() : WaterModels.WoodPipe(),
            PieceShape.Tank => WaterModels.Tank(),
            PieceShape.HandPump => WaterModels.HandPump(),
            PieceShape.Pump => WaterModels.Pump(),
            PieceShape.Wheel => WaterModels.Wheel(),
            PieceShape.Bed => Beds.Model(),
            PieceShape.Sprinkler => WaterModels.Sprinkler(),
            PieceShape.Spout => WaterModels.Spout(),
            PieceShape.Battery => WaterModels.Battery(),
            PieceShape.Plot => WaterModels.Plot(),
            _ => boxes
        };
        // Build stores the piece index plus one. Colour is the body colour even when a dedicated
        // model replaced the boxes. Laid later replaces Recipe and Station on every built-in item.
        return new ItemInfo
        {
            Id = def.Id,
            Name = def.Name,
            Kind = (int)ItemType.Build,
            Build = index + 1,
            Blurb = hint,
            Boxes = boxes,
            Color = body,
            Recipe = recipe,
            Station = Defs.StationOf((Piece)index)
        };
    }

    /// <summary>
    /// Turns (id, count) pairs into a recipe. ToDictionary throws if an id appears twice.
    /// </summary>
    private static Dictionary<string, int> Parts(params (string, int)[] parts) => parts.ToDictionary(p => p.Item1, p => p.Item2);

    /// <summary>
    /// A raw material item with a lump model.
    /// </summary>
    private static ItemInfo Lump(string id, string name, string blurb, uint main, uint fleck)
        => Make(id, name, ItemType.Material, blurb, ItemModels.Lump(main, fleck));

    /// <summary>
    /// A smelted bar. Every bar shares the same blurb.
    /// </summary>
    private static ItemInfo Bar(string id, string name, uint main, uint dark)
        => Make(id, name, ItemType.Material, "Smelted from ore. With sticks it makes tools, alone it makes armour", ItemModels.Ingot(main, dark));

    /// <summary>
    /// An ore lump that smelts in pairs into the given bar, taking the given number of seconds.
    /// </summary>
    private static ItemInfo Ore(string id, string name, string bar, float seconds, uint main, uint fleck)
        => Lump(id, name, "Two smelt into a bar, in a furnace or a smelter", main, fleck).With(i =>
        {
            i.Smelts = bar;
            i.SmeltNeed = 2;
            i.SmeltTime = seconds;
        });

    /// <summary>
    /// A wood-gathering tool. The blurb says bonus + 1 wood a swing, so the tawnite axe with bonus
    /// 3 reads 4.
    /// </summary>
    private static ItemInfo Axe(string id, string name, string bar, int bonus, float damage, uint head, uint dark)
        => Make(id, name, ItemType.Tool, $"{bonus + 1} wood from every swing", ItemModels.Axe(head, dark)).With(i =>
        {
            i.Damage = damage;
            i.Cooldown = 0.65f;
            i.Gathers = "wood";
            i.Bonus = bonus;
            i.Recipe = Parts((bar, 3), ("wood", 3));
        });

    /// <summary>
    /// A stone-gathering pick. Tiers at or above PickVeldrite say they break any ore, and lower
    /// tiers say veldrite ore.
    /// </summary>
    private static ItemInfo Pick(string id, string name, string bar, int bonus, int tier, float damage, uint head, uint dark)
        => Make(id, name, ItemType.Tool, tier >= PickVeldrite ? $"{bonus + 1} stone a swing. Breaks any ore" : $"{bonus + 1} stone a swing. Breaks veldrite ore", ItemModels.Pick(head, dark)).With(i =>
        {
            i.Damage = damage;
            i.Cooldown = 0.65f;
            i.Gathers = "stone";
            i.Bonus = bonus;
            i.Tier = tier;
            i.Recipe = Parts((bar, 3), ("wood", 3));
        });

    /// <summary>
    /// A sword-type weapon. Its damage and reach come from the caller, and its pace is fixed at
    /// 0.65.
    /// </summary>
    private static ItemInfo Blade(string id, string name, float damage, float reach, uint blade, uint dark, Dictionary<string, int> recipe)
        => Make(id, name, ItemType.Weapon, $"{damage:0} damage", ItemModels.Sword(blade, dark)).With(i =>
        {
            i.Damage = damage;
            i.Reach = reach;
            i.Cooldown = 0.65f;
            i.Recipe = recipe;
        });

    /// <summary>
    /// A spear. Its thrown damage is damage × 1.6, rounded, so the stone spear's 18 throws for 29.
    /// Its swing pace is the throw windup, and because it sticks, ThrowSpeed sends it 20% faster.
    /// </summary>
    private static ItemInfo SpearOf(string id, string name, float damage, float reach, uint head, uint dark, Dictionary<string, int> recipe)
        => Make(id, name, ItemType.Weapon, $"{damage:0} damage, {MathF.Round(damage * 1.6f):0} thrown. The longest reach",
            ItemModels.Spear(head, dark)).With(i =>
            {
                i.Damage = damage;
                i.Reach = reach;
                i.Cooldown = ThrowWindup;
                // Set explicitly so that ThrownDamage returns this value instead of the 60% weapon
                // fallback.
                i.Thrown = MathF.Round(damage * 1.6f);
                i.Sticks = true;
                i.Recipe = recipe;
            });

    /// <summary>A fish off the line. Raw ones grill on a fire to a better meal.</summary>
    private static ItemInfo FishOf(string id, string name, string blurb, bool big, bool cooked, float food, float heal, string grills)
        => Make(id, name, ItemType.Food, blurb,
            ItemModels.Fish(cooked ? 0xA8683Au : (big ? 0x5F8FA8u : 0x7FA6B8u), cooked ? 0xD9A066u : 0xE8EEF0u, big, cooked)).With(i =>
        {
            i.Food = food;
            i.Heal = heal;
            // Only raw fish name a grilled result. They grill one at a time, taking 6 seconds for
            // a big fish and 4 for a small one.
            if (grills != null)
            {
                i.Smelts = grills;
                i.SmeltNeed = 1;
                i.SmeltTime = big ? 6f : 4f;
            }
        });

    /// <summary>The item a piece of that kind comes back as.</summary>
    public static string ForPiece(Piece p) => Defs.Pieces[(int)p].Id;

    /// <summary>Takes an item's cost and station from its built-in recipe.</summary>
    private static ItemInfo Laid(ItemInfo item)
    {
        // Looks up the built-in recipe by item id. Every item in Builtin passes through here.
        RecipeInfo r = Recipes.BuiltinFor(item.Id);
        // Replaces whatever recipe the item was made with. An item with no built-in recipe ends up
        // with a null Recipe.
        item.Recipe = r?.Cost();
        // The station comes from StationFor, and is null when there is no recipe.
        item.Station = r == null ? null : StationFor(r);
        return item;
    }

    /// <summary>Where a recipe is made. Up to two things is made by hand.</summary>
    public static string StationFor(RecipeInfo r) => r.Station ?? (r.Size > 2 ? "workbench" : null);

    /// <summary>Which tool breaks a node: 0 a fist, 1 a pickaxe, 2 stone, 3 tawnite, 4 veldrite.</summary>
    public static int PickNeeded(NodeKind kind, int oreTier) => kind switch
    {
        NodeKind.Rock => PickWood,
        NodeKind.Ore => Math.Max(1, oreTier) + 1,
        _ => 0
    };

    /// <summary>
    /// The tier numbers PickNeeded returns and that Pick and the basic picks store in Tier.
    /// </summary>
    public const int PickWood = 1, PickStone = 2, PickTawnite = 3, PickVeldrite = 4;

    /// <summary>
    /// Tier 1 and anything below it read as a plain pickaxe, and anything above 3 reads as
    /// veldrite.
    /// </summary>
    public static string PickName(int tier) => tier switch { <= 1 => "a pickaxe", 2 => "a stone pickaxe", 3 => "a tawnite pickaxe", _ => "a veldrite pickaxe" };
    /// <summary>
    /// Tier 0 or below breaks nothing, and its description is empty.
    /// </summary>
    public static string PickBreaks(int tier) => tier switch
    {
        <= 0 => "",
        1 => "breaks rock",
        2 => "breaks rock, cinder and tawnite ore",
        3 => "breaks veldrite ore too",
        _ => "breaks every ore"
    };

    /// <summary>The items that are not pieces or tonics.</summary>
    private static readonly ItemInfo[] Basic =
    [
        Make("wood", "Wood", ItemType.Material, "For building and crafting", ItemModels.Log()).With(i => i.Burns = 4f),
        Make("stick", "Stick", ItemType.Material, "Split from wood. The haft of every tool", ItemModels.Stick()).With(i => i.Burns = 2f),
        Make("hammer", "Wooden Hammer", ItemType.Tool, "Left-click mends what is built. Right-click upgrades it to the next material", HammerModel.Wooden()).With(i =>
        {
            // Its pace comes from the mending pace, not from a tool default.
            i.Damage = 8f;
            i.Cooldown = Materials.MendPace;
            i.Acts = "hammer";
        }),
        Make("stone", "Stone", ItemType.Material, "For building and crafting. Throws well. Two melt into glass", ItemModels.Rock())
            .With(i => { i.Thrown = 6f; i.Smelts = "glass"; i.SmeltNeed = 2; i.SmeltTime = 8f; }),
        Make("glass", "Glass", ItemType.Material, "Melted from stone in a furnace. For glass pipes and tanks", WaterModels.Pane()),
        Make("bucket", "Bucket", ItemType.Tool, "Right-click water to fill it", WaterModels.Bucket(false)).With(i =>
        {
            i.Damage = 5f;
            i.Acts = "scoop";
            // The Stack values below MaxStack in this list are what ResetStacks loads into the
            // stack table.
            i.Stack = 16;
        }),
        Make("water_bucket", "Bucket of Water", ItemType.Tool, "Right-click a crop plot, a tank or the ground to pour it out", WaterModels.Bucket(true))
            .With(i =>
            {
                i.Damage = 5f;
                i.Acts = "pour";
                i.Stack = 8;
            }),
        Make("berries", "Berries", ItemType.Food, "Eat to keep hunger away", ItemModels.Berries()).With(i => i.Food = Living.BerryFood),
        Make("meat", "Raw Meat", ItemType.Food, "From animals. Better roasted", ItemModels.Meat(false)).With(i =>
        {
            // Raw meat roasts one at a time, in 4 seconds, into roast_meat.
            i.Food = 16f;
            i.Smelts = "roast_meat";
            i.SmeltNeed = 1;
            i.SmeltTime = 4f;
        }),
        Make("roast_meat", "Roast Meat", ItemType.Food, "Fills you up and mends a little", ItemModels.Meat(true)).With(i =>
        {
            i.Food = 42f;
            i.Heal = 8f;
            i.Recipe = new() { ["meat"] = 1, ["wood"] = 1 };
        }),
        Make("hide", "Hide", ItemType.Material, "From animals. For hide armour and saddles", ItemModels.Hide()),
        Make("wool", "Wool", ItemType.Material, "Shorn from sheep. For warm clothes", ItemModels.Wool()),
        Make("wood_axe", "Wooden Axe", ItemType.Tool, "2 wood from every swing", ItemModels.Axe(0xC9A26Bu, 0x5E4026u)).With(i =>
        {
            i.Damage = 9f;
            i.Cooldown = 0.75f;
            i.Gathers = "wood";
            // Bonus is extra yield on top of one, matching the blurb's 2 wood.
            i.Bonus = 1;
        }),
        Make("wood_pickaxe", "Wooden Pickaxe", ItemType.Tool, "Breaks rock: the way to stone", ItemModels.Pick(0xC9A26Bu, 0x5E4026u)).With(i =>
        {
            i.Damage = 7f;
            i.Cooldown = 0.75f;
            i.Gathers = "stone";
            i.Bonus = 0;
            // The lowest pick tier, which is all that rock needs according to PickNeeded.
            i.Tier = PickWood;
        }),
        Make("axe", "Stone Axe", ItemType.Tool, "3 wood from every swing", ItemModels.Axe(Flint, FlintDark)).With(i =>
        {
            i.Damage = 12f;
            i.Cooldown = 0.7f;
            i.Gathers = "wood";
            i.Bonus = 2;
        }),
        Make("pickaxe", "Stone Pickaxe", ItemType.Tool, "Double stone from every swing. Breaks cinder and tawnite ore", ItemModels.Pick(Flint, FlintDark)).With(i =>
        {
            i.Damage = 10f;
            i.Cooldown = 0.7f;
            i.Gathers = "stone";
            i.Bonus = 1;
            // Tier 2 matches PickNeeded for ore of tier 1 or lower.
            i.Tier = PickStone;
        }),
        Make("spade", "Spade", ItemType.Tool, "Shapes the ground: raise, lower, level, smooth", ItemModels.Spade(Flint, FlintDark)).With(i =>
        {
            i.Damage = 9f;
            i.Cooldown = 0.7f;
            i.Acts = "shape";
            i.Recipe = Cost(4, 3);
        }),
        Make("trowel", "Trowel", ItemType.Tool, "Sets out plants and stones, or clears them", ItemModels.Trowel(Flint, FlintDark)).With(i =>
        {
            i.Damage = 6f;
            i.Acts = "plant";
            i.Recipe = Cost(2, 2);
        }),
        Make("shears", "Shears", ItemType.Tool, "Takes the wool off a sheep, and it grows back", ItemModels.Shears(Flint, FlintDark)).With(i =>
        {
            i.Damage = 6f;
            i.Acts = "shear";
            i.Recipe = Cost(2, 3);
        }),
        Make("saddle", "Saddle", ItemType.Tool, "Put it on a horse or a pig, then ride", ItemModels.Saddle()).With(i =>
        {
            i.Acts = "saddle";
            i.Recipe = Parts(("hide", 5), ("wool", 2), ("wood", 2));
        }),
        Make("boat", "Boat", ItemType.Tool, "Seats two. Set it down on water", ItemModels.Boat()).With(i =>
        {
            // Sets names what the item is set down as.
            i.Sets = "boat";
            i.Recipe = Parts(("wood", 30), ("hide", 2));
        }),
        Make("club", "Wooden Club", ItemType.Weapon, "14 damage. Quick and cheap", ItemModels.Club()).With(i =>
        {
            i.Damage = 14f;
            i.Reach = 3.0f;
            i.Cooldown = 0.55f;
            // Cost(6, 0) leaves stone out of the recipe altogether.
            i.Recipe = Cost(6, 0);
        }),
        SpearOf("wood_spear", "Sharpened Stick", 11f, 3.9f, 0xC9A26Bu, 0x5E4026u, Cost(4, 0)),
        SpearOf("spear", "Stone Spear", 18f, 4.2f, Flint, FlintDark, Cost(5, 2)),
        // Heavy and slow: the price of 24 damage.
        Make("sword", "Stone Sword", ItemType.Weapon, "24 damage. The hardest hitter", ItemModels.Sword(Flint, FlintDark)).With(i =>
        {
            i.Damage = 24f;
            i.Reach = 3.2f;
            i.Cooldown = 0.7f;
            i.Recipe = Cost(3, 8);
        }),
        // Armour: per slot, a much smaller price than stone, and each piece a little weaker.
        Armour("bark_helmet", "Bark Helmet", WearSlot.Head, 6f, Bark, BarkDark, 8, 0),
        Armour("bark_vest", "Bark Vest", WearSlot.Body, 12f, Bark, BarkDark, 16, 0),
        Armour("bark_greaves", "Bark Greaves", WearSlot.Legs, 8f, Bark, BarkDark, 12, 0),
        Armour("hide_cap", "Hide Cap", WearSlot.Head, 9f, 0x9B6B43u, 0x6E4A2Cu, 0, 0).With(i =>
        {
            // Armour was given no wood or stone, so this recipe replaces an empty one.
            i.Recipe = new() { ["hide"] = 3 };
        }),
        Armour("hide_coat", "Hide Coat", WearSlot.Body, 18f, 0x9B6B43u, 0x6E4A2Cu, 0, 0).With(i =>
        {
            i.Recipe = new() { ["hide"] = 6 };
        }),
        Armour("hide_leggings", "Hide Leggings", WearSlot.Legs, 12f, 0x9B6B43u, 0x6E4A2Cu, 0, 0).With(i =>
        {
            i.Recipe = new() { ["hide"] = 4 };
        }),
        Armour("wool_cap", "Wool Cap", WearSlot.Head, 5f, 0xE6E0D2u, 0xB4AC9Cu, 0, 0).With(Woollen(3)),
        Armour("wool_coat", "Wool Coat", WearSlot.Body, 10f, 0xE6E0D2u, 0xB4AC9Cu, 0, 0).With(Woollen(6)),
        Armour("wool_leggings", "Wool Leggings", WearSlot.Legs, 7f, 0xE6E0D2u, 0xB4AC9Cu, 0, 0).With(Woollen(4)),
        Armour("stone_helmet", "Stone Helmet", WearSlot.Head, 12f, Flint, FlintDark, 4, 12),
        Armour("stone_vest", "Stone Plate", WearSlot.Body, 24f, Flint, FlintDark, 6, 24),
        Armour("stone_greaves", "Stone Greaves", WearSlot.Legs, 16f, Flint, FlintDark, 5, 16),
        // Food out of the water.
        Make("fishing_rod", "Fishing Rod", ItemType.Tool, "Cast it on water, wait for the float to dip", ItemModels.Rod()).With(i =>
        {
            i.Damage = 4f;
            i.Acts = "fish";
            i.Recipe = Parts(("wood", 4), ("hide", 1));
        }),
        FishOf("fish", "Raw Fish", "From the water. Better grilled", false, false, 10f, 0f, "cooked_fish"),
        FishOf("cooked_fish", "Grilled Fish", "A good meal off a small fire", false, true, 34f, 6f, null)
            .With(i => i.Recipe = Parts(("fish", 1), ("wood", 1))),
        FishOf("big_fish", "Raw Longfin", "A big one from deep water. Better grilled", true, false, 16f, 0f, "cooked_big_fish"),
        FishOf("cooked_big_fish", "Grilled Longfin", "Fills you right up and mends you", true, true, 55f, 14f, null)
            .With(i => i.Recipe = Parts(("big_fish", 1), ("wood", 1))),
        Make("pearl", "Pearl", ItemType.Material, "Rare. Now and then one comes up on a line", ItemModels.Pearl()),
        Make("teleport_ball", "Teleporter Ball", ItemType.Tool, "Throw it and you are where it lands. Night Stalkers carry them", ItemModels.Ball())
            .With(i =>
            {
                // Teleports with no Thrown value, so ThrownDamage gives it 0.
                i.Stack = 32;
                i.Teleports = true;
            }),
        Make("tnt", "TNT", ItemType.Material, "Light it and throw it: C. Needs a Fuse Lighter in the bag", ItemModels.Tnt())
            .With(i =>
            {
                // Stacks to 16. The remaining fields describe the fuse, the blast radius and its
                // damage, and which item must be carried to light it.
                i.Stack = 16;
                i.Fuse = 3.5f;
                i.Blast = 6f;
                i.BlastDamage = 90f;
                i.BlastPieces = 480f;
                i.Lighter = "fuse_lighter";
            }),
        Make("fuse_lighter", "Fuse Lighter", ItemType.Material, "Keep it in the bag: it lights the TNT you throw, and never burns out", ItemModels.Lighter())
            .With(i => i.Stack = 1),
        // From a turtle. A helmet of it, stiff and light.
        Make("turtle_shell", "Turtle Shell", ItemType.Material, "Hard and light. For a shell helmet", ItemModels.Shell(0x5E7A4Au, 0xC9B98Au)),
        Armour("shell_helmet", "Shell Helmet", WearSlot.Head, 13f, 0x5E7A4Au, 0xC9B98Au, 0, 0).With(i =>
        {
            i.Recipe = Parts(("turtle_shell", 1), ("hide", 2));
        }),
        Make("woodcap", "Woodcap", ItemType.Food, "A mushroom from the forest floor", ItemModels.Mushroom()).With(i => i.Food = 9f),
        Lump("cinder", "Cinder", "Burns hot. For torches, and the best furnace fuel", Cinder, CinderGlow)
            .With(i => i.Burns = 12f),
        Ore("tawnite_ore", "Tawnite Ore", "tawnite", 6f, 0x8E8478u, Tawn),
        Ore("veldrite_ore", "Veldrite Ore", "veldrite", 9f, 0x6C7684u, Veld),
        Make("emberglass", "Emberglass", ItemType.Material, "Warm to the touch. For the best gear there is", ItemModels.Shards(Ember, EmberLight)),
        Bar("tawnite", "Tawnite Bar", Tawn, TawnDark),
        Bar("veldrite", "Veldrite Bar", Veld, VeldDark),
        Axe("tawnite_axe", "Tawnite Axe", "tawnite", 3, 16f, Tawn, TawnDark),
        Pick("tawnite_pickaxe", "Tawnite Pickaxe", "tawnite", 2, PickTawnite, 14f, Tawn, TawnDark),
        Blade("tawnite_sword", "Tawnite Sword", 32f, 3.2f, Tawn, TawnDark, Parts(("tawnite", 5), ("wood", 2))),
        SpearOf("tawnite_spear", "Tawnite Spear", 25f, 4.3f, Tawn, TawnDark, Parts(("tawnite", 3), ("wood", 4))),
        Axe("veldrite_axe", "Veldrite Axe", "veldrite", 4, 20f, Veld, VeldDark),
        Pick("veldrite_pickaxe", "Veldrite Pickaxe", "veldrite", 3, PickVeldrite, 18f, Veld, VeldDark),
        Blade("veldrite_sword", "Veldrite Sword", 40f, 3.3f, Veld, VeldDark, Parts(("veldrite", 5), ("wood", 2))),
        SpearOf("veldrite_spear", "Veldrite Spear", 32f, 4.4f, Veld, VeldDark, Parts(("veldrite", 3), ("wood", 4))),
        Blade("ember_blade", "Emberglass Blade", 50f, 3.5f, Ember, VeldDark, Parts(("emberglass", 6), ("veldrite", 3), ("wood", 2))),
        SpearOf("ember_spear", "Emberglass Spear", 40f, 4.5f, Ember, VeldDark, Parts(("emberglass", 4), ("veldrite", 2), ("wood", 4))),
        Armour("tawnite_helmet", "Tawnite Helmet", WearSlot.Head, 14f, Tawn, TawnDark, 0, 0).With(i =>
        {
            // Each metal armour recipe replaces the empty Cost that Armour got from 0 wood and 0
            // stone.
            i.Recipe = Parts(("tawnite", 5));
        }),
        Armour("tawnite_plate", "Tawnite Plate", WearSlot.Body, 28f, Tawn, TawnDark, 0, 0).With(i =>
        {
            i.Recipe = Parts(("tawnite", 9));
        }),
        Armour("tawnite_greaves", "Tawnite Greaves", WearSlot.Legs, 19f, Tawn, TawnDark, 0, 0).With(i =>
        {
            i.Recipe = Parts(("tawnite", 7));
        }),
        Armour("veldrite_helmet", "Veldrite Helmet", WearSlot.Head, 16f, Veld, VeldDark, 0, 0).With(i =>
        {
            i.Recipe = Parts(("veldrite", 5));
        }),
        Armour("veldrite_plate", "Veldrite Plate", WearSlot.Body, 33f, Veld, VeldDark, 0, 0).With(i =>
        {
            i.Recipe = Parts(("veldrite", 9));
        }),
        Armour("veldrite_greaves", "Veldrite Greaves", WearSlot.Legs, 22f, Veld, VeldDark, 0, 0).With(i =>
        {
            i.Recipe = Parts(("veldrite", 7));
        }),
        Armour("ember_helmet", "Emberglass Helm", WearSlot.Head, 18f, Ember, VeldDark, 0, 0).With(i =>
        {
            i.Recipe = Parts(("emberglass", 4), ("veldrite", 2));
        }),
        Armour("ember_plate", "Emberglass Plate", WearSlot.Body, 38f, Ember, VeldDark, 0, 0).With(i =>
        {
            i.Recipe = Parts(("emberglass", 8), ("veldrite", 4));
        }),
        Armour("ember_greaves", "Emberglass Greaves", WearSlot.Legs, 24f, Ember, VeldDark, 0, 0).With(i =>
        {
            i.Recipe = Parts(("emberglass", 6), ("veldrite", 3));
        })
    ];

    /// <summary>Everything that exists.</summary>
    public static readonly ItemInfo[] Builtin = [.. Basic.Concat(Enumerable.Range(0, Defs.Pieces.Length).Select(PieceItem)).Concat(Tonics.Items).Select(Laid).Select(Levels.Stamped)];

    /// <summary>Colours of the materials.</summary>
    private const uint Haft = 0x7E5834u, HaftDark = 0x5E4026u, Flint = 0x9EA09Cu, FlintDark = 0x686A6Au, Binding = 0xE2CEA0u,
        Bark = 0x8A5E36u, BarkDark = 0x5E4026u,
        Plank = 0xAA7A4Au, PlankDark = 0x765232u, Block = 0x989892u, BlockDark = 0x6E6E6Cu,
        Cinder = 0x2B2A2Eu, CinderGlow = 0xF0642Du,
        Tawn = 0xD9924Bu, TawnDark = 0x9A5E2Cu, Veld = 0x57C2B8u, VeldDark = 0x2C7A78u,
        Ember = 0xFF5A36u, EmberLight = 0xFFB36Bu;

    /// <summary>A plain white box, for an item with no model of its own.</summary>
    public static readonly ItemBox[] Plain = [new(0f, 0f, 0.08f, 0.2f, 0.2f, 0.2f, 0xFFFFFF)];
}
