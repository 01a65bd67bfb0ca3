/*
 * Checks that Avatar.Clamp pulls out-of-range indices back into their lists, and that the default
 * avatar comes through Clamp with known values.
 */
using Game.Shared;

namespace Game.Tests;

public class AvatarTests
{
    [Fact]
    public void ClampPullsEveryIndexIntoItsList()
    {
        var a = new Avatar { Skin = -3, Hair = 99, HairColor = 99, Top = -1, Bottom = 50, Hat = 9, Height = -2, Body = 5 };
        a.Clamp();
        // Negative indices go to 0 and large ones to the top of their lists, so Hair tops out at 7
        // and Bottom at 11.
        Assert.Equal((0, 7, 9, 0, 11, 3, 0, 1), (a.Skin, a.Hair, a.HairColor, a.Top, a.Bottom, a.Hat, a.Height, a.Body));
        // The counts Clamp uses are the lengths of the name lists.
        Assert.Equal((Avatar.HairStyles, Avatar.Bodies, Avatar.Hats, Avatar.Heights),
            (Avatar.HairNames.Length, Avatar.BodyNames.Length, Avatar.HatNames.Length, Avatar.HeightNames.Length));
        var d = Avatar.Default();
        d.Clamp();
        Assert.Equal((1, 1, 1, 0, 6, 0, 2, 0), (d.Skin, d.Hair, d.HairColor, d.Top, d.Bottom, d.Hat, d.Height, d.Body));
    }
}
