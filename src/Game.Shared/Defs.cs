using System.Numerics;

namespace Game.Shared;

/// <summary>
/// The catalogue of building pieces: what each one is called and made of, the station its recipe
/// needs, and the solid parts it stands in the world with.
/// </summary>
public static class Defs
{
    /// <summary>
    /// Entry i describes (Piece)i, so the rows must stay in the order of Piece. A wall-type piece
    /// comes as a wood_ and a stone_ row with the same shape and unit count; the other rows carry
    /// the wood and stone their recipe in Recipes takes. Nothing here may read Materials, Recipes
    /// or Items, which read this table while they load.
    /// </summary>
    public static readonly PieceDef[] Pieces =
    [
        W("floor", "Floor", PieceShape.Floor, 4),                                   // 0
        W("wall", "Wall", PieceShape.Wall, 6),
        W("doorway", "Doorway", PieceShape.Doorway, 6),
        W("fence", "Fence", PieceShape.Fence, 2),
        W("pillar", "Pillar", PieceShape.Pillar, 3),
        S("floor", "Floor", PieceShape.Floor, 4),                                   // 5
        S("wall", "Wall", PieceShape.Wall, 6),
        F("campfire", "Campfire", PieceShape.Campfire, 2, 0),
        F("chest", "Chest", PieceShape.Chest, 8, 0),
        F("claim_marker", "Claim Marker", PieceShape.Claim, 3, 6),
        S("doorway", "Doorway", PieceShape.Doorway, 6),                             // 10
        S("fence", "Fence", PieceShape.Fence, 2),
        S("pillar", "Pillar", PieceShape.Pillar, 3),
        W("low_wall", "Low Wall", PieceShape.LowWall, 3),
        S("low_wall", "Low Wall", PieceShape.LowWall, 3),
        W("window", "Window", PieceShape.Window, 8),                                // 15
        S("window", "Window", PieceShape.Window, 8),
        W("door", "Door", PieceShape.Door, 6),
        S("door", "Door", PieceShape.Door, 6),
        W("gate", "Gate", PieceShape.Gate, 1),
        S("gate", "Gate", PieceShape.Gate, 1),                                      // 20
        W("stairs", "Stairs", PieceShape.Stairs, 6),
        S("stairs", "Stairs", PieceShape.Stairs, 6),
        W("roof", "Roof", PieceShape.Roof, 4),
        S("roof", "Roof", PieceShape.Roof, 4),
        W("roof_corner", "Roof Corner", PieceShape.RoofCorner, 4),                  // 25
        S("roof_corner", "Roof Corner", PieceShape.RoofCorner, 4),
        W("roof_inner", "Inner Roof Corner", PieceShape.RoofInner, 4),
        S("roof_inner", "Inner Roof Corner", PieceShape.RoofInner, 4),
        W("diag_wall", "Diagonal Wall", PieceShape.Diagonal, 3),
        S("diag_wall", "Diagonal Wall", PieceShape.Diagonal, 3),                    // 30
        W("tri_floor", "Triangle Floor", PieceShape.Triangle, 2),
        S("tri_floor", "Triangle Floor", PieceShape.Triangle, 2),
        F("sign", "Sign", PieceShape.Sign, 2, 0),
        F("torch", "Torch", PieceShape.Torch, 1, 0),
        F("furnace", "Furnace", PieceShape.Furnace, 1, 8),                          // 35
        F("smelter", "Smelter", PieceShape.Smelter, 0, 4),
        F("solar_panel", "Solar Panel", PieceShape.Solar, 2, 0),
        F("conveyor_belt", "Conveyor Belt", PieceShape.Belt, 2, 0),
        F("wire", "Wire", PieceShape.Wire, 0, 0),
        W("ramp", "Ramp", PieceShape.Slope, 5),                                     // 40
        S("ramp", "Ramp", PieceShape.Slope, 5),
        W("low_ramp", "Low Ramp", PieceShape.LowSlope, 3),
        S("low_ramp", "Low Ramp", PieceShape.LowSlope, 3),
        W("flat_roof", "Flat Roof", PieceShape.Floor, 6, tiled: true),
        S("flat_roof", "Flat Roof", PieceShape.Floor, 6, tiled: true),              // 45
        W("tri_flat_roof", "Triangle Flat Roof", PieceShape.Triangle, 5, tiled: true),
        S("tri_flat_roof", "Triangle Flat Roof", PieceShape.Triangle, 5, tiled: true),
        W("double_door", "Double Door", PieceShape.DoubleDoor, 6),
        S("double_door", "Double Door", PieceShape.DoubleDoor, 6),
        F("workbench", "Workbench", PieceShape.Bench, 2, 0),                        // 50
        F("metal_workbench", "Metal Workbench", PieceShape.Bench, 4, 2),
        F("master_workbench", "Master Workbench", PieceShape.Bench, 0, 4),
        W("roller_door", "Roller Door", PieceShape.Roller, 6),
        S("roller_door", "Roller Door", PieceShape.Roller, 6),
        F("picture_frame", "Picture Frame", PieceShape.Frame, 0, 0),                // 55
        F("wood_pipe", "Wooden Pipe", PieceShape.Pipe, 5, 0),
        F("glass_pipe", "Glass Pipe", PieceShape.Pipe, 0, 0),
        F("heavy_wire", "Heavy Wire", PieceShape.Wire, 0, 0),
        F("water_tank", "Water Tank", PieceShape.Tank, 0, 0),
        F("hand_pump", "Hand Pump", PieceShape.HandPump, 2, 1),                     // 60
        F("electric_pump", "Electric Pump", PieceShape.Pump, 0, 2),
        F("sprinkler", "Sprinkler", PieceShape.Sprinkler, 0, 0),
        F("spout", "Spout", PieceShape.Spout, 2, 1),
        F("battery", "Battery", PieceShape.Battery, 0, 0),
        F("crop_plot", "Crop Plot", PieceShape.Plot, 3, 0),                         // 65
        F("still", "Still", PieceShape.Still, 0, 5),
        F("water_wheel", "Water Wheel", PieceShape.Wheel, 8, 0),
        F(Beds.Item, "Bed", PieceShape.Bed, 3, 0),
        W("foundation", "Foundation", PieceShape.Foundation, 9),
        S("foundation", "Foundation", PieceShape.Foundation, 9),                    // 70
    ];

