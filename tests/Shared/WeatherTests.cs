using Game.Shared;

namespace Game.Tests;

/// <summary>The weather states and their turns, the day clock, and the sky moving between them.</summary>
public class WeatherTests
{
    [Fact]
    public void WeatherIsFoundByWordAndKindOutsideTheTableClamps()
    {
        Assert.Equal(WeatherKind.Storm, Weathers.Find(" Thunder ")!.Kind);
        Assert.Equal(WeatherKind.Cloudy, Weathers.Find("overcast")!.Kind);
        Assert.Null(Weathers.Find("snow"));
        Assert.Null(Weathers.Find(null!));
        Assert.Same(Weathers.All[3], Weathers.Of((WeatherKind)9));
        Assert.Same(Weathers.All[0], Weathers.Of(-2));
    }

    [Theory]
    [InlineData(WeatherKind.Cloudy, 0.5, 1, WeatherKind.Clear)]    // 50 falls under 58
    [InlineData(WeatherKind.Cloudy, 0.7, 1, WeatherKind.Rain)]     // 70 passes 58, under 58 + 32
    [InlineData(WeatherKind.Cloudy, 1.5, 1, WeatherKind.Storm)]    // a roll past 1 is kept under it
    [InlineData(WeatherKind.Cloudy, 0.99, 0, WeatherKind.Clear)]   // no wet weight: it clears
    [InlineData(WeatherKind.Cloudy, 0.99, -3, WeatherKind.Clear)]  // negative wet counts as zero
    [InlineData(WeatherKind.Clear, 0.01, 1, WeatherKind.Cloudy)]   // clear's row holds only cloudy
    [InlineData(WeatherKind.Storm, 0.7, 0, WeatherKind.Cloudy)]    // storm with no wet weight
    public void AfterWalksTheRowOfWeights(WeatherKind now, double roll, double wet, WeatherKind next)
        => Assert.Equal(next, Weathers.After(now, roll, wet));

    [Fact]
    public void SpellsLastWithinTheirRangeAndThunderLags()
    {
        Assert.Equal(390, Weathers.Stay(WeatherKind.Rain, 0.5), 6);
        Assert.Equal(540, Weathers.Stay(WeatherKind.Rain, 2), 6);
        Assert.Equal(240, Weathers.Stay(WeatherKind.Rain, -1), 6);
        Assert.Equal(2f, Weathers.ThunderDelay(680), 4);
        Assert.Equal(0f, Weathers.ThunderDelay(-50));
        // The day splits into 42 minutes of light and 18 of night.
        Assert.Equal(42, Clock.DayMinutes * Clock.DayShare, 6);
    }

    [Fact]
    public void SkyMovesEachValueAtItsOwnRateWithoutOvershooting()
    {
        var sky = Sky.Of(Weathers.Of(WeatherKind.Clear));
        var storm = Sky.Of(Weathers.Of(WeatherKind.Storm));
        sky.Towards(storm, 0.1f);
        Assert.Equal(0.1f, sky.Rain, 5);
        Assert.Equal(0.36f, sky.Wind, 5);      // wind lags: 0.06 a call
        Assert.Equal(0.92f, sky.Sun, 5);       // falling values move too
        for (var i = 0; i < 50; i++) sky.Towards(storm, 0.1f);
        Assert.Equal((storm.Cloud, storm.Rain, storm.Dark, storm.Wind, storm.Sun), (sky.Cloud, sky.Rain, sky.Dark, sky.Wind, sky.Sun));
    }
}
