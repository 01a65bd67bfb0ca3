/*
 * Tests the brewing chain built for each tonic kind: a base tonic, a stronger or longer second
 * brew, and a burst form of each. It also checks the items these brews yield, when an item counts
 * as finished, effect figures by level, and the duration clock. Brew and Item look up entries by
 * id and throw if one is missing.
 */
using Game.Shared;

namespace Game.Tests;

public class TonicsTests
{
    static BrewInfo Brew(string id) => Tonics.Brews.First(b => b.Id == id);
    static ItemInfo Item(string id) => Items.Builtin.First(i => i.Id == id);

    [Fact]
    public void EachTonicIsBrewedThenMadeBetterThenBurst()
    {
        // Four brews per kind.
        Assert.Equal(Tonics.Kinds.Length * 4, Tonics.Brews.Length);
        // Line prints the base, each part with its count and the brew time, with names passed
        // through the given lookup.
        Assert.Equal("water_flask + 4 berries, 20 s", Tonics.Line(Brew("tonic_renew"), id => id));
        // The second brew takes the first tonic as its base plus a single emberglass part; its
        // burst takes the second tonic plus cinder.
        Assert.Equal(("tonic_renew", "emberglass", 60f), (Brew("tonic_renew_2").Base, Brew("tonic_renew_2").Parts.Keys.Single(), Brew("tonic_renew_2").Seconds));
        Assert.Equal(("tonic_renew_2", "cinder", 15f), (Brew("burst_renew_2").Base, Brew("burst_renew_2").Parts.Keys.Single(), Brew("burst_renew_2").Seconds));
        // A strong brew goes up a level; a long one only lasts longer.
        Assert.Equal((2, 20f), (Item("tonic_renew_2").EffectLevel, Item("tonic_renew_2").EffectSecs));
        Assert.Equal((1, 720f), (Item("tonic_hearth_2").EffectLevel, Item("tonic_hearth_2").EffectSecs));
        Assert.Contains("for 12 min", Item("tonic_hearth_2").Blurb);
        // A burst lasts three quarters, rounded to even.
        Assert.Equal((22f, 15f, true), (Item("burst_renew").EffectSecs, Item("burst_renew_2").EffectSecs, Item("burst_renew").Bursts));
        Assert.Contains("Renew II for up to 15s", Item("burst_renew_2").Blurb);
        // Drinking a tonic gives back the flask.
        Assert.Equal(Tonics.Flask, Item("tonic_renew").Leaves);
    }

    [Fact]
    public void AnItemIsFinishedOnlyWhenNoBrewStillWantsIt()
    {
        var none = new Dictionary<string, int>();
        // An item stays unfinished while a brew still wants it. Cinder on hand lets a brew take
        // tonic_renew, and cinder at zero does not. Emberglass and water are always wanted. The
        // last burst and plain wood are finished.
        Assert.True(Tonics.Finished(none, Tonics.Brews, "tonic_renew"));
        Assert.False(Tonics.Finished(new Dictionary<string, int> { ["cinder"] = 1 }, Tonics.Brews, "tonic_renew"));
        Assert.True(Tonics.Finished(new Dictionary<string, int> { ["cinder"] = 0 }, Tonics.Brews, "tonic_renew"));
        Assert.False(Tonics.Finished(none, Tonics.Brews, "emberglass"));   // goes into brews
        Assert.False(Tonics.Finished(none, Tonics.Brews, Tonics.Water));   // a base no brew makes
        Assert.True(Tonics.Finished(none, Tonics.Brews, "burst_renew_2"));
        Assert.True(Tonics.Finished(none, Tonics.Brews, "wood"));
    }

    [Fact]
    public void EffectsReadTheirFiguresByLevel()
    {
        // Level 0 reads the base 1, levels past an effect's count are held to its last figure, and
        // a negative level returns the given fallback.
        Assert.Equal((1f, 1.2f, 1.4f, 0.5f), (Effects.At(Effects.FleetSpeed, 0), Effects.At(Effects.FleetSpeed, 1),
            Effects.At(Effects.FleetSpeed, 5), Effects.At(Effects.GillsBreath, -1, 0.5f)));
        Assert.Equal(2, Effects.Find(Effects.Fleet)!.Levels);
        // Effect lookup is case-sensitive, and each tonic kind must name a known effect.
        Assert.Null(Effects.Find("Fleet"));
        Assert.All(Tonics.Kinds, k => Assert.NotNull(Effects.Find(k.Effect)));
        // Lighter moves each channel halfway to white with integer halving: 0x5F becomes 0xAF, 0
        // becomes 0x7F, and white stays white.
        Assert.Equal((0xAF7F7Fu, 0xFFFFFFu), (Effects.Lighter(0x5F0000), Effects.Lighter(0xFFFFFF)));
        // Levels 0 and 1 show no numeral, and levels past V fall back to plain digits.
        Assert.Equal(("", "", "II", "V", "6"), (Effects.Roman(0), Effects.Roman(1), Effects.Roman(2), Effects.Roman(5), Effects.Roman(6)));
    }

    /// <summary>
    /// Seconds round up first, so 0.2 shows 1s and a negative time 0s. Longer times show in minutes
    /// rounded to the nearest, with 629 s giving 10 and 630 s, 10.5 minutes, giving 11.
    /// </summary>
    [Theory]
    [InlineData(0.2f, "1s")]
    [InlineData(-1f, "0s")]
    [InlineData(90f, "1:30")]
    [InlineData(630f, "11 min")]
    [InlineData(629f, "10 min")]
    public void EffectClockRoundsUpThenToMinutes(float seconds, string text) => Assert.Equal(text, Effects.Clock(seconds));
}