    // The wood-look and stone-look rows of a wall-type piece, and a row of anything else.
    private static PieceDef W(string id, string name, PieceShape shape, int units, bool tiled = false)
        => new("wood_" + id, "Wooden " + name, shape, units, 0, false, tiled);
    private static PieceDef S(string id, string name, PieceShape shape, int units, bool tiled = false)
        => new("stone_" + id, "Stone " + name, shape, 0, units, true, tiled);
    private static PieceDef F(string id, string name, PieceShape shape, int wood, int stone)
        => new(id, name, shape, wood, stone, false);

    /// <summary>
    /// Read from the piece's first recipe in Recipes the first time it is asked for, and kept.
    /// Empty for an unknown piece or one without a recipe.
    /// </summary>
    private static (string Item, int Count)[][]? extra;

    /// <summary>
    /// What a piece's recipe takes besides wood and stone, as (item, count) pairs: the sticks in a
    /// door, the tawnite in a smelter. The counts are per craft, like Wood and Stone in Pieces.
    /// </summary>
    public static IReadOnlyList<(string Item, int Count)> ExtraCost(Piece p)
    {
        // Built lazily rather than with Pieces: Recipes reads Pieces while it loads.
        extra ??= Pieces.Select(d => Recipes.BuiltinFor(d.Id)?.Cost()
            .Where(c => c.Key is not ("wood" or "stone"))
            .Select(c => (c.Key, c.Value)).ToArray() ?? []).ToArray();
        return (uint)p < (uint)extra.Length ? extra[(int)p] : [];
    }

    /// <summary>1, 2 and 3 for the workbench, the metal and the master workbench; 0 for anything else.</summary>
    public static int BenchLevel(Piece p) => p switch
    {
        Piece.Workbench => 1,
        Piece.MetalWorkbench => 2,
        Piece.MasterWorkbench => 3,
        _ => 0,
    };

    /// <summary>
    /// The station a piece's recipe is made at, named as Recipes names it ("workbench",
    /// "workbench2", "workbench3"), or null for one made in the grid alone. Wall-type pieces are
    /// all null: Items.StationFor sends a three-wide layout to a workbench anyway.
    /// </summary>
    public static string? StationOf(Piece p) => p switch
    {
        Piece.Furnace or Piece.MetalWorkbench or Piece.Pipe or Piece.HandPump or Piece.Spout
            or Piece.CropPlot or Piece.Still or Piece.Bed => "workbench",
        Piece.Smelter or Piece.SolarPanel or Piece.Belt or Piece.Wire or Piece.MasterWorkbench
            or Piece.GlassPipe or Piece.WaterTank or Piece.Sprinkler or Piece.ElectricPump
            or Piece.WaterWheel => "workbench2",
        Piece.HeavyWire or Piece.Battery => "workbench3",
        _ => null,
    };

