/*
 * Gives the game's tunable numbers flat text keys such as "beds.wake-beside" or
 * "item.<id>.damage", and finds them by reflection the first time any of them is asked for. Scan
 * reads the public static fields of every type marked with TunableAttribute and the numeric
 * members of the built-in row lists that Lists yields. For each key it builds a Slot: a getter and
 * a setter closure, plus a BalanceEntry holding the value seen at scan time. Get, Find, Set,
 * Differing and Apply all work through that one table, and Scan and Apply share the Gate lock.
 * Values written are clamped and converted back to each member's own type, and Set and Apply raise
 * Changed afterwards.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace Game.Shared;

/// <summary>
/// The game's balance numbers, found by reflection, read and changed by key, and put back to where they started.
/// </summary>
public static class Balance
{
    /// <summary>
    /// Maps a lowercase key to its slot. It stays null until Scan finishes, and because it is
    /// assigned last it also serves as the flag that the scan has run.
    /// </summary>
    private static Dictionary<string, Slot>? _slots;
    /// <summary>
    /// Holds the entries in the order they were found: tunable types sorted by group and then by
    /// declaration, each type's fields in declaration order, then the row lists in the order Lists
    /// yields them. Only keys that TryAdd accepted end up here, so it never holds two entries for
    /// one key.
    /// </summary>
    private static List<BalanceEntry>? _all;

    /// <summary>
    /// Set raises this after a value was written, and Apply raises it once per call, on the calling
    /// thread. Handlers run synchronously, and Apply raises it only after it has released Gate.
    /// </summary>
    public static event Action? Changed;

    /// <summary>What each key means, by key; "@Type.Member" for the members of rows.</summary>
    private static void Notes(Dictionary<string, string> into)
    {
        // Scan matches these keys in two ways. Plain keys like this one match a tunable field's
        // key: the attribute's group, a dot, and the kebab form of the field name. "@Type.Member"
        // keys match members that Walk reaches. A key that no field or member produces is never
        // read. For an array field, the note gets the element number added to it.
        into["beds.wake-beside"] = "Metres from the middle of the bed to where somebody wakes, standing beside it";
        into["beds.wake-up"] = "And how far above the floor there";
        into["beds.wake-dry"] = "A bed with water standing this deep over its floor is not woken at";
        into["beds.wake-level"] = "The ground beside a bed may be this much higher or lower than the bed's floor; otherwise they wake on the bed itself";
        into["beds.set-reach"] = "How near its owner has to stand to name a bed or switch it";
        into["blasts.wood-share"] = "---- what a piece takes of a blast, by what it is made of";
        into["blasts.hard-share"] = "Stone, and anything with metal in it";
        into["blasts.max-charges"] = "Lit and lying at once that a chain may add up to; what is over waits as a pile for the next blast";
        into["blasts.pile-at-once"] = "Of one pile that one blast lights";
        into["blasts.per-second"] = "However much lies about, no more blasts than this a second on the whole server";
        into["blasts.burst"] = "And no more than this many in one turn of the loop after a quiet spell";
        into["blasts.chain-delay"] = "Seconds before the first of a pile goes off";
        into["blasts.chain-step"] = "And between one and the next of the same pile";
        into["boats.draught"] = "Metres of water the whole hull needs under it to float free; with less it sits on the ground";
        into["boats.drag-speed"] = "Metres a second a boat that sits on the ground is shoved, and only downhill or level: towards the water";
        into["boats.drag-rise"] = "A shove takes it up no slope steeper than this (metres up for each metre along): nobody rows up a beach";
        into["boats.max-tilt"] = "How far a boat on a slope leans with it, in radians";
        into["boats.apart"] = "Two boats come no nearer than this, middle to middle, in metres";
        into["boats.rail-step"] = "The rail stops feet lower than this under it: getting in or out on foot takes a jump";
        into["breaking.wall"] = "Seconds to take down a wall of wood, of stone, of tawnite, of veldrite, of emberglass";
        into["breaking.right-tool"] = "With the right tool in the hand (an axe on wood, a pickaxe on stone and better) it takes this share of the time";
        into["breaking.smallest"] = "A small piece (a fence, a low wall) takes less than a wall, but never less than this share of it";
        into["breaking.fixture"] = "Seconds for a campfire, a torch, a chest, a machine and other things that are not part of the walls";
        into["breaking.let-go"] = "Let go of the button, or look away, for this long and the count starts again";
        into["breaking.slack"] = "The server lets a piece go this many seconds early, for what the network took";
        // Only Walk looks up these "@" notes, as "@" plus the row's runtime type name and the
        // member name. One note therefore serves that member in every row of that type that gets
        // walked. These notes are consulted before RowNotes.
        into["@Cave.Key"] = "The cell of the world it belongs to";
        into["@Cave.MouthYaw"] = "The way in from there";
        into["@Cave.Deepest"] = "Metres of hill over the floor where that is most";
        into["@Cave.Length"] = "Metres of way, branches and all";
        into["caves.sharp-fall"] = "Coming down this far onto sharp rocks hurts: a jump is enough";
        into["caves.sharp-damage"] = "What it costs";
        into["caves.sharp-damage-per-metre"] = "And this much more for every metre fallen";
        into["caves.mob-share"] = "This part of max-mobs is kept for the caves (at least 1)";
        into["caves.spawn-near-cave"] = "A player this near a cave's ground wakes it";
        into["caves.want-outside"] = "Wanted within WantRadius of a player who stands outside";
        into["caves.want-inside"] = "Of one who is in the cave";
        into["caves.want-more-every"] = "One more for every so many metres of hill over their head";
        into["caves.want-max"] = "Up to this many";
        into["caves.want-more-on-hard"] = "And one more on hard";
        into["caves.spawn-min-dark"] = "They come to life only where it is this dark";
        into["caves.spawn-chance"] = "A spot at the mouth's end is taken this often";
        into["caves.spawn-deeper"] = "And more often the deeper it lies: the metres of hill over it, divided by this, are added";
        into["caves.spawn-max-far"] = "No further from the player than this";
        into["caves.spawn-min-far"] = "Nor nearer to anybody than this";
        into["caves.spawn-unseen-within"] = "Nor in sight of somebody under ground who is this near";
        into["@ServerBeat.Max"] = "How many players it takes";
        // This repeats the ClaimTier texts in RowNotes. Because this dictionary is asked first,
        // the RowNotes copies are used only for a member that has no entry here.
        into["@ClaimTier.Radius"] = "Metres round the marker the claim covers";
        into["@ClaimTier.Capacity"] = "Of each upkeep material the marker holds";
        into["@ClaimTier.Builders"] = "How many other players the owner may let build there";
        into["@ClaimTier.Upkeep"] = "The share of the usual upkeep a base under it costs: 1 = all of it";
        into["@ClaimTier.Toughness"] = "What the marker's own hit points are multiplied by";
        into["@ClaimTier.Level"] = "The level the step up to this tier opens at";
        into["@ClaimTier.Minutes"] = "How long the step up to it is in the building, once paid";
        into["claims.cancel-back"] = "Stopping a step that is in the building gives back this share of what it took";
        into["claims.edge-gap"] = "Metres of nobody's ground that must stay between two owners' claims";
        into["claims.wild-keep"] = "Caves, creatures and the world's own places keep this far outside a claim's edge";
        into["@Avatar.Height"] = "No initialiser: zero values are omitted on the wire and must read back as zero";
        into["@Avatar.Body"] = "0 the male build, 1 the female build (looks only: everybody is as strong and as fast)";
        into["doors.window-cost"] = "Glass a window door takes on top of the door";
        into["doors.glass-cost"] = "Glass a glass door takes on top of the door";
        into["doors.barred-cost"] = "Tawnite a barred door takes on top of the door";
        into["doors.double-cost"] = "A double door takes this many times as much: it has two leaves";
        into["doors.window-hp"] = "A window door has this share of a plain door's hit points";
        into["doors.glass-hp"] = "A glass door has this share of a plain door's hit points";
        into["doors.barred-hp"] = "A barred door has this share of a plain door's hit points";
        into["doors.window-level"] = "The level a window door opens at (glass comes out of the furnace, level 5)";
        into["doors.glass-level"] = "The level a glass door opens at";
        into["doors.barred-level"] = "The level a barred door opens at (with tawnite)";
        into["doors.change-cost"] = "Changing the style of a standing door costs this share of the new style's price (0: free)";
        into["doors.change-back"] = "Changing the style of a standing door gives back this share of what the old style took";
        into["doors.change-pace"] = "Seconds between two changes of style";
        into["hydro.roughness"] = "How rough the ground is to running water: higher runs slower (Manning's n; 0.03 a smooth channel, 0.06 a stony river bed, 0.1 a weedy one). A river's spring gives less as it goes up, so rivers keep their depth";
        into["hydro.river-share"] = "The share of what a river's bed carries brimful that its spring gives once the river runs by itself (1: up to its banks)";
        into["hydro.spring-bury"] = "Metres of earth piled over a river's spring that stop it: the river below runs dry";
        into["hydro.max-speed"] = "The fastest water runs anywhere, metres a second";
        into["hydro.wet-depth"] = "Water thinner than this over a square does not count as water, and does not run on";
        into["hydro.calm-depth"] = "A 64 m square of the map stops being worked out once its water moves less than this in a step, for three seconds";
        into["hydro.max-squares"] = "64 m squares of the map the water may run in at once; past this, water reaching a new one soaks away at its edge";
        into["hydro.send-seconds"] = "The games are told about water that moved at most this often";
        into["hydro.send-depth"] = "Once its surface has moved this many metres";
        into["@HydroTile.Version"] = "Goes up whenever a top changes: the games draw it again";
        into["@ItemBox.M"] = "What it is made of (see Names); 0 = whoever draws it decides from its colour and the item";
        into["@ItemBox.R"] = "How far its edges are rounded off: 0 = as the game sees fit, up to 1 = as round as its smallest side allows (a bar becomes a rod, a cube a ball); below 0 = sharp";
        into["@ItemBox.T"] = "A taper along its longest side: 0 = a plain box; 1 = it runs to a point (a blade's tip) at the far end of that side, -1 at the near end; in between, part of the way. A flat box narrows in its width only, a square bar in both";
        into["@ItemBox.A"] = "A turned part: 0 = a box; 1, 2, 3 = round about its X, Y or Z side (a rod, a drum, a disc). Turned, T narrows it along that side (a cone), and R rounds its ends: with no T an egg or a capsule, with T a dome over its narrow end";
        into["@ItemInfo.Kind"] = "ItemType";
        into["@ItemInfo.Damage"] = "Per hit, before the target's armour";
        into["@ItemInfo.Reach"] = "Metres; 0 = the usual arm's length";
        into["@ItemInfo.Cooldown"] = "Seconds between hits; 0 = the usual";
        into["@ItemInfo.Armor"] = "Percent of attack damage it takes off while worn";
        into["@ItemInfo.Slot"] = "WearSlot, for armour";
        into["@ItemInfo.Food"] = "Hunger it restores when eaten";
        into["@ItemInfo.Heal"] = "Health it restores when eaten";
        into["@ItemInfo.Bonus"] = "And how many extra each swing brings in";
        into["@ItemInfo.Build"] = "A building piece: its Piece number + 1 (0 = not one)";
        into["@ItemInfo.Durability"] = "Armour: the damage it soaks before it breaks (0 = it never wears out)";
        into["@ItemInfo.Tier"] = "A pickaxe: what it breaks (1 rock, 2 cinder and tawnite ore, 3 veldrite ore, 4 emberglass; see Items.PickNeeded)";
        into["@ItemInfo.SmeltNeed"] = "How many of it go into one (0 = one)";
        into["@ItemInfo.SmeltTime"] = "And how long that takes in a furnace, seconds (0 = 6)";
        into["@ItemInfo.Burns"] = "Fuel: how many seconds one keeps a furnace alight";
        into["@ItemInfo.Thrown"] = "The damage it does when it is thrown as hard as can be; 0 = by its kind (see Items.ThrownDamage)";
        into["@ItemInfo.Stack"] = "How many of it a slot holds; 0 = the usual (Items.MaxStack)";
        into["@ItemInfo.Fuse"] = "A bomb: thrown, it is lit and goes off this many seconds later (0 = it is no bomb)";
        into["@ItemInfo.Blast"] = "How far the blast reaches, metres";
        into["@ItemInfo.BlastDamage"] = "What it does to a body at its centre, before armour; nothing at its edge";
        into["@ItemInfo.BlastPieces"] = "And to something built of wood at its centre, in hit points (stone and metal take three tenths of it)";
        into["@ItemInfo.Level"] = "The level a player needs before they can make it (see Levels); 0 or 1 = from the start";
        into["@ItemInfo.EffectSecs"] = "For how many seconds";
        into["@ItemInfo.EffectLevel"] = "And how strong (0 = 1)";
        into["levels.curve-base"] = "The experience level 2 takes, before rounding: every level's total is this x (level - 1) ^ curve-power";
        into["levels.curve-power"] = "How steeply the levels get dearer: 1 = every level costs the same, 2.32 = level 40 takes about ninety hours";
        into["levels.gather-xp"] = "A swing that brings in wood, stone or berries";
        into["levels.ore-xp"] = "A swing that brings in ore: this, and half as much again for every tier above the first";
        into["levels.build-xp"] = "A piece set down (not one that was only just picked up)";
        into["levels.catch-xp"] = "Something landed with a fishing rod";
        into["levels.night-xp"] = "A minute of night lived through";
        into["levels.task-xp"] = "A task finished: this, and a third as much again for every round done before (to ten rounds)";
        into["levels.kill-hostile"] = "A creature killed: its health times this if it fights";
        into["levels.kill-passive"] = "And times this if it does not";
        into["survival.breath-seconds"] = "Seconds a full breath lasts under water";
        into["survival.breath-back"] = "Seconds it takes to get a full breath back in the air";
        into["survival.drown-damage"] = "Health lost every second under water with no breath left";
        into["survival.safe-fall"] = "Metres anyone can drop without harm";
        into["survival.fall-damage-per-metre"] = "Health lost for every metre fallen beyond the safe drop";
        into["survival.berry-food"] = "Food one berry gives";
        into["survival.walk-food-per-km"] = "Food a kilometre on foot costs (a full bar is 100): only a long walk makes you hungry; standing still costs nothing";
        into["survival.run-food-per-km"] = "Food a kilometre of running costs";
        into["survival.run-above"] = "Metres a second over the ground: faster than this is running (walking is 4.6, running 7.2)";
        into["survival.regen-at-food"] = "Health comes back only while the food bar is at least this: 100 = full";
        into["survival.fleece-seconds"] = "Seconds a shorn sheep takes to grow its wool back";
        into["survival.max-owned"] = "Saddled animals and boats one player may have out at a time";
        into["survival.remove-seconds"] = "Seconds before a piece marked for removal comes down, materials returned";
        into["survival.decay-hours-wood"] = "Hours an unprotected wooden piece lasts before it is gone";
        into["survival.decay-hours-stone"] = "Hours an unprotected stone piece lasts before it is gone";
        into["survival.repair-hours"] = "Hours a protected piece takes to mend from nothing to whole";
        into["survival.upkeep-per-day"] = "Share of a base's build cost its claim marker burns every 24 hours (before the tier's own share)";
        into["survival.chest-slots"] = "Slots in a chest: each holds one stack of one item (999 of most); it is full when nothing more stacks in";
        into["survival.claim-capacity"] = "Of each material a claim marker holds";
        into["survival.machine-capacity"] = "Items a furnace, smelter or still holds, all kinds together";
        into["survival.solar-power"] = "Power one solar panel gives in full sun";
        into["survival.smelter-power"] = "Power a working smelter draws";
        into["survival.smelter-speed"] = "How many times faster than a furnace a smelter works on full power";
        into["survival.belt-speed"] = "Metres a second a conveyor belt carries a load";
        into["moves.swift-bonus"] = "Swift Feet: running speed times this";
        into["moves.stomach-factor"] = "Iron Stomach: hunger runs down at this share of the usual";
        into["moves.dash-distance"] = "Dash: metres forward";
        into["moves.dash-cooldown"] = "Dash: seconds before it can be used again";
        into["moves.glide-fall"] = "Glider: metres a second you sink while gliding";
        into["moves.glide-speed"] = "Glider: metres a second forward while gliding";
        into["moves.spawn-cooldown"] = "Seconds between uses of /spawn";
        into["@CosmeticInfo.Price"] = "In the shop's smallest money unit (cents); 0 = free";
        into["@CosmeticFx.Rate"] = "Particles a second (1 to 40)";
        into["@CosmeticFx.Size"] = "Metres (0.02 to 0.4)";
        into["@CosmeticFx.Life"] = "Seconds (0.2 to 4)";
        into["@CosmeticFx.Rise"] = "Metres a second upwards; negative falls";
        into["@CosmeticFx.Spread"] = "How far from the wearer they start (0 to 1.5)";
        into["@CosmeticFx.Drift"] = "Random sideways speed";
        into["@MarketPlugin.Price"] = "Cents; 0 = free";
        into["@MarketPlugin.Size"] = "Of the file, in bytes";
        into["hammer.mend-per-blow"] = "A swing of the hammer gives back this much of a piece's health, in hundredths of all it has";
        into["hammer.mend-pace"] = "Seconds between two blows";
        into["hammer.mend-after-hit"] = "Seconds a piece cannot be mended or upgraded for after somebody hit it";
        into["hammer.repair-share"] = "Mending a piece from nothing costs this share of what it is made of";
        into["hammer.break-share"] = "A piece that is broken through leaves this share of what it is made of";
        into["@MobType.Kind"] = "Temper";
        into["@MobType.Scale"] = "0 = the body's own size";
        into["@MobType.Seats"] = "How many players it carries: 0 none, 1 a horse, 2 a boat. Whoever sits first steers";
        into["@MobType.Speed"] = "Metres a second with someone steering it, flat out";
        into["@MobType.Walk"] = "Metres a second when it has nowhere to be";
        into["@MobType.Run"] = "And when it chases or flees";
        into["@MobType.Damage"] = "One bite, before armour";
        into["@MobType.Cooldown"] = "Seconds between bites";
        into["@MobType.Sight"] = "How far it notices a player (a passive one: how near it lets them come)";
        into["@MobType.Group"] = "How many may appear together";
        into["@MobType.Weight"] = "How common it is among its temper; 0 = never appears by itself";
        into["@MobType.Coins"] = "Paid to whoever kills it";
        into["@MobType.Depth"] = "A swimmer: the least water it keeps under the surface, metres";
        into["@MobInfo.H"] = "Health, 0-100 of its most";
        into["@MobInfo.A"] = "See MobSnap.A";
        into["@MobSnap.A"] = "Bits 0-1: 0 standing, 1 walking, 2 running; 4 = it means harm; 8 = it bit just now; 16 = saddled; 32 = shorn";
        into["ores.tawnite-share"] = "Of the world's deposit spots (one every 16 m), this part holds buried tawnite";
        into["ores.veldrite-share"] = "And this part buried veldrite";
        into["ores.emberglass-share"] = "And this part buried emberglass";
        into["ores.tawnite-min-ground"] = "Buried tawnite lies under ground at least this far above the sea, metres";
        into["ores.veldrite-min-ground"] = "Veldrite under ground this high";
        into["ores.emberglass-min-ground"] = "Emberglass under ground this high";
        into["ores.above-sea"] = "No deposit lies lower than this far above the sea, so the pit that reaches it stays dry, metres";
        into["ores.spawn-clear"] = "No deposit lies this near the spawn point, metres";
        into["ores.surface-tawnite-kept"] = "Of the tawnite that used to stand on the surface, this part still does; veldrite and emberglass never do";
        into["ores.tawnite-depth-min"] = "The shallowest buried tawnite";
        into["ores.tawnite-depth-max"] = "The deepest buried tawnite";
        into["ores.veldrite-depth-min"] = "The shallowest veldrite";
        into["ores.veldrite-depth-max"] = "The deepest veldrite";
        into["ores.emberglass-depth-min"] = "The shallowest emberglass";
        into["ores.emberglass-depth-max"] = "The deepest emberglass";
        into["ores.show-within"] = "A deposit shows once the ground over it is dug to within this of it, metres";
        into["ores.tawnite-hits"] = "Swings of the pickaxe a buried tawnite deposit lasts (one piece of ore or more a swing)";
        into["ores.veldrite-hits"] = "A veldrite deposit";
        into["ores.emberglass-hits"] = "An emberglass deposit";
        into["ores.regrow-minutes"] = "How long a deposit that was dug out stays empty, minutes";
        into["ores.uncover-xp"] = "Experience for digging a deposit out, as this many swings at that ore (once per deposit)";
        into["ores.dig-harder"] = "Every metre a pit already goes down makes the spade this much slower there (0 = the same all the way)";
        into["ores.trace-stones"] = "Stained stones lying over the shallowest deposit";
        into["ores.trace-stones-deep"] = "And over the deepest";
        into["ores.trace-spread"] = "How far from the spot over the deposit they lie, metres";
        into["@OreRules.Index"] = "Its node slot in its chunk (WorldGen.BuriedBase and up): the slot the ore stands in once it is dug out";
        into["@OreRules.Ground"] = "The height of the ground over it as the seed made it";
        into["@OreRules.Depth"] = "How far under that it lies";
        into["placing.snap-distance"] = "A part looks for a base to join within this many metres of where the crosshair points";
        into["placing.foundation-depth"] = "How far a foundation's sides reach down from its top, into the ground";
        into["placing.foundation-float"] = "A foundation's top may stand this far above the lowest ground under it, and no further";
        into["placing.foundation-bury"] = "And this far under the highest ground under it";
        into["placing.foundation-hp"] = "A foundation takes this many times what a wall of the same material takes";
        into["placing.max-slope"] = "The ground under a chest, a machine or the like may rise this much across it, in metres";
        into["placing.rest"] = "A thing set down freely may hang this far over, or sink this far into, what it stands on";
        into["placing.overlap"] = "Two things may sink this far into each other before one is \"in the way\", in metres";
        into["placing.join-gap"] = "A part of a building joins another when they are this close, in metres";
        into["placing.turn-step"] = "Degrees one press of R turns a thing set down freely";
        into["placing.nudge-step"] = "Metres one press of UP or DOWN lifts a thing set down freely";
        into["placing.wheel-water"] = "A water wheel wants water at least this deep under its paddles";
        into["placing.wheel-reach"] = "Somewhere within this many metres of its middle";
        into["placing.need-foundation"] = "1 = walls, floors, roofs and the like are built on foundations; 0 = anything is built anywhere on the world's grid, as before foundations";
        into["@PlayerSnap.A"] = "Animation: 0 idle, 1 walk, 2 run, +4 in the air, +8 swinging, +16 gliding, +32 swimming, +64 eating, +128 head under water";
        into["@PlayerSnap.H"] = "Health, 0 to 100";
        into["@DropInfo.Lie"] = "Not 0: it was thrown and stuck: it stays planted, its point this way round (radians)";
        into["@DropInfo.Tip"] = "And this far down from level";
        into["@StructInfo.Dmg"] = "0 whole .. 100 about to fall apart (decay)";
        into["@StructInfo.Rm"] = "Seconds until it comes down, when someone marked it for removal; 0 otherwise";
        into["@StructInfo.Hit"] = "0 whole .. 100 broken through (someone has been breaking in)";
        into["@StructInfo.Fill"] = "A tank or a battery: how full, 0 to 1; a pipe: 1 with water standing in it; a crop plot: seconds its soil stays wet";
        into["@StructInfo.Flow"] = "A pipe: litres a second from its first point to its second (below zero: the other way); a pump, sprinkler or spout: what moves through it";
        into["@StructInfo.Stage"] = "And the step it has reached; a pipe: how far along the line from the water's source it starts, in tenths of a metre";
        into["@StructInfo.Mat"] = "A stone piece clad in something better: its place in Materials.All (2 and up); 0 = plain wood or stone";
        into["@StructInfo.Style"] = "A door's leaf: its place in Doors.All (1 window, 2 glass, 3 barred); 0 = plain";
        into["@StructInfo.Tier"] = "A claim marker: its place in Claims.All; 0 = as placed";
        into["@StructInfo.TierTo"] = "The tier it is being built up to; 0 = nothing in the building";
        into["@StructInfo.TierLeft"] = "Seconds until that is done";
        into["@StructInfo.TierSecs"] = "Of this many";
        into["@BedInfo.Wait"] = "Seconds until somebody may wake at it again; 0 = ready";
        into["@SlotInfo.I"] = "Which slot, counted from 0 along the rows";
        into["@SlotInfo.N"] = "The number in its corner; 0 or 1 shows none";
        into["@BoxInfo.Cap"] = "Chest: items in total; claim: of each material";
        into["@BoxInfo.Pieces"] = "Pieces it protects";
        into["@BoxInfo.WoodDay"] = "Upkeep per 24 hours";
        into["@BoxInfo.Hours"] = "How long the stored materials last; -1 when nothing needs upkeep";
        into["@BoxInfo.Tier"] = "Its place in Claims.All";
        into["@BoxInfo.TierTo"] = "The tier in the building; 0 = none";
        into["@BoxInfo.TierLeft"] = "Seconds until it is done";
        into["@BoxInfo.TierSecs"] = "Of this many";
        into["@BoxInfo.UpSecs"] = "How long it is in the building";
        into["@BoxInfo.UpLevel"] = "The level it opens at";
        into["@BoxInfo.Prog"] = "Seconds of work done on it";
        into["@BoxInfo.ProgMax"] = "Of this many";
        into["@BoxInfo.Burn"] = "Furnace: seconds of fire left";
        into["@BoxInfo.BurnMax"] = "Of what the last piece of fuel gave";
        into["@BoxInfo.Power"] = "Smelter: percent of the power it needs that reaches it";
        into["@BeltLoad.At"] = "Metres along the belt, from its first point";
        into["@FxInfo.Size"] = "Metres";
        into["@FxInfo.Life"] = "Seconds";
        into["@FxInfo.Speed"] = "Random outward speed";
        into["@FxInfo.Gravity"] = "Metres per second squared, downwards; negative floats up";
        into["@FxInfo.Ox"] = "Spawn offsets: particles start anywhere inside this box around X,Y,Z";
        into["@FxInfo.Vx"] = "A velocity every particle starts with";
        into["@FxInfo.Shape"] = "0 a tumbling cube, 1 a flat square facing the camera, 2 a streak along its flight";
        into["@FxInfo.Grow"] = "Its size at the end, as a share of its size at the start (0 = shrinks away)";
        into["@FxInfo.Drag"] = "Share of its speed lost every second";
        into["@FxInfo.Spin"] = "Radians a second";
        into["@FxInfo.Bounce"] = "Above 0 it lands and bounces, keeping this share of its speed; below 0 it is gone on landing";
        into["@FxInfo.Wind"] = "How much the wind carries it, 0 to 1";
        into["@FxInfo.Fade"] = "The last share of its life over which it fades out";
        into["@HydroInfo.Floor"] = "Against this floor";
        into["@NetMsg.Ore"] = "Welcome: the better ore lies buried, and no deeper than this many metres (0: none is buried)";
        into["@NetMsg.WaterStyle"] = "Welcome: how the world's rivers were drawn (WorldGen.WaterStyle)";
        into["@NetMsg.Sx"] = "World spawn";
        into["@NetMsg.Air"] = "Stats: breath, 0 to 100";
        into["@NetMsg.Weather"] = "The kind of weather the sky is turning into (welcome, weather; see Game.Shared.WeatherKind)";
        into["@NetMsg.Xp"] = "Experience on this server (welcome, prog, xp)";
        into["@NetMsg.Lv"] = "And the level it makes (welcome, prog, xp, levelup)";
        into["@NetMsg.Grid"] = "Welcome, items: how big the grid in the bag is with no workbench near (2; 3 on a server without workbenches)";
        into["@NetMsg.Mode"] = "0 survival, 1 creative (welcome, mode)";
        into["@NetMsg.Max"] = "Welcome: how many players the server takes";
        into["@RecipeInfo.N"] = "And how many of it at a time";
        into["@RecipeInfo.W"] = "Shaped: how many cells wide and high the layout is (1 to 3)";
        into["@RecipeInfo.Secs"] = "How long one craft takes, in seconds; 0 = it is made at once";
        into["@ServerInfo.Max"] = "How many players it takes (0 from a server too old to say)";
        into["@Run.At"] = "How many shown characters come before it";
        into["@EffectInfo.Levels"] = "How many strengths the game itself knows of it";
        into["@EffectState.L"] = "Its level, 1 and up";
        into["@EffectState.S"] = "Seconds left";
        into["@EffectState.M"] = "Of this many";
        // This replaces RowNotes' longer "BrewInfo.N" text, because Scan asks this dictionary
        // first. The two lookups are never combined; the first one that has the key wins.
        into["@BrewInfo.N"] = "And how many";
        into["@BrewInfo.Seconds"] = "How long one takes";
        into["tonics.fleet-speed"] = "How much faster somebody walks and runs";
        into["tonics.might-blow"] = "What a blow or a throw of theirs is multiplied by";
        into["tonics.stoneskin-takes"] = "The share of a hurt that still gets through";
        into["tonics.renew-per-second"] = "Health mended every second";
        into["tonics.spring-jump"] = "How much harder they leave the ground (the height goes by its square)";
        into["tonics.gills-breath"] = "The share of the usual breath a second under water costs";
        into["tonics.venom-per-second"] = "Health lost every second";
        into["tonics.mire-speed"] = "How much slower somebody walks and runs";
        into["tonics.frail-blow"] = "What a blow of theirs is multiplied by";
        into["tonics.owl-sight"] = "How far the dark is lifted for them, 0 to 1";
        into["tonics.splash-radius"] = "A burst reaches everybody this close to where it lands";
        into["tonics.splash-edge"] = "And at its very edge gives this share of its time";
        into["tonics.drink-seconds"] = "How long a drink takes";
        into["flow.river-speed"] = "How fast rivers run, times the speed their slope gives them (0 = they stand still)";
        into["flow.carry-swimmer"] = "The share of a river's speed a swimmer is carried along at";
        into["flow.carry-boat"] = "A boat";
        into["flow.carry-thing"] = "Something dropped or thrown into it (0 = things lie where they fell)";
        into["flow.litres-per-cube"] = "Litres of water in a cubic metre of lake or flood: smaller makes every lake quicker to pump dry and every bucket flood further";
        into["flow.lake-spring"] = "The share of a full lake that its own spring gives back every minute";
        into["flow.lake-rain"] = "And that rain over it adds every minute on top of that";
        into["flow.lake-min-fill"] = "A lake cannot be taken lower than this share of full (0 = it can be pumped dry)";
        into["flow.soak-per-second"] = "Metres of still water the ground drinks every second where it lies shallow";
        into["flow.soak-below"] = "Still water shallower than this soaks away; deeper water stays as a pond";
        into["flow.pool-soak-per-second"] = "And a pond still loses this much a second, so no flood is for ever (running water does not soak)";
        into["flow.wheel-watts"] = "What a water wheel makes for every metre a second the water under it runs";
        into["flow.wheel-max"] = "The most one wheel makes, watts";
        into["flow.wheel-min-flow"] = "Water slower than this does not turn a wheel";
        into["flow.wheel-spout-watts"] = "What a spout running within three metres of a wheel adds, for every litre a second it pours";
        into["@Lake.Fill"] = "The share of its water that is there now";
        into["@River.Grade"] = "0 small, 1 middling, 2 large (worlds of the older style are all middling)";
        into["@River.Pool"] = "The radius of the pool it rises in; 0: it starts from a spot on the hillside";
        into["water.bucket-litres"] = "What one bucket holds";
        into["water.bucket-reach"] = "How far the hand with a bucket reaches: the water, a tank, a plot";
        into["water.pour-radius"] = "A bucket poured out wets every crop plot this close to where it lands";
        into["water.pour-wet"] = "For this many seconds (eight minutes)";
        into["water.bucket-every"] = "Seconds between two scoops or pours";
        into["water.pipe-front"] = "How fast water is seen to fill an empty pipe, metres a second";
        into["water.pipe-drain"] = "Seconds a line stays wet after the last water moved through it";
        into["water.pump-reach"] = "A pump works when there is water this close to it";
        into["water.pump-depth"] = "At least this deep";
        into["water.crank-litres"] = "What one stroke of a hand pump brings up";
        into["water.crank-hold"] = "The most a hand pump holds before it runs over at its foot";
        into["water.crank-every"] = "Seconds between two strokes";
        into["water.pump-power"] = "Watts it draws while it runs";
        into["water.sprinkler-flow"] = "Litres a second it uses while it runs";
        into["water.sprinkler-gain"] = "Seconds of wet soil every plot in reach gains for each second it runs on full flow";
        into["water.sprinkler-wet"] = "It runs until every plot in reach has this many seconds of wet soil";
        into["water.sprinkler-ask"] = "And starts again once one of them has less than this left";
        into["water.spout-flow"] = "Litres a second a spout pours out";
        into["water.spout-radius"] = "What it pours wets the plots this close";
        into["water.spout-wet"] = "For this many seconds";
        into["water.shore-reach"] = "Open water this close keeps a plot wet by itself";
        into["water.shore-wet"] = "Topped up to this many seconds, checked every ShoreEvery";
        into["water.rain-wet"] = "Rain on a plot under the open sky keeps it wet: topped up to this many seconds";
        into["water.flask-litres"] = "What one flask filled at a tank takes out of it";
        into["water.wet-max"] = "The most wet a plot can be, seconds (fifteen minutes)";
        into["water.wilt-after"] = "A crop left dry for this long (one day) goes back a stage";
        into["water.plot-reach"] = "How far the hand reaches a crop plot: to plant, to pick";
        into["water.battery-capacity"] = "Watt-minutes one battery holds (an hour of one watt)";
        into["water.battery-in"] = "Watts it takes in while there is power to spare";
        into["water.battery-out"] = "Watts it gives when the makers fall short";
        into["weather.blend-seconds"] = "How long one kind takes to turn into the next";
        into["weather.strike-gap-min"] = "Seconds between strikes in a storm at its height";
        into["weather.strike-gap-max"] = "Seconds between strikes in a storm at its height";
        into["weather.close-share"] = "The share of strikes that come down near the player they are placed by";
        into["weather.close-min"] = "This far from them, metres";
        into["weather.close-max"] = "This far from them, metres";
        into["weather.far-min"] = "And the rest this far";
        into["weather.far-max"] = "And the rest this far";
        into["weather.strike-radius"] = "What stands within this of where it lands is hurt";
        into["weather.strike-damage"] = "At the very spot, before armour; half of it at the edge";
        into["weather.douse-seconds"] = "Rain on a campfire in the open puts it out after this long";
        into["weather.relight-seconds"] = "And this long after the rain it burns again";
        into["weather.bite-wet"] = "In rain and storm a bite comes in this share of the usual wait";
        into["time.day-minutes"] = "One whole day and night, in real minutes (20 before 0.5.0)";
        into["time.day-share"] = "The share of it that is daylight: 0.7 is 42 minutes of day and 18 of night (0.2 to 0.9)";
        into["stone.share"] = "How much of it there is: 1 as the game has it, 2 twice as many, 0 none (read when the server starts)";
        into["stone.meadow"] = "The chance a spot of grassland has a rock (one spot every 10.7 m each way)";
        into["stone.bare"] = "Of desert and tundra";
        into["stone.hills"] = "Of the hills above 24 m";
        into["stone.boulders"] = "The share of them that are boulders (more stone, more blows)";
    }

    /// <summary>Every number the game reads, in the order they were found.</summary>
    public static IReadOnlyList<BalanceEntry> All { get { Scan(); return _all!; } }

    /// <summary>The entry a key names, or null.</summary>
    public static BalanceEntry? Find(string key)
        => key is not null && Slots.TryGetValue(key.Trim().ToLowerInvariant(), out var slot) ? slot.Entry : null;

    /// <summary>
    /// Every access runs Scan first. The first caller of Get, Find, Set, Differing, Apply or All
    /// pays for the reflection pass, and later calls only see the finished dictionary.
    /// </summary>
    private static Dictionary<string, Slot> Slots { get { Scan(); return _slots!; } }
    /// <summary>
    /// Serialises the one-time scan and each whole Apply batch. Monitor locks are re-entrant, so
    /// Apply can touch Slots, and through it Scan, while it already holds this lock.
    /// </summary>
    private static readonly object Gate = new();

    /// <summary>Notes for the members of rows, by type and member name.</summary>
    private static readonly Dictionary<string, string> RowNotes = new()
    {
        ["MaterialDef.PerUnit"] = "How much of the material one unit of a piece takes to upgrade to it (a wall is 6 units)",
        ["MaterialDef.Hp"] = "Hit points of a wall, floor, roof, stair or door of it",
        ["MaterialDef.LowHp"] = "Hit points of a fence, gate or low wall of it",
        ["MaterialDef.Right"] = "What the right tool's blow is multiplied by against it",
        ["MaterialDef.Wrong"] = "What any other tool's blow is multiplied by against it",
        ["MaterialDef.Blast"] = "The share of a blast's piece damage it takes",
        ["MaterialDef.Level"] = "The level upgrading to it opens at",
        ["CropDef.SeedCount"] = "How many of it planting one plot takes",
        ["CropDef.Stages"] = "How many steps it grows through before it is ripe",
        ["CropDef.StageSecs"] = "How long one step takes on wet soil, in seconds, before the server's crop-growth setting",
        ["CropDef.Min"] = "The fewest a harvest gives",
        ["CropDef.Max"] = "The most a harvest gives",
        ["CropDef.Regrows"] = "Does it grow again after a harvest (off: the plot is empty again)",
        ["CropDef.Back"] = "The step it goes back to after a harvest",
        ["CropDef.Look"] = "How it is drawn: 0 a bush, 1 caps, 2 stalks",
        ["BrewInfo.N"] = "How many flasks one brew makes",
        ["BrewInfo.Seconds"] = "How long one brew takes at the still, in seconds",
        ["WeatherDef.Cloud"] = "How much of the sky is cloud, 0 to 1",
        ["WeatherDef.Rain"] = "How hard it rains, 0 to 1 (crops are watered and fires go out from 0.12)",
        ["WeatherDef.Dark"] = "How much of the daylight the cloud takes away, 0 to 1",
        ["WeatherDef.Wind"] = "How hard the wind blows, 0 to 1",
        ["WeatherDef.Sun"] = "The share of the sun that still reaches a solar panel",
        ["WeatherDef.MinMinutes"] = "The shortest it stays by itself, in minutes",
        ["WeatherDef.MaxMinutes"] = "The longest it stays by itself, in minutes",
        ["ClaimTier.Radius"] = "Metres round the marker the claim covers",
        ["ClaimTier.Capacity"] = "Of each upkeep material the marker holds",
        ["ClaimTier.Builders"] = "How many other players the owner may let build there",
        ["ClaimTier.Upkeep"] = "The share of the usual upkeep a base under it costs: 1 = all of it",
        ["ClaimTier.Toughness"] = "What the marker's own hit points are multiplied by",
        ["ClaimTier.Level"] = "The level the step up to this tier opens at",
        ["ClaimTier.Minutes"] = "How long the step up to it is in the building, once paid",
        ["MobDrop.Min"] = "The fewest of it one kill leaves",
        ["MobDrop.Max"] = "The most of it one kill leaves",
        ["MobDrop.Chance"] = "How often a kill leaves it at all: 1 = always, 0.1 = one kill in ten",
        ["TaskDef.Target"] = "How much of the work the first round asks for; every later round asks for one more of this",
        ["TaskDef.Reward"] = "Coins for the first round; every later round pays a third more of this (to ten rounds)",
        ["AbilityDef.Price"] = "Coins, before the server's ability-prices setting",
        ["AbilityDef.Level"] = "The level a player needs before they can buy it; 0 = any",
        ["AbilityDef.Cooldown"] = "Seconds between two uses of its key",
        ["MobType.Health"] = "How much hurt it takes",
        ["MobType.Reach"] = "How far its bite reaches, metres",
        ["RecipeInfo.N"] = "How many of it one craft makes",
        ["RecipeInfo.Parts"] = "How many of this one craft takes",
    };

    /// <summary>Members of rows that are never offered.</summary>
    private static readonly HashSet<string> SkipMembers = new(StringComparer.Ordinal)
        { "Kind", "Slot", "Build", "W", "H", "Scale", "Seats", "Custom", "Color", "Color2", "Rounds" };

    /// <summary>Members of rows that are offered even while they are 0.</summary>
    private static readonly HashSet<string> AlwaysMembers = new(StringComparer.Ordinal)
        { "Stack", "Level", "Secs", "N", "Coins", "Price", "Chance", "Min", "Max" };

    /// <summary>One value: what is shown of it, and how it is read and written.</summary>
    private sealed class Slot
    {
        /// <summary>
        /// Its Usual was read once, at scan time. It is the baseline that Differing compares
        /// against and that Apply restores.
        /// </summary>
        public required BalanceEntry Entry;
        /// <summary>
        /// Reads the live value on every call and turns it into a double through Num, so a bool
        /// reads as 1 or 0 and an int reads exactly.
        /// </summary>
        public required Func<double> Read;
        /// <summary>
        /// Receives a double that Put has already clamped and stores it as the member's own type
        /// through Box, so an int member gets the rounded value.
        /// </summary>
        public required Action<double> Write;
    }

    /// <summary>
    /// Finds, once, every public static number of the types marked [Tunable] and every number of the game's rows,
    /// with how to read and write it and the value it started with.
    /// </summary>
    private static void Scan()
    {
        // Returns at once, without locking, once the table has been published.
        if (_slots is not null) return;
        lock (Gate)
        {
            // Checked again under the lock, so that when two threads both pass the first test the
            // table is still built only once.
            if (_slots is not null) return;
            // The notes and both tables are built into locals and published only at the end, so no
            // other thread can read a half-filled dictionary through _slots.
            var notes = new Dictionary<string, string>(StringComparer.Ordinal);
            Notes(notes);
            // Uses ordinal matching. Callers' keys are trimmed and lowercased before they reach
            // it, so a stored key can only be found if it is lowercase.
            var slots = new Dictionary<string, Slot>(StringComparer.Ordinal);
            var all = new List<BalanceEntry>();

            // Shared sink for both passes. The baseline is whatever read returns at this moment,
            // so a value changed before the first scan counts as its usual value.
            void Add(string key, string group, string title, string kind, string note, bool row,
                Func<double> read, Action<double> write)
            {
                // Title and group come from the Tunable attribute or from the list tuple, and
                // every entry of that type or list shares them.
                var entry = new BalanceEntry { Key = key, Group = group, Title = title, Kind = kind,
                    Usual = read(), Note = note, Row = row };
                // TryAdd keeps the first slot for a key and silently drops any later one, which
                // also keeps the later one out of All. For example, two rows in one list whose ids
                // differ only in letter case produce the same key, and the second is never
                // offered.
                if (slots.TryAdd(key, new Slot { Entry = entry, Read = read, Write = write })) all.Add(entry);
            }

            // The static fields of every [Tunable] type
            foreach (var (t, tun) in typeof(Balance).Assembly.GetTypes().Select(t => (Type: t, A: t.GetCustomAttribute<TunableAttribute>()))
                         .Where(t => t.A is not null).OrderBy(t => t.A!.Group, StringComparer.Ordinal).ThenBy(t => t.Type.MetadataToken))
            {
                // Takes only public static fields declared on the type itself, in declaration
                // order by metadata token. Const fields are skipped because they are literals
                // compiled into their users, and reflection cannot set them.
                foreach (var f in t.GetFields(BindingFlags.Public | BindingFlags.Static | BindingFlags.DeclaredOnly).OrderBy(f => f.MetadataToken))
                    if (!f.IsLiteral)
                    {
                        // For example, a field named WakeBeside on a type whose group is "beds"
                        // gets the key "beds.wake-beside".
                        var key = tun!.Group + "." + Kebab(f.Name);
                        // A field with no note gets an empty string, never null.
                        var note = notes.GetValueOrDefault(key, "");
                        // An array of float, double, int, long or bool is offered element by
                        // element instead of as a whole. A null array falls through, and since an
                        // array type has no Kind, it offers nothing.
                        if (f.FieldType.IsArray && Kind(f.FieldType.GetElementType()!) is { } kind
                            && f.GetValue(null) is Array arr)
                        {
                            // Box needs the element type to store each written value as that type.
                            var type = f.FieldType.GetElementType()!;
                            // Keys count from 1. A three-element array under "x.y" gives "x.y.1"
                            // to "x.y.3", and the note gains "(number 1 of 3)" and so on. The
                            // count is the array's length at scan time.
                            for (var i = 0; i < arr.Length; i++)
                            { var index = i;
                                // index is copied fresh on each pass because a for loop shares one
                                // variable across iterations, and a closure over i would see its
                                // final value. The getter and setter fetch the array from the
                                // field on every call, so they act on whatever array the field
                                // holds at that moment.
                                Add($"{key}.{i + 1}", tun.Group, tun.Title, kind,
                                    note.Length > 0 ? $"{note} (number {i + 1} of {arr.Length})" : "",
                                    false, () => Num(((Array)f.GetValue(null)!).GetValue(index)),
                                    v => { ((Array)f.GetValue(null)!).SetValue(Box(type, v), index); }); }
                            // The array itself is never offered. This branch runs before the
                            // readonly check, so a static readonly array still has its elements
                            // offered: readonly fixes only the reference.
                            continue;
                        }
                        // Scalar static fields must be writable, so readonly ones are left out.
                        // Bool fields are offered here as switches, whereas Walk offers row
                        // members only when they are numeric.
                        if (!f.IsInitOnly && Kind(f.FieldType) is { } fieldKind)
                            Add(key, tun.Group, tun.Title, fieldKind, note, false,
                                () => Num(f.GetValue(null)), v => { f.SetValue(null, Box(f.FieldType, v)); });
                    }
            }
            // The game's rows and what sits under them
            foreach (var (group, title, rows, sent) in Lists())
                foreach (var thing in rows)
                {
                    // Rows without an Id, Item or Seed string, or with an empty one, are left out
                    // entirely, numbers and all.
                    string? id = IdOf(thing!);
                    if (id is null or "") continue;
                    // A row's keys start with the group and its lowercased id; for example, a row
                    // with id "Torch" in the item list starts at "item.torch". Each member's note
                    // comes from the "@Type.Member" entries of Notes, otherwise from RowNotes,
                    // otherwise it is empty. The list's fourth tuple value becomes the entry's Row
                    // flag.
                    Walk(group + "." + id.ToLowerInvariant(), thing!, 0,
                        (key, kind, member, read, write) => Add(key, group, title, kind,
                            notes.GetValueOrDefault("@" + member, RowNotes.GetValueOrDefault(member, "")), sent,
                            read, write));
                }
            // _all is set before _slots because the unlocked check tests _slots alone.
            _all = all;
            _slots = slots;
        }
    }

    /// <summary>The game's rows by group, with a title and whether their entries count as rows.</summary>
    private static IEnumerable<(string Group, string Title, System.Collections.IEnumerable Rows, bool ToClient)> Lists()
    {
        // The fourth value becomes each entry's Row flag, which Differing and Apply use to leave
        // entries out when rows is false. The last four lists yield false, so there their entries
        // are treated like tunable fields. The order here is the order of their entries in All.
        yield return ("item", "Items: what each one is", Items.Builtin, true);
        yield return ("recipe", "Recipes: how long each takes and how many it makes", Recipes.Builtin, true);
        yield return ("creature", "Creatures: health, speed, bite, what they drop and how often", Mobs.Builtin, true);
        yield return ("task", "Tasks: how much work, how many coins", Economy.Tasks, true);
        yield return ("ability", "Abilities: what they cost and the level they need", Economy.Abilities, true);
        yield return ("brew", "Brewing: how long each tonic takes at the still, how many it makes, what goes in", Tonics.Brews, true);
        yield return ("sky", "Kinds of weather: cloud, rain, wind, the sun left for solar panels, how long each stays", Weathers.All, false);
        yield return ("claim", "Claim tiers: reach, room, builders, upkeep, what each step costs and how long it takes", Claims.All, false);
        yield return ("material", "Building materials: hit points, what the tools do to them, the level each opens at", Materials.All, false);
        yield return ("crop", "Crops: how long each step takes, what a harvest gives, what planting costs", Crops.All, false);
    }

    /// <summary>The id a row is known by: its Id, Item or Seed text.</summary>
    private static string? IdOf(object thing)
    {
        // Tried in this order. The first public string property whose value is not null wins, so a
        // row whose Id is null falls through to Item, then to Seed.
        foreach (var p in new[] { "Id", "Item", "Seed" })
        {
            var prop = thing.GetType().GetProperty(p, BindingFlags.Instance | BindingFlags.Public);
            // An empty string is still returned here rather than trying the next name, and the
            // callers then skip the row.
            if (prop is not null && prop.PropertyType == typeof(string) && prop.GetValue(thing) is string id) return id;
        }
        // Also null when the type has none of the three properties, or when they are not of type
        // string.
        return null;
    }

    /// <summary>Every number of a row, its string-keyed tables of numbers, and, one level down, the rows it holds.</summary>
    private static void Walk(string prefix, object thing, int depth,
        Action<string, string, string, Func<double>, Action<double>> add)
    {
        // add receives the full key, the kind, the "Type.Member" name used to look up notes, and
        // closures bound to this row instance.
        var type = thing.GetType();
        // Collects public readable non-indexed properties, keeping a setter only where one exists,
        // and public non-readonly fields, then sorts them together by metadata token. Field tokens
        // come from a lower metadata table than property tokens, so all fields come before all
        // properties, each group in declaration order.
        foreach (var m in type.GetProperties(BindingFlags.Instance | BindingFlags.Public).Where(p => p.CanRead && p.GetIndexParameters().Length == 0)
                     .Select(p => (Name: p.Name, Type: p.PropertyType, Token: p.MetadataToken, Get: (Func<object?>)(() => p.GetValue(thing)),
                         Set: p.CanWrite ? (Action<object?>)(v => p.SetValue(thing, v)) : null))
                     .Concat(type.GetFields(BindingFlags.Instance | BindingFlags.Public).Where(f => !f.IsInitOnly)
                     .Select(f => (Name: f.Name, Type: f.FieldType, Token: f.MetadataToken, Get: (Func<object?>)(() => f.GetValue(thing)),
                         Set: (Action<object?>?)(v => f.SetValue(thing, v)))))
                     .OrderBy(m => m.Token))
        {
            // A name in SkipMembers is dropped whatever its type and whatever row it sits in, for
            // example every member named Kind or W.
            if (SkipMembers.Contains(m.Name)) continue;
            // Uses the row's runtime type, so a row of a derived type looks up its notes under its
            // own type name.
            var member = type.Name + "." + m.Name;
            // For example, a member Damage under "item.torch" becomes "item.torch.damage".
            var key = prefix + "." + Kebab(m.Name);
            // Numeric members stop here whether or not they are offered. Bools also reach this
            // kind test, fail it, and fall through to the checks below, which do nothing for them.
            if (Kind(m.Type) is { } kind && kind != "switch")
            {
                // Copied into locals so the closures hold this row's getter and setter and the
                // member type that Box needs.
                var get = m.Get; var set = m.Set!; var t = m.Type;
                // A member is offered only if it is writable and, at scan time, either non-zero or
                // named in AlwaysMembers. A member Fuse that is 0 gets no key, while a Stack of 0
                // is still offered. A zero member left out here cannot be set later through this
                // class.
                if (m.Set is not null && (Num(get()) != 0 || AlwaysMembers.Contains(m.Name)))
                    add(key, kind, member, () => Num(get()), v => set(Box(t, v)));
                continue;
            }
            // A member named Recipe skips the check for a table of numbers and goes straight to
            // the row-table check.
            if (m.Name != "Recipe")
            {
                // A non-empty generic dictionary keyed by string, with float, double, int or long
                // values, becomes one key per entry. An empty dictionary, or one with bool values,
                // is not expanded here.
                if (m.Get() is System.Collections.IDictionary map && map.Count > 0
                    && map.GetType().GetGenericArguments() is [var keyType, var valueType] && keyType == typeof(string)
                    && Kind(valueType) is { } vkind && vkind != "switch")
                {
                    // Keys are copied to a list at scan time, so entries added to the dictionary
                    // later get no key of their own. {"Wood": 4} under "recipe.plank.parts" gives
                    // "recipe.plank.parts.wood", while the lookup keeps "Wood". Once that entry is
                    // removed it reads 0, and a write adds it back.
                    foreach (var part in map.Keys.Cast<string>().ToList())
                        add(key + "." + part.ToLowerInvariant(), vkind, member,
                            () => map.Contains(part) ? Num(map[part]) : 0,
                            value => { map[part] = Box(valueType, value); });
                    // continue skips the row-table check, which would reject a string-keyed
                    // dictionary anyway.
                    continue;
                }
            }
            // Applies only at the top level: nested rows are walked once, and a row inside a row
            // is never expanded further. The member must be a generic collection whose first type
            // argument is a reference type other than string, which leaves out lists of numbers,
            // lists of text and string-keyed dictionaries.
            if (depth == 0 && m.Type != typeof(string) && m.Get() is System.Collections.IEnumerable rows
                && m.Type.IsGenericType && !m.Type.GetGenericArguments()[0].IsValueType
                && m.Type.GetGenericArguments()[0] != typeof(string))
            {   // a table of whole rows: what sits under each one, deeper in
                // Counts each id as written, before lowercasing, to number repeated ids.
                var counted = new Dictionary<string, int>();
                // Null entries are passed over.
                foreach (var row in rows) if (row is not null)
                {
                    var id = IdOf(row);
                    // A row with a missing or empty id is skipped and does not advance the count.
                    if (id is null or "") continue;
                    // The first "Bone" gives "drops.bone", the second "drops.bone-2", the third
                    // "drops.bone-3". "Bone" and "bone" are counted apart, so both map to
                    // "drops.bone", and Scan's TryAdd keeps only the first.
                    var occurrence = counted[id] = counted.GetValueOrDefault(id) + 1;
                    Walk(key + "." + id.ToLowerInvariant() + (occurrence > 1 ? "-" + occurrence : ""), row, depth + 1, add);
                }
            }
        }
    }

    /// <summary>What a value of its type is shown as: "number", "whole", "switch", or null for anything else.</summary>
    private static string? Kind(Type t) => t == typeof(float) || t == typeof(double) ? "number"
        : t == typeof(int) || t == typeof(long) ? "whole"
        : t == typeof(bool) ? "switch" : null;

    private static double Num(object? v) => v is bool b ? b ? 1 : 0 : v is null ? 0
        : Convert.ToDouble(v, CultureInfo.InvariantCulture);

    /// <summary>The value written as the number it came as (an int is whole, a bool is a switch).</summary>
    private static object Box(Type t, double value) => t == typeof(float) ? (float)value : t == typeof(double) ? value
        : t == typeof(int) ? (int)Math.Round(value) : t == typeof(long) ? (long)Math.Round(value) : value != 0;

    /// <summary>The key form of a member name: DiggingBreakInterval becomes digging-break-interval.</summary>
    public static string Kebab(string name)
    {
        // Starts with room for the name plus a few hyphens; the builder grows if more are needed.
        var sb = new System.Text.StringBuilder(name.Length + 6);
        for (var i = 0; i < name.Length; i++)
        {
            var ch = name[i];
            // A hyphen goes before a capital that follows a lowercase letter, or before a capital
            // that ends a run of capitals and starts a word. "HTTPServer" gives "http-server" and
            // "MaxHP" gives "max-hp". Digits count as neither case, so "Max2Value" gives
            // "max2value".
            if (char.IsUpper(ch) && i > 0
                && (char.IsLower(name[i - 1]) || (i + 1 < name.Length && char.IsLower(name[i + 1]) && char.IsUpper(name[i - 1]))))
                sb.Append('-');
            // The invariant lowercase keeps keys the same whatever culture the process runs under.
            sb.Append(char.ToLowerInvariant(ch));
        }
        return sb.ToString();
    }

    /// <summary>Its value now, or 0 if the key is not one this server has. Keys are matched trimmed and lower-cased, as in Set.</summary>
    public static double Get(string key) => key is not null && Slots.TryGetValue(key.Trim().ToLowerInvariant(), out var slot) ? slot.Read() : 0;

    /// <summary>Writes one value, clamped to ±1e9; a value that is not finite writes nothing.</summary>
    private static bool Put(Slot s, double value)
    {
        // NaN and infinities are refused, and callers then treat the key as not written.
        if (!double.IsFinite(value)) return false;
        // The ±1e9 clamp keeps every value inside int's range, so Box's rounding cast for an int
        // member never overflows. For example, 5e9 is stored as 1000000000.
        s.Write(Math.Clamp(value, -1_000_000_000, 1_000_000_000));
        return true;
    }

    /// <summary>
    /// Two values count as equal when they are within one millionth of the usual value, or within
    /// 1e-6 absolute when the usual value is below 1. With usual 0.5, anything within 0.000001
    /// counts as unchanged; with usual 5000, anything within 0.005.
    /// </summary>
    private static bool Same(double a, double usual) => Math.Abs(a - usual) <= 1e-6 * Math.Max(1, Math.Abs(usual));

    /// <summary>Sets one value by its key, clamped; false if the key is unknown. Tells anyone who cares to know.</summary>
    public static bool Set(string key, double value)
    {
        // Keys are trimmed and lowercased, so " Beds.Wake-Beside " finds "beds.wake-beside".
        if (key is null || !Slots.TryGetValue(key.Trim().ToLowerInvariant(), out var slot)) return false;
        // A value that is not finite is refused before any write or event.
        if (!Put(slot, value)) return false;
        // Raised on every accepted write, even one that stores the value already held.
        Changed?.Invoke();
        return true;
    }

    /// <summary>Every value that differs from the one it started with; those of rows only when asked for.</summary>
    public static Dictionary<string, double> Differing(bool rows = true)
    {
        // A new dictionary on every call, keyed like Slots, so the caller may change it freely.
        var set = new Dictionary<string, double>();
        foreach (var (key, s) in Slots)
        {
            // With rows false, entries from lists whose fourth tuple value is true are skipped.
            // Entries from the other lists and from tunable fields are always included.
            if (s.Entry.Row && !rows) continue;
            // Read back through the member's own type, so an int member set to 3.4 reads 3 and is
            // listed only if its usual value was not 3.
            var now = s.Read();
            // Maps the stored lowercase key to the current value. A value that was changed and
            // then set back within Same's tolerance is not listed.
            if (!Same(now, s.Entry.Usual)) set[key] = now;
        }
        return set;
    }

    /// <summary>Puts every value back to how it started, then writes these, and answers with the keys that could not be written. Rows are touched only when allowed.</summary>
    public static List<string> Apply(IEnumerable<KeyValuePair<string, double>>? values, bool rows = true)
    {
        var unknown = new List<string>();
        // Held across both the reset and the writes, so another Apply cannot interleave with this
        // one.
        lock (Gate)
        {
            // Resets first, so the outcome depends only on the values given and not on earlier
            // calls. Calling Apply with an empty list restores every eligible value to its usual
            // value.
            foreach (var s in Slots.Values)
                if ((!s.Entry.Row || rows) && !Same(s.Read(), s.Entry.Usual)) Put(s, s.Entry.Usual);
            // A null list counts as empty. When a key appears twice, the later value wins because
            // it is written after the earlier one.
            foreach (var (raw, value) in values ?? [])
            {
                // The raw key is kept for the report, so the caller sees the key exactly as it
                // sent it.
                var key = raw.Trim().ToLowerInvariant();
                // A key is reported when it is unknown, when it belongs to a row entry while rows
                // is false, or when its value is not finite.
                if (!Slots.TryGetValue(key, out var s) || (s.Entry.Row && !rows) || !Put(s, value)) unknown.Add(raw);
            }
        }
        // Raised once per call, outside the lock, even when nothing changed or every key was
        // reported.
        Changed?.Invoke();
        return unknown;
    }

    /// <summary>
    /// Whole numbers, within 1e-9, print with no decimals; others keep up to six, with trailing
    /// zeros dropped and always a dot as the separator. 3.0000000001 prints "3", 0.25 prints
    /// "0.25", and 1.23456789 prints "1.234568".
    /// </summary>
    public static string Text(double v) => v.ToString(Math.Abs(v - Math.Round(v)) < 1e-9 ? "0" : "0.######", CultureInfo.InvariantCulture);
}
