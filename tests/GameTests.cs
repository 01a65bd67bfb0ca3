using System.Diagnostics;
using Game.Client;
using Game.Shared;
using Raylib_cs;

namespace Game.Tests;

/// <summary>The game's start and Gfx's shaders, under xvfb-run.</summary>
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
        psi.Environment["SURVIVAL_HOME"] = LauncherTests.TempHome();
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
                foreach (var name in names.Split(' '))
                    Assert.True(Raylib.GetShaderLocation(shader, name) >= 0, name);
            }
        }
        finally { Raylib.CloseWindow(); }
    }
}