    /// <summary>
    /// Hit points of a piece that has no material tier (the furniture, machines and fittings), by
    /// its shape. A wall-type shape gets a wooden wall's 400, though Materials never asks for one.
    /// </summary>
    public static int PieceHp(Piece p) => (uint)p >= (uint)Pieces.Length ? 400 : Pieces[(int)p].Shape switch
    {
        PieceShape.Torch or PieceShape.Wire => 60,
        PieceShape.Frame or PieceShape.Sign or PieceShape.Spout => 100,
        PieceShape.Pipe or PieceShape.Sprinkler or PieceShape.Campfire => 150,
        PieceShape.Belt or PieceShape.Plot or PieceShape.Bed => 200,
        PieceShape.Solar or PieceShape.HandPump => 250,
        PieceShape.Chest or PieceShape.Still => 300,
        PieceShape.Bench or PieceShape.Pump or PieceShape.Battery or PieceShape.Wheel => 400,
        PieceShape.Tank => 500,
        PieceShape.Furnace => 600,
        PieceShape.Smelter => 800,
        PieceShape.Claim => 1000,
        _ => 400,
    };

    // --- Solid parts ------------------------------------------------------
    // A grid cell is Cell metres square and a level step is half a metre. Parts are written for a
    // piece in the cell from (0, 0) to (Cell, Cell), unturned: an edge piece stands on the z = 0
    // edge, a ramp rises towards +z, and a door swings into +z when open.

    private const float Cell = 2f, Storey = 3f, Thick = 0.2f, Slab = 0.2f, Leaf = 0.1f;

    // Six numbers a part, (x0, y0, z0, x1, y1, z1), one array per shape, shut and open.
    private static readonly float[][] Shut = Enum.GetValues<PieceShape>().Select(s => Local(s, false)).ToArray();
    private static readonly float[][] Opened = Enum.GetValues<PieceShape>().Select(s => Local(s, true)).ToArray();

    /// <summary>
    /// Writes the solid parts of a piece standing in grid cell (gx, gz) at y2 half metres, turned
    /// rot quarter turns about the cell's middle, and returns how many. Doors, gates, windows and
    /// roller doors stand differently when open. At most 8 parts; fewer when into is shorter.
    /// The order is fixed per shape: Items.PieceItem colours parts by their index.
    /// </summary>
    public static int Boxes(Piece p, int gx, int y2, int gz, int rot, Span<Box> into, bool open)
    {
        if ((uint)p >= (uint)Pieces.Length) return 0;
        float[] parts = (open ? Opened : Shut)[(int)Pieces[(int)p].Shape];
        int n = Math.Min(parts.Length / 6, into.Length);
        var at = new Vector3(gx * Cell, y2 * 0.5f, gz * Cell);
        // rot & 3 also keeps a negative turn in range: -1 is three quarter turns.
        int turns = rot & 3;
        for (int i = 0; i < n; i++)
        {
            var a = Turn(new Vector3(parts[6 * i], parts[6 * i + 1], parts[6 * i + 2]), turns);
            var b = Turn(new Vector3(parts[6 * i + 3], parts[6 * i + 4], parts[6 * i + 5]), turns);
            into[i] = new Box(Vector3.Min(a, b) + at, Vector3.Max(a, b) + at);
        }
        return n;
    }

    // One quarter turn about the cell's middle takes (x, z) to (z, Cell - x).
    private static Vector3 Turn(Vector3 v, int turns)
    {
        for (; turns > 0; turns--) v = new Vector3(v.Z, v.Y, Cell - v.X);
        return v;
    }

