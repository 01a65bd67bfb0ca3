using System.Diagnostics;
using System.Numerics;
using System.Text.Json;
using Game.Client;
using Game.Shared;
using Raylib_cs;

namespace Game.Tests;

/// <summary>The game's start, Gfx's shaders and Ui's keycaps, under xvfb-run.</summary>
public class GameTests
{
    [SkippableFact]
    public void Started_as_the_launcher_starts_it_it_joins_the_server()
    {
        LauncherTests.NeedRaylib();
        using var standIn = StandInRun.Start("--user", "ann:pw");
        var psi = new ProcessStartInfo("dotnet") { UseShellExecute = false };
        psi.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "Survival.dll"));
        foreach (var a in new[] { "--api", standIn.Api, "--join", standIn.Game })
            psi.ArgumentList.Add(a);
        psi.Environment["SURVIVAL_SESSION"] = new Api(standIn.Api).Login("ann", "pw").Result.Token;
        var home = LauncherTests.TempHome();
        psi.Environment["SURVIVAL_HOME"] = home;
        using var game = Process.Start(psi)!;
        try
        {
            var online = 0;
            for (var i = 0; i < 60 && online != 1; i++)
            {
                Thread.Sleep(500);
                Assert.False(game.HasExited, "the game quit");
                online = ServerBook.Ask(standIn.Api).Result.Info?.Online ?? 0;
            }
            Assert.Equal(1, online);
            // The joined server is in the book, stamped played, for the launcher to list.
            var book = JsonSerializer.Deserialize<List<ServerEntry>>(File.ReadAllText(Path.Combine(home, "servers.json")), Wire.Json)!;
            Assert.Contains(book, e => e.Address == standIn.Game && e.Played is not null);
        }
        finally { game.Kill(true); }
    }

    [SkippableFact]
    public void Gfx_Init_compiles_both_shaders_with_every_uniform_it_sets()
    {
        LauncherTests.NeedRaylib();
        Raylib.SetConfigFlags(ConfigFlags.HiddenWindow);
        Raylib.InitWindow(64, 64, "gfx");
        try
        {
            Gfx.Init();
            foreach (var (shader, names) in new[] {
                (Gfx.Shader, "fogColor fogNear fogFar light origin wind lamps lampCount lampGlow caveMesh sight"),
                (Gfx.WaterShader, "fogColor fogNear fogFar light origin time eye sun sky day lamps lampCount lampGlow") })
            {
                // raylib hands back its default shader when one does not compile.
                Assert.NotEqual(Rlgl.GetShaderIdDefault(), shader.Id);
                // GetShaderLocation gives -1 for a uniform the shader lacks or that the GLSL
                // compiler dropped as unused, so each name listed must be declared and used.
                foreach (var name in names.Split(' '))
                    Assert.True(Raylib.GetShaderLocation(shader, name) >= 0, name);
            }
            // Whatever the origin, a lamp lifts the shapes and the water at the same drawn place.
            Gfx.SetOrigin(new Vector3(1000, 0, -500));
            Gfx.SetAtmosphere(Color.Black, 120f, 300f, new Vector3(0.2f));
            var camera = new Camera3D(new Vector3(0, 3, 0), new Vector3(0, 0, -6), Vector3.UnitY, 60f, CameraProjection.Perspective);
            // Draws one frame lit by a single lamp and returns the red channel of the centre pixel
            // (32, 32). DrawRenderBatchActive flushes the batched geometry, so the screen is read
            // before EndDrawing swaps the buffers.
            byte Red(float glow, Action draw)
            {
                Gfx.SetLamps(new[] { new Vector4(0, 1, -6, 4) }, glow);
                Raylib.BeginDrawing();
                Raylib.ClearBackground(Color.Black);
                Raylib.BeginMode3D(camera);
                draw();
                Raylib.EndMode3D();
                Rlgl.DrawRenderBatchActive();
                var shot = Raylib.LoadImageFromScreen();
                var red = Raylib.GetImageColor(shot, 32, 32).R;
                Raylib.UnloadImage(shot);
                Raylib.EndDrawing();
                return red;
            }
            Action shapes = () => { Raylib.BeginShaderMode(Gfx.Shader); Gfx.BoxAA(new Vector3(-2, -1, -8), new Vector3(2, 0, -4), Color.Gray); Raylib.EndShaderMode(); };
            Action water = () => Gfx.DrawWater(camera.Position, 0f, 0f, Gfx.Sun, Color.Black, 0f);
            // Only the glow changes between the two frames, with the same scene, camera and
            // origin, so a brighter red can come only from the lamp.
            Assert.True(Red(1f, shapes) > Red(0f, shapes), "shapes");
            Assert.True(Red(1f, water) > Red(0f, water), "water");
        }
        finally { Raylib.CloseWindow(); }
    }

    [SkippableFact]
    public void A_click_binding_is_its_key_then_a_mouse_cap()
    {
        LauncherTests.NeedRaylib();
        Raylib.SetConfigFlags(ConfigFlags.HiddenWindow);
        Raylib.InitWindow(64, 64, "ui");
        try
        {
            Ui.Init();
            // The mouse cap is 1.2 sizes wide; a key before it adds its own cap and a 0.4 gap.
            Assert.Equal(24f, Ui.KeycapWidth("L-CLICK", 20));
            Assert.Equal(Ui.KeycapWidth("E", 20) + 8 + 24, Ui.KeycapWidth("E L-CLICK", 20), 3);
        }
        finally { Raylib.CloseWindow(); }
    }
}
