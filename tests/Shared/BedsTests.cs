/*
 * Checks how bed names are cleaned for storage and how times are shown as a clock.
 */
using Game.Shared;

namespace Game.Tests;

public class BedsTests
{
    [Fact]
    public void ANameIsStoredOnOneLineWithoutStyling()
    {
        Assert.Equal("Hello world", Beds.CleanName("Hello\nworld"));
        Assert.Equal("Hello world", Beds.CleanName(" <red>Hello</red>\nworld "));
        Assert.Equal("a b c", Beds.CleanName("a\\<b>c"));
        // A null name, or one with nothing left after removing tags, becomes Unnamed.
        Assert.Equal(Beds.Unnamed, Beds.CleanName(null!));
        Assert.Equal(Beds.Unnamed, Beds.CleanName("<b></b>"));
        // Cut to the length, then trimmed again.
        Assert.Equal(new string('x', 23), Beds.CleanName(new string('x', 23) + " yz"));
    }

    /// <summary>
    /// Times are rounded up to whole seconds. Under a minute they show as "n s", otherwise as
    /// minutes:seconds: 759.1 becomes 760, which is 12:40, and 3700 is shown as 61:40. Negative
    /// times show 0.
    /// </summary>
    [Theory]
    [InlineData(0.2, "1 s")]
    [InlineData(-3, "0 s")]
    [InlineData(59.5, "1:00")]
    [InlineData(759.1, "12:40")]
    [InlineData(3700, "61:40")]
    public void ClockRoundsUpAndNeverRollsIntoHours(double seconds, string text) => Assert.Equal(text, Beds.Clock(seconds));
}