    /// <summary>The parts of a shape in the cell's own frame, before it is turned or moved.</summary>
    private static float[] Local(PieceShape s, bool open) => s switch
    {
        PieceShape.Floor => [0, 0, 0, Cell, Slab, Cell],
        PieceShape.Foundation => [0, 0, 0, Cell, 1, Cell],
        PieceShape.Wall => Edge(0, Cell, 0, Storey),
        PieceShape.LowWall => Edge(0, Cell, 0, Storey / 2),
        PieceShape.Pillar => [-0.15f, 0, -0.15f, 0.15f, Storey, 0.15f],
        // Two jambs and the lintel over a 0.8 m by 2.2 m gap; a door hangs its leaf in it.
        PieceShape.Doorway => [.. Edge(0, 0.6f, 0, Storey), .. Edge(1.4f, Cell, 0, Storey), .. Edge(0.6f, 1.4f, 2.2f, Storey)],
        PieceShape.Door => [.. Local(PieceShape.Doorway, open), .. Swing(0.6f, 1.4f, 0, 2.2f, false, open)],
        PieceShape.DoubleDoor => [.. Edge(0, 0.2f, 0, Storey), .. Edge(1.8f, Cell, 0, Storey), .. Edge(0.2f, 1.8f, 2.4f, Storey),
            .. Swing(0.2f, 1f, 0, 2.4f, false, open), .. Swing(1f, 1.8f, 0, 2.4f, true, open)],
        // Jamb, the housing the door rolls into, jamb, and the door itself while it is down.
        PieceShape.Roller => [.. Edge(0, 0.2f, 0, Storey), 0.2f, 2.5f, -0.2f, 1.8f, Storey, 0.2f, .. Edge(1.8f, Cell, 0, Storey),
            .. open ? Array.Empty<float>() : Edge(0.2f, 1.8f, 0, 2.5f, Leaf)],
        // Sill, head, the two sides, then the shutter.
        PieceShape.Window => [.. Edge(0, Cell, 0, 1), .. Edge(0, Cell, 2, Storey), .. Edge(0, 0.5f, 1, 2), .. Edge(1.5f, Cell, 1, 2),
            .. Swing(0.5f, 1.5f, 1, 2, false, open)],
        PieceShape.Fence => [.. Edge(0, 0.16f, 0, 1.2f), .. Edge(1.84f, Cell, 0, 1.2f),
            .. Edge(0.16f, 1.84f, 0.9f, 1.05f, Leaf), .. Edge(0.16f, 1.84f, 0.4f, 0.55f, Leaf)],
        PieceShape.Gate => [.. Edge(0, 0.15f, 0, 1.3f), .. Edge(1.85f, Cell, 0, 1.3f), .. Swing(0.15f, 1.85f, 0.2f, 1.1f, false, open)],
        // Steps a storey up: six half-metre steps for stairs, four slabs for a ramp, three for a low one.
        PieceShape.Stairs => Steps(6, Storey),
        PieceShape.Slope => Steps(4, Storey),
        PieceShape.LowSlope => Steps(3, Storey / 2),
        // A roof climbs 2 m over the cell in four thin slabs; a corner climbs from both outer
        // edges to a peak, an inner corner from one low point up to both far edges.
        PieceShape.Roof => Rings(i => [0, i, Cell, i + 0.5f]),
        PieceShape.RoofCorner => Rings(i => [i, i, Cell, Cell]),
        PieceShape.RoofInner => Rings(i => i == 0 ? [0, 0, 0.5f, 0.5f] : [0, i, i + 0.5f, i + 0.5f, i, 0, i + 0.5f, i]),
        PieceShape.Diagonal => Strips(i => [i, 0, i, i + 0.5f, Storey, i + 0.5f]),
        PieceShape.Triangle => Strips(i => [i, 0, i, Cell, Slab, i + 0.5f]),
        // Furniture and machines stand in the middle of the cell, facing -z.
        PieceShape.Campfire => [0.6f, 0, 0.6f, 1.4f, 0.15f, 1.4f, 0.7f, 0.1f, 0.95f, 1.3f, 0.3f, 1.05f, 0.95f, 0.1f, 0.7f, 1.05f, 0.3f, 1.3f],
        PieceShape.Chest => [0.5f, 0, 0.7f, 1.5f, 0.55f, 1.3f, 0.48f, 0.55f, 0.68f, 1.52f, 0.7f, 1.32f],
        // The stone base first, then the post and its flag.
        PieceShape.Claim => [0.7f, 0, 0.7f, 1.3f, 0.3f, 1.3f, 0.9f, 0.3f, 0.9f, 1.1f, 1.8f, 1.1f, 1.1f, 1.3f, 0.97f, 1.6f, 1.7f, 1.03f],
        // The post first, then the board.
        PieceShape.Sign => [0.95f, 0, 0.95f, 1.05f, 1.1f, 1.05f, 0.45f, 1f, 0.9f, 1.55f, 1.6f, 0.95f],
        PieceShape.Torch => [0.95f, 0, 0.95f, 1.05f, 0.8f, 1.05f, 0.92f, 0.8f, 0.92f, 1.08f, 0.95f, 1.08f],
        PieceShape.Furnace => [0.5f, 0, 0.5f, 1.5f, 1.2f, 1.5f, 0.85f, 1.2f, 0.85f, 1.15f, 1.8f, 1.15f],
        PieceShape.Smelter => [0.4f, 0, 0.4f, 1.6f, 1.4f, 1.6f, 0.6f, 1.4f, 0.6f, 1.4f, 1.7f, 1.4f],
        PieceShape.Solar => [0.9f, 0, 0.9f, 1.1f, 1f, 1.1f, 0.3f, 1f, 0.3f, 1.7f, 1.1f, 1.7f],
        PieceShape.Belt => [0, 0, 0.6f, Cell, 0.4f, 1.4f],
        PieceShape.Wire => [0, 0.9f, 0.97f, Cell, 0.96f, 1.03f],
        PieceShape.Pipe => [0, 0.4f, 0.92f, Cell, 0.56f, 1.08f],
        PieceShape.Bench => [0.3f, 0.8f, 0.6f, 1.7f, 0.95f, 1.4f, 0.35f, 0, 0.65f, 0.5f, 0.8f, 1.35f, 1.5f, 0, 0.65f, 1.65f, 0.8f, 1.35f],
        // Hung on the inner face of a wall on the cell's edge.
        PieceShape.Frame => [0.4f, 1f, Thick / 2, 1.6f, 1.9f, Thick / 2 + 0.06f],
        PieceShape.Tank => [0.3f, 0, 0.3f, 1.7f, 1.8f, 1.7f],
        PieceShape.HandPump => [0.8f, 0, 0.8f, 1.2f, 0.9f, 1.2f, 1.2f, 0.8f, 0.97f, 1.6f, 0.86f, 1.03f],
        PieceShape.Pump => [0.6f, 0, 0.6f, 1.4f, 0.8f, 1.4f, 0.75f, 0.8f, 0.75f, 1.25f, 1.1f, 1.25f],
        PieceShape.Sprinkler => [0.95f, 0, 0.95f, 1.05f, 0.6f, 1.05f, 0.85f, 0.6f, 0.85f, 1.15f, 0.7f, 1.15f],
        PieceShape.Spout => [0.9f, 0, 0.9f, 1.1f, 0.4f, 1.1f, 0.9f, 0.3f, 0.7f, 1.1f, 0.4f, 0.9f],
        PieceShape.Battery => [0.6f, 0, 0.7f, 1.4f, 0.9f, 1.3f],
        PieceShape.Plot => [0.1f, 0, 0.1f, 1.9f, 0.3f, 1.9f],
        PieceShape.Still => [0.6f, 0, 0.6f, 1.4f, 1f, 1.4f, 0.9f, 1f, 0.9f, 1.1f, 1.5f, 1.1f],
        // The wheel stands across x, its axle through the middle.
        PieceShape.Wheel => [0.9f, 0, 0.2f, 1.1f, 1.6f, 1.8f, 0.4f, 0.75f, 0.95f, 1.6f, 0.85f, 1.05f],
        PieceShape.Bed => [1 - Beds.Width / 2, 0, 1 - Beds.Length / 2, 1 + Beds.Width / 2, Beds.Top, 1 + Beds.Length / 2,
            1 - Beds.Width / 2, Beds.Top, 1 + Beds.Length / 2 - 0.1f, 1 + Beds.Width / 2, 1f, 1 + Beds.Length / 2],
        _ => [0, 0, 0, Cell, Storey, Cell],
    };

