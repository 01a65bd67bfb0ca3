using System;
using System.Collections.Generic;

namespace Game.Shared;

/// <summary>
/// The level and experience curve shared by the client's badge and the server, which owns
/// every number so the two can never disagree. Levels 1 to <see cref="Max"/>, and the curve
/// keeps levelling brisk early and steepens into a long tail at the cap.
/// </summary>
[Tunable("levels", "Levels and experience")]
public static class Levels
{
    /// <summary>
    /// Totals holds Max + 2 entries. Index 0 and index 1 are both 0 XP.
    /// </summary>
    public const int Max = 40;

    /// <summary>Raw XP at level <c>n</c>, which is <c>base * (n-1)^power</c> rounded to ten.</summary>
    public static double CurveBase = 92;
    public static double CurvePower = 2.32;

    public static int GatherXp = 2;
    public static int OreXp = 4;
    public static int BuildXp = 2;
    public static int CatchXp = 6;
    public static int NightXp = 4;
    public static int TaskXp = 15;
    public static float KillHostile = 0.25f;
    public static float KillPassive = 0.1f;

    /// <summary>
    /// Rebuilds replace the whole array, so a reader sees either the old curve or the new one,
    /// never a mix.
    /// </summary>
    private static long[] Totals = MakeTotals();

    /// <summary>Named recipes a player may only learn at or above their level.</summary>
    public static readonly IReadOnlyDictionary<string, int> Opens = new Dictionary<string, int>
    {
        // Survival standalones at the start level 2 band
        ["axe"] = 2, ["pickaxe"] = 2, ["spade"] = 2, ["chest"] = 2, ["sign"] = 2,
        // Stone and leather
        ["spear"] = 3, ["sword"] = 3, ["hide_cap"] = 3, ["hide_coat"] = 3,
        ["hide_leggings"] = 3, ["claim_marker"] = 3, ["bed"] = 3, ["trowel"] = 3,
        ["wood_double_door"] = 3, ["stone_helmet"] = 4, ["stone_vest"] = 4, ["stone_greaves"] = 4,
        ["furnace"] = 5, ["fishing_rod"] = 5, ["shears"] = 5, ["wool_cap"] = 6,
        ["wool_coat"] = 6, ["wool_leggings"] = 6, ["saddle"] = 6,
        ["wood_roller_door"] = 6, ["boat"] = 7, ["picture_frame"] = 7,
        // Tawnite tier tools and armour from level 8 to 10
        ["tawnite_axe"] = 8, ["tawnite_pickaxe"] = 8, ["stone_roller_door"] = 8,
        ["tawnite_sword"] = 9, ["tawnite_spear"] = 9,
        ["tawnite_helmet"] = 10, ["tawnite_plate"] = 10, ["tawnite_greaves"] = 10,
        ["metal_workbench"] = 8, ["bucket"] = 10, ["crop_plot"] = 10,
        ["flask"] = 11, ["still"] = 11, ["wood_pipe"] = 12, ["spout"] = 12, ["hand_pump"] = 13,
        ["shell_helmet"] = 12,
        // Veldrite tier tools and armour
        ["veldrite_axe"] = 14, ["veldrite_pickaxe"] = 14,
        ["veldrite_sword"] = 15, ["veldrite_spear"] = 15,
        ["veldrite_helmet"] = 16, ["veldrite_plate"] = 16, ["veldrite_greaves"] = 16,
        // Electric machines open through power and the master bench
        ["smelter"] = 18, ["solar_panel"] = 18, ["wire"] = 18,
        ["conveyor_belt"] = 19, ["water_wheel"] = 19, ["master_workbench"] = 14,
        ["glass_pipe"] = 20, ["water_tank"] = 20, ["sprinkler"] = 21, ["electric_pump"] = 22,
        ["heavy_wire"] = 29, ["battery"] = 30,
        // Ember tier weapons and armour at 26 to 28
        ["ember_blade"] = 26, ["ember_spear"] = 26,
        ["ember_helmet"] = 28, ["ember_plate"] = 28, ["ember_greaves"] = 28,
        ["tonic_renew"] = 11, ["burst_renew"] = 14, ["tonic_renew_2"] = 33, ["burst_renew_2"] = 34,
        ["tonic_hearth"] = 11, ["burst_hearth"] = 14, ["tonic_hearth_2"] = 33, ["burst_hearth_2"] = 34,
        ["tonic_frail"] = 11, ["burst_frail"] = 14, ["tonic_frail_2"] = 33, ["burst_frail_2"] = 34,
        ["tonic_fleet"] = 13, ["burst_fleet"] = 14, ["tonic_fleet_2"] = 33, ["burst_fleet_2"] = 34,
        ["tonic_spring"] = 13, ["burst_spring"] = 14, ["tonic_spring_2"] = 33, ["burst_spring_2"] = 34,
        ["tonic_mire"] = 13, ["burst_mire"] = 14, ["tonic_mire_2"] = 33, ["burst_mire_2"] = 34,
        ["tonic_venom"] = 13, ["burst_venom"] = 14, ["tonic_venom_2"] = 33, ["burst_venom_2"] = 34,
        ["tonic_might"] = 18, ["burst_might"] = 18, ["tonic_might_2"] = 33, ["burst_might_2"] = 34,
        ["tonic_stoneskin"] = 18, ["burst_stoneskin"] = 18, ["tonic_stoneskin_2"] = 33, ["burst_stoneskin_2"] = 34,
        ["tonic_gills"] = 20, ["burst_gills"] = 20, ["tonic_gills_2"] = 33, ["burst_gills_2"] = 34,
        ["tonic_owleyes"] = 20, ["burst_owleyes"] = 20, ["tonic_owleyes_2"] = 33, ["burst_owleyes_2"] = 34,
        ["tonic_lightfoot"] = 24, ["burst_lightfoot"] = 24, ["tonic_lightfoot_2"] = 33, ["burst_lightfoot_2"] = 34,
        // Late tools: teleporter, then fuse and finale
        ["teleport_ball"] = 34, ["fuse_lighter"] = 36, ["tnt"] = 38,
    };

