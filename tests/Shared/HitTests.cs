/*
 * Checks hit testing against a list of boxes placed at a position, turned by a yaw and scaled:
 * which part a ray meets first and at what distance, how far a point is from the boxes, where a
 * box's corners lie, and which shape each resource node uses.
 */
using System.Numerics;
using Game.Shared;

namespace Game.Tests;

public class HitTests
{
    [Fact]
    public void ARayMeetsTheNearestPartOfABody()
    {
        var pos = new Vector3(10, 0, 5);
        // The ray starts at head height 5 units in front of the player and travels along +Z,
        // meeting part 1 after 4.76.
        Assert.True(Hit.Ray(Hit.Player, pos, 0, 1, new Vector3(10, 1.7f, 0), Vector3.UnitZ, out var t, out var part));
        Assert.Equal((1, 4.76f), (part, MathF.Round(t, 3)));      // the head
        Assert.True(Hit.Ray(Hit.Player, pos, 0, 1, new Vector3(10, 1.43f, 0), Vector3.UnitZ, out t, out part));
        Assert.Equal((0, 4.74f), (part, MathF.Round(t, 3)));      // both overlap here; the torso is nearer
        // A ray pointing away misses, and the part comes back as -1.
        Assert.False(Hit.Ray(Hit.Player, pos, 0, 1, new Vector3(10, 1.7f, 0), -Vector3.UnitZ, out _, out part));
        Assert.Equal(-1, part);
        Assert.True(Hit.Ray(Hit.Player, pos, 0, 1, pos + Vector3.UnitY, Vector3.UnitX, out t, out _));
        Assert.Equal(0, t);                                         // from inside
        // On a tie the earlier box keeps the hit.
        var twice = new[] { new HitBox(-1, 1, -1, 1, -1, 1), new HitBox(-1, 1, -1, 1, -1, 1) };
        Assert.True(Hit.Ray(twice, Vector3.Zero, 0, 1, new Vector3(0, 0, -5), Vector3.UnitZ, out _, out part));
        Assert.Equal(0, part);
    }

    [Fact]
    public void TurnedAndScaledBoxesAreTestedAsTheyAreDrawn()
    {
        // A plank 4 wide along x and 0.2 thick along z.
        var plank = new[] { new HitBox(-2, 2, 0, 1, -0.1f, 0.1f) };
        var point = new Vector3(0, 0.5f, 1.5f);
        // The point sits 1.5 along z and the face is at 0.1, so the distance is 1.4.
        Assert.Equal(1.4f, Hit.Distance(plank, Vector3.Zero, 0, 1, point), 4);
        // After a quarter turn the plank lies along z, and the point falls inside it.
        Assert.Equal(0f, Hit.Distance(plank, Vector3.Zero, MathF.PI / 2, 1, point), 4);
        // Coming from z = 5, the ray meets the plank's end at z = 2 after 3.
        Assert.True(Hit.Ray(plank, Vector3.Zero, MathF.PI / 2, 1, new Vector3(0, 0.5f, 5), -Vector3.UnitZ, out var t, out _));
        Assert.Equal(3f, t, 4);
        // 0.5 outside in the model's units is a metre at scale 2; no scale counts as 1.
        var cube = new[] { new HitBox(-1, 1, 0, 1, -1, 1) };
        Assert.Equal(1f, Hit.Distance(cube, Vector3.Zero, 0, 2, new Vector3(3, 0.5f, 0)), 4);
        // A scale of -1 counts as 1: 3 − 1 = 2.
        Assert.Equal(2f, Hit.Distance(cube, Vector3.Zero, 0, -1, new Vector3(3, 0.5f, 0)), 4);
        // The wireframe's corners lie on the box that is tested.
        Span<Vector3> corners = stackalloc Vector3[8];
        var pos = new Vector3(4, 1, -2);
        // Corners writes a box's eight corners, placed, turned and scaled, into the span.
        Hit.Corners(plank[0], pos, 0.7f, 1.5f, corners);
        foreach (var c in corners) Assert.Equal(0f, Hit.Distance(plank, pos, 0.7f, 1.5f, c), 3);
    }

    [Fact]
    public void EachNodeHasItsShape()
    {
        // Tree variants 0 and 2 share one shape, every rock variant shares one, and each of the
        // three bush variants has its own.
        Assert.Same(Hit.Node(NodeKind.Tree, 0), Hit.Node(NodeKind.Tree, 2));
        Assert.NotSame(Hit.Node(NodeKind.Tree, 0), Hit.Node(NodeKind.Tree, 1));
        Assert.Same(Hit.Node(NodeKind.Rock, 0), Hit.Node(NodeKind.Rock, 5));
        Assert.Equal(3, new[] { 0, 1, 2 }.Select(v => Hit.Node(NodeKind.Bush, v)).Distinct().Count());
        Assert.NotSame(Hit.Node(NodeKind.Rock, 0), Hit.Node(NodeKind.Ore, 0));
    }
}
