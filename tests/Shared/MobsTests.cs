using System.Numerics;
using Game.Shared;

namespace Game.Tests;

/// <summary>Where riders sit on a mount and what a swing at a mob can hit.</summary>
public class MobsTests
{
    // One box: top at 1, back at -1, front at 1.
    static MobType Authored(int seats, float scale = 0)
        => new() { Body = "horse", Seats = seats, Scale = scale, Boxes = [new ItemBox(0, 0.5f, 0, 1, 1, 2, 0)] };

    [Fact]
    public void RidersSitAlongAnAuthoredBodyFrontToBack()
    {
        Assert.Equal(new Vector3(0, 2, 1), Mobs.Seat(Authored(2, 2), 0));
        Assert.Equal(new Vector3(0, 2, -1), Mobs.Seat(Authored(2, 2), 1));
        Assert.Equal(new Vector3(0, 1, 0), Mobs.Seat(Authored(1), 0));
        Assert.Equal(new Vector3(0, 1, 0), Mobs.Seat(Authored(0), 0));   // no seats still sits one, unscaled
        // Turned a quarter, an offset straight ahead ends up along x.
        var turned = Mobs.SeatAt(Authored(2), 0, MathF.PI / 2);
        Assert.Equal(0.5f, turned.X, 5);
        Assert.Equal(1f, turned.Y, 5);
        Assert.Equal(0f, turned.Z, 5);
    }

    [Fact]
    public void BuiltInBodiesSeatByTheirOwnNumbers()
    {
        var boat = Mobs.Builtin.Single(m => m.Id == "boat");
        Assert.Equal(new Vector3(0, 0.34f, -0.62f), Mobs.Seat(boat, 0));
        Assert.Equal(new Vector3(0, 0.34f, 0.5f), Mobs.Seat(boat, 1));
        var other = Mobs.Seat(new MobType { Body = "bear" }, 1);
        Assert.Equal(1.5f * 0.95f, other.Y, 5);
        Assert.Equal(-0.6f, other.Z, 5);
    }

    [Fact]
    public void HitBoxesArePaddedClampedMergedAndCached()
    {
        var low = new MobType { Boxes = [new ItemBox(0, 0.02f, 0, 1, 0.04f, 1, 0)] };
        var box = Assert.Single(Mobs.Boxes(low));
        Assert.Equal(-0.54f, box.X0, 5);
        Assert.Equal(0.54f, box.X1, 5);
        Assert.Equal(0f, box.Y0);                       // padding stops at the ground
        Assert.Same(Mobs.Boxes(low), Mobs.Boxes(low));

        // Over 24 authored boxes become one box round them all.
        var many = new MobType { Boxes = Enumerable.Range(0, 25).Select(i => new ItemBox(i, 1, 0, 1, 1, 1, 0)).ToList() };
        var hull = Assert.Single(Mobs.Boxes(many));
        Assert.Equal(-0.54f, hull.X0, 4);
        Assert.Equal(24.54f, hull.X1, 4);

        Assert.Equal(2, Mobs.Boxes(new MobType { Body = "bear" }).Length);
        Assert.Equal(-0.23f, Mobs.Boxes(new MobType { Body = "dragon" })[0].X0);   // unknown bodies get the wolf's
    }
}
