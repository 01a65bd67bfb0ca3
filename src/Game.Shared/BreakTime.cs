namespace Game.Shared;

/// <summary>
/// How long taking one of your own pieces apart takes: a material's wall time scaled by the
/// piece's size, or a flat time for a piece without a material, shortened by the right tool.
/// </summary>
[Tunable("breaking", "Taking your own pieces down")]
public static class BreakTime
{
    /// <summary>Seconds to take down a piece, made of <paramref name="mat"/>, with a tool that gathers <paramref name="gathers"/>.</summary>
    public static float Seconds(Piece p, int mat, string gathers)
    {
        // The unsigned compare rejects negative and too-large values in one test. An unknown piece
        // takes 0 s.
        if ((uint)p >= (uint)Defs.Pieces.Length) return 0;
        var d = Defs.Pieces[(int)p];
        float time;
        string tool;
        var m = Materials.Def(p, mat);
        if (m is not null)
        {
            // A material column out of range uses the nearest end of Wall.
            int col = Math.Clamp(Materials.Of(p, mat), 0, Wall.Length - 1);
            // Example: 3 units give 0.5. With Wall[2] = 10 that is 5 s, or 3 s with the right
            // tool. Pieces of 7.2 or more units are capped at 1.2.
            float size = Math.Clamp(Materials.Units(p) / 6f, Math.Clamp(Smallest, 0.05f, 1f), 1.2f);
            time = Wall[col] * size;
            tool = m.Tool;
        }
        else
        {
            time = Fixture;
            // This uses the same stone-or-wood rule as Blasts.PieceShare, without the ore check.
            tool = d.StoneLook || d.Stone > d.Wood ? "stone" : "wood";
        }
        if (gathers == tool) time *= Math.Clamp(RightTool, 0.05f, 1f);
        // The result is held to 0–600 s, so a negative tuned Wall entry takes 0 s.
        return Math.Clamp(time, 0f, 600f);
    }

    /// <summary>Seconds for a wall of each material.</summary>
    public static float[] Wall = { 3, 6, 10, 14, 18 };

    /// <summary>What the right tool multiplies the time by.</summary>
    public static float RightTool = 0.6f;
    /// <summary>The least share of a wall's time a small piece takes.</summary>
    public static float Smallest = 0.4f;
    /// <summary>Seconds for a piece that has no material.</summary>
    public static float Fixture = 1.5f;
    public static float LetGo = 0.9f;
    public static float Slack = 0.2f;
}