    // A slab along the z = 0 edge, from x0 to x1 and y0 to y1, thick either side of the edge.
    private static float[] Edge(float x0, float x1, float y0, float y1, float thick = Thick)
        => [x0, y0, -thick / 2, x1, y1, thick / 2];

    // A leaf across the gap from x0 to x1; open, it has swung a quarter turn into +z about its
    // hinge (the x0 side, or the x1 side for the right leaf of a pair).
    private static float[] Swing(float x0, float x1, float y0, float y1, bool right, bool open)
    {
        if (!open) return Edge(x0, x1, y0, y1, Leaf);
        float hinge = right ? x1 - Leaf : x0;
        return [hinge, y0, Thick / 2, hinge + Leaf, y1, Thick / 2 + (x1 - x0)];
    }

    // n full-width blocks climbing to height over the cell's depth.
    private static float[] Steps(int n, float height)
        => [.. Enumerable.Range(0, n).SelectMany(i => new[] { 0, 0, i * Cell / n, Cell, (i + 1) * height / n, (i + 1) * Cell / n })];

    // Four roof slabs, 0.25 m thick and half a metre higher each; each ring gives (x0, z0, x1, z1)
    // footprints for its height, one or two of them.
    private static float[] Rings(Func<float, float[]> ring)
        => [.. Enumerable.Range(0, 4).SelectMany(i => ring(i * 0.5f).Chunk(4)
            .SelectMany(f => new[] { f[0], i * 0.5f, f[1], f[2], i * 0.5f + 0.25f, f[3] }))];

    // Four parts, one per half metre along the cell's diagonal.
    private static float[] Strips(Func<float, float[]> strip)
        => [.. Enumerable.Range(0, 4).SelectMany(i => strip(i * 0.5f))];
}