    /// <summary>Opening levels by material prefix, for recipes not named in <see cref="Opens"/>.</summary>
    public static readonly IReadOnlyDictionary<string, int> Materials = new Dictionary<string, int>
    {
        ["wood_"] = 1, ["stone_"] = 4,
    };

    /// <summary>
    /// The clamp keeps any level inside Totals. XpFor(1) is 0.
    /// </summary>
    public static long XpFor(int level) => Totals[Math.Clamp(level, 1, Max)];

    /// <summary>The level a running XP total is worth, between 1 and <see cref="Max"/>.</summary>
    public static int LevelOf(long xp)
    {
        // Totals[1] is 0, so zero or negative XP stays at level 1. With the defaults, level 2
        // starts at 90 XP and level 3 at 460 XP.
        var level = 1;
        while (level < Max && xp >= Totals[level + 1]) level++;
        return level;
    }

    /// <summary>Progress from 0 to 1 through the current level, 1 at the cap.</summary>
    public static float Part(long xp)
    {
        var level = LevelOf(xp);
        if (level >= Max) return 1;
        // The +10 step in MakeTotals keeps next above floor. The check still guards against a
        // division by zero.
        long floor = Totals[level], next = Totals[level + 1];
        return next > floor ? Math.Clamp((float)(xp - floor) / (next - floor), 0f, 1f) : 1f;
    }

    /// <summary>XP for pulling an ore of this tier out of the ground.</summary>
    public static int OreWorth(int tier) => OreXp + OreXp * Math.Clamp(tier, 0, 6) / 2;
    /// <summary>
    /// Never below 1. Example: 40 health on a hostile gives 10 XP, and on a passive animal gives 4
    /// XP.
    /// </summary>
    public static int KillWorth(float health, bool fights) => Math.Max(1, (int)MathF.Round(health * (fights ? KillHostile : KillPassive)));
    /// <summary>XP for crafting or smelting, never below one so a batch of anything advances.</summary>
    public static int CraftWorth(float seconds) => 1 + (int)(Math.Clamp(seconds, 0f, 600f) / 2f);
    /// <summary>
    /// Integer division. Tier 2 gives 25 XP and tier 9 or above gives 60 XP.
    /// </summary>
    public static int TaskWorth(int tier) => TaskXp + TaskXp * Math.Clamp(tier, 0, TaskDef.Rounds) / 3;

    /// <summary>The level a recipe opens at, matched by id then by material prefix.</summary>
    public static int Opening(string id)
    {
        // A named id wins over its prefix, so wood_double_door opens at 3 rather than at wood_'s
        // 1. Anything unmatched opens at 1.
        if (Opens.TryGetValue(id, out var requirement)) return requirement;
        foreach (var (material, level) in Materials) if (id.StartsWith(material, StringComparison.Ordinal)) return level;
        return 1;
    }

    /// <summary>Stamps the recipe requirement onto a result before it is shown or dealt.</summary>
    public static ItemInfo Stamped(ItemInfo item)
    {
        // Only a level of zero or below is replaced. A level the item already carries is kept.
        if (item.Level <= 0) item.Level = Opening(item.Id);
        return item;
    }

    /// <summary>
    /// The curve, cut on whole units and turned back into raw XP, so the badge, the server
    /// and every other client walk the same steps. Rebuilt when a server tunes it.
    /// </summary>
    private static long[] MakeTotals()
    {
        var totals = new long[Max + 2];
        // The clamps keep values from a server's tuning from producing an overflowing or
        // degenerate curve.
        var curveBase = Math.Clamp(CurveBase, 1, 10_000_000);
        var power = Math.Clamp(CurvePower, 0.5, 4);
        for (var n = 2; n < totals.Length; n++)
        {
            // Every level costs at least 10 XP more than the one before, even where the power
            // curve or the rounding would flatten it. Example: level 2 is round(92 * 1^2.32 / 10)
            // * 10 = 90.
            totals[n] = Math.Max(totals[n - 1] + 10,
                (long)Math.Round(curveBase * Math.Pow(n - 1, power) / 10) * 10);
        }
        return totals;
    }

    /// <summary>
    /// Subscribed once, from the static constructor. Totals follows every Balance change after
    /// that.
    /// </summary>
    static Levels() => Balance.Changed += () => Totals = MakeTotals();
}
