using System.Numerics;
using System.Reflection;
using Game.Client;
using Game.Shared;
using Raylib_cs;
using static Raylib_cs.Raylib;

namespace Game.Survival;

// The game's start: says who is playing over a view of the water, and joins the server it was
// started onto. The launcher hands it --api, --join and the session in SURVIVAL_SESSION.
internal static class Program
{
    static int Main(string[] args)
    {
        string? server = null, join = null;
        for (int i = 0; i < args.Length; i++)
        {
            // A flag given last gets "" as its value; the i++ then just ends the loop.
            var next = i + 1 < args.Length ? args[i + 1] : "";
            switch (args[i])
            {
                case "--api": server = next; i++; break;
                // An address that can't be read joins nothing.
                case "--join": join = ServerAddress.Normalize(next); i++; break;
            }
        }

        var api = new Api(Central.Find(server, Assembly.GetExecutingAssembly()))
        {
            Token = Environment.GetEnvironmentVariable("SURVIVAL_SESSION"),
        };
        var me = api.Me();
        NetClient? net = null;
        var said = new List<string>();

        SetTraceLogLevel(TraceLogLevel.Warning);
        SetConfigFlags(ConfigFlags.Msaa4xHint | ConfigFlags.VSyncHint);
        InitWindow(1280, 720, GameInfo.Title);
        Brand.SetWindowIcon();
        SetTargetFPS(60);
        Ui.Init();
        Gfx.Init();

        // The horizon takes the fog colour Gfx.Init sets, so the far water fades into the sky.
        var sky = new Color(190, 228, 245, 255);
        var camera = new Camera3D(new Vector3(0, 6, 0), new Vector3(40, 2, 60), Vector3.UnitY, 60f, CameraProjection.Perspective);
        // Escape closes the window: it is raylib's exit key.
        while (!WindowShouldClose())
        {
            // The server is joined under the player's name once the session has said who that is.
            if (join is not null && net is null && me is { IsCompletedSuccessfully: true, Result.Name: { } name })
            {
                // A server joined for the first time goes into the book, so the launcher lists it.
                var book = ServerBook.Load();
                ServerBook.Add(book, join);
                ServerBook.Save(book);
                ServerBook.Played(join);
                net = new NetClient(join, api, name);
            }
            while (net is not null && net.Inbox.TryDequeue(out var m))
            {
                said.Add(m.Name is null ? m.Text ?? m.T : m.Name + ": " + m.Text);
                if (said.Count > 8) said.RemoveAt(0);
            }

            var who = !me.IsCompleted ? "Checking who is playing..."
                : me.IsCompletedSuccessfully && me.Result.Name is { } n ? "Playing as " + n
                : (me.IsCompletedSuccessfully ? me.Result.Error : null) ?? "Who is playing could not be checked.";
            var where = join is null ? "Not on a server."
                : net is null ? me.IsCompleted ? "Not joined." : "Joining " + ServerAddress.Display(join) + "..."
                : net.Closed is { } why ? "Disconnected: " + why
                : net.Open ? "Connected to " + ServerAddress.Display(join)
                : "Connecting to " + ServerAddress.Display(join) + "...";

            BeginDrawing();
            DrawRectangleGradientV(0, 0, GetScreenWidth(), GetScreenHeight(), new Color(92, 156, 212, 255), sky);
            BeginMode3D(camera);
            Gfx.DrawWater(camera.Position, 0f, (float)GetTime(), Gfx.Sun, sky, 1f);
            EndMode3D();
            var s = Ui.S;
            Ui.Text(Ui.Heavy, who, 24 * s, 20 * s, 26 * s, Ui.Ink);
            Ui.Text(Ui.Body, where, 24 * s, 54 * s, 18 * s, Ui.Ink);
            for (int i = 0; i < said.Count; i++)
                Ui.Text(Ui.Body, said[i], 24 * s, 96 * s + i * 22 * s, 16 * s, Ui.Ink);
            EndDrawing();
        }
        net?.Dispose();
        CloseWindow();
        return 0;
    }
}
