using System.Collections.Concurrent;
using System.Numerics;

namespace Game.Shared;

/// <summary>
/// Tunables for the flowing-water layers above <see cref="Hydrology"/>:
/// rivers, lakes, the things that carry what is afloat, and the water
/// works.  Shared so the builder quotes and the server run cannot drift.
/// </summary>
[Tunable("flow", "Flowing water and rivers")]
public static class FlowRules
{
    /// <summary>Metres per second of speed a river adds to its surface
    /// read — which is what carries things at all: a raft has no motor.</summary>
    public static float RiverSpeed = 1.0f;

    /// <summary>Metres per second the current adds to a swimmer already
    /// in it — slower than a raft meets it, because he has his own
    /// strokes to set against it.</summary>
    public static float CarrySwimmer = 0.75f;

    /// <summary>…and to a boat under way.</summary>
    public static float CarryBoat = 0.6f;

    /// <summary>…and to anything else afloat.</summary>
    public static float CarryThing = 0.6f;

    /// <summary>Litres one block's worth of a lake comes to — what a hole
    /// dug into a lake carries away, and what the pool's volume charges
    /// the works up by.</summary>
    public static float LitresPerCube = 25f;

    /// <summary>Cubes per second a lake refills from its spring.</summary>
    public static float LakeSpring = 0.0015f;

    /// <summary>…and from the rain itself, while it rains.</summary>
    public static float LakeRain = 0.02f;

    /// <summary>How little a lake ever drains away to.</summary>
    public static float LakeMinFill = 0f;

    //  Soak — water in the ground makes a plot work, so a dry spell dies
    //  before a hard rain does.

    /// <summary>Soak a dry plot gains a second.</summary>
    public static float SoakPerSecond = 0.004f;

    /// <summary>…below this much standing water.</summary>
    public static float SoakBelow = 0.12f;

    /// <summary>Soak a plot gains a second for each m³ of standing water
    /// resting on it or in a neighbour cell, on top of
    /// <see cref="SoakPerSecond"/>.  Very slow, so neither a small pool
    /// nor a whole river keeps a plot wet much past its plain share.</summary>
    public static float PoolSoakPerSecond = 0.0004f;

    //  The waterworks — what water does underground and above it.

    /// <summary>Watts a waterwheel turns out at full speed.</summary>
    public static float WheelWatts = 6f;

    /// <summary>…and the most a wheel will pay, however hard the water comes.</summary>
    public static float WheelMax = 18f;

    /// <summary>Cubes per second a stream needs before a waterwheel turns.</summary>
    public static float WheelMinFlow = 0.3f;

    /// <summary>Watts a waterwheel's stopcock (its spout) draws on the
    /// same battery.</summary>
    public static float WheelSpoutWatts = 3f;
}
