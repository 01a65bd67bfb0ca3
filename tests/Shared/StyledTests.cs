using Game.Shared;

namespace Game.Tests;

public class StyledTests
{
    [Fact]
    public void ParseDressesWordsAndTakesTheTagsOut()
    {
        var runs = Styled.Parse("Hi <red>you</red>!");
        Assert.Equal(["Hi ", "you", "!"], runs.Select(r => r.Text));
        Assert.Equal([0, 3, 6], runs.Select(r => r.At));
        Assert.True(runs[1].Style.HasColor);
        Assert.Equal(0xe5484du, runs[1].Style.Rgb);
        Assert.False(runs[2].Style.HasColor);
        Assert.Equal("Hi you!", Styled.Strip("Hi <red>you</red>!"));
    }

    [Theory]
    [InlineData("<redd>x", "<redd>x")]              // a colour the game does not know
    [InlineData("</reset>x", "</reset>x")]          // not a tag at all
    [InlineData("<red:1>x", "<red:1>x")]            // an argument on a name that takes none
    [InlineData("<gradient:red>x", "<gradient:red>x")] // one colour where two are needed
    [InlineData("a < b", "a < b")]
    [InlineData("<RED>x</Red><#f80>y</>", "xy")]    // names without regard to case, hex colours
    [InlineData("\\<red>x\\\\", "<red>x\\")]         // escapes
    [InlineData("<b>a\tb</b>", "ab")]               // control characters dropped
    [InlineData(null, "")]
    public void StripShowsWhatIsNotATagAsWords(string? text, string words) => Assert.Equal(words, Styled.Strip(text!));

    [Fact]
    public void ANamedCloseEndsLaterTagsAndResetEndsAll()
    {
        var runs = Styled.Parse("<red><b>x</red>y<wave>z<reset>w");
        Assert.Equal(["x", "y", "z", "w"], runs.Select(r => r.Text));
        Assert.True(runs[0].Style.HasColor && runs[0].Style.Bold);
        Assert.False(runs[1].Style.HasColor || runs[1].Style.Bold);
        Assert.True(runs[2].Style.Wave);
        Assert.False(runs[3].Style.Wave);
    }

    [Fact]
    public void AGradientReachesFromItsOpenToItsClose()
    {
        var g = Styled.Parse("ab<gradient:red:blue>cdefghi</gradient>j")[1].Style.Gradient;
        Assert.Equal((2, 7, 0xe5484du, 0x3e7be0u, false), (g.Start, g.Length, g.From, g.To, g.Moving));
        // Unclosed, it runs to the end of the words.
        var flow = Styled.Parse("<flow:red:#00f>abc")[0].Style.Gradient;
        Assert.Equal((3, 0x0000ffu, true), (flow.Length, flow.To, flow.Moving));
        // Closed while a colour is open inside it, it still ends at its own close.
        var runs = Styled.Parse("<gradient:red:blue>ab<red>cd</gradient>ef");
        Assert.Equal(4, runs[0].Style.Gradient.Length);
        Assert.Null(runs[2].Style.Gradient);
    }

    [Fact]
    public void FramesAnimateAndCountAsTheirLongestFrame()
    {
        var runs = Styled.Parse("x<red><frames:0.01>ab|<b>cdef</frames>y");
        var frames = runs[1];
        Assert.Equal(2, frames.Frames.Length);
        Assert.Equal(0.05f, frames.Seconds);
        // A frame's own style goes over the one around it.
        Assert.True(frames.Frames[1][0].Style.HasColor && frames.Frames[1][0].Style.Bold);
        Assert.Equal(5, runs[2].At);
        Assert.Equal("xaby", Styled.Strip("x<red><frames:0.01>ab|<b>cdef</frames>y"));
        Assert.Equal(64, Styled.Parse("<frames>" + string.Join("|", Enumerable.Range(0, 70)))[0].Frames.Length);
    }

    [Fact]
    public void EscapeGivesBackTheTextThroughStrip()
    {
        const string text = "a<red>b\\c";
        Assert.Equal("a\\<red>b\\\\c", Styled.Escape(text));
        Assert.Equal(text, Styled.Strip(Styled.Escape(text)));
        Assert.Equal("", Styled.Escape(null!));
    }

    [Fact]
    public void LimitCountsOnlyTheWordsAndKeepsEveryTag()
    {
        Assert.Equal("<red>hel</red>", Styled.Limit("<red>hello</red> world", 3));
        Assert.Equal("\\<a", Styled.Limit("\\<ab", 2));
        Assert.Equal("<frames>a|b</frames>", Styled.Limit("<frames>a|bc</frames>", 2)); // a bar between frames is no letter
        Assert.Equal("hel", Styled.Limit("hello", 3));
        Assert.Equal("", Styled.Limit(null!, 3));
    }

    [Fact]
    public void StillDropsMotionAndKeepsTheRest()
    {
        Assert.Equal("<red>x</red>", Styled.Still("<wave><red>x</red></wave>"));
        Assert.Equal("<gradient:red:blue>a</gradient>", Styled.Still("<flow:red:blue>a</flow>"));
        Assert.Equal("<b>ab</b>e", Styled.Still("<b><frames>ab|cd</frames></b>e"));
        // A named close pops what it opened, so a later </> closes the colour.
        Assert.Equal("<red>x</>y", Styled.Still("<red><wave>x</wave></>y"));
    }
}
