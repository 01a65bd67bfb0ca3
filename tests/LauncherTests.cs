using System.Diagnostics;
using System.Runtime.InteropServices;

namespace Game.Tests;

/// <summary>The launcher program itself, started as its users start it, under xvfb-run.</summary>
public class LauncherTests
{
    /// <summary>Skips where no raylib loads for this machine; everywhere else a window is wanted.</summary>
    internal static void NeedRaylib() =>
        Skip.IfNot(NativeLibrary.TryLoad("raylib", typeof(Raylib_cs.Raylib).Assembly, null, out _), "no raylib loads on this machine");

    /// <summary>Starts Launcher.dll from the tests' folder with its own SURVIVAL_HOME.</summary>
    internal static Process Start(string home, params string[] args)
    {
        var psi = new ProcessStartInfo("dotnet") { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
        psi.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "Launcher.dll"));
        foreach (var a in args) psi.ArgumentList.Add(a);
        psi.Environment["SURVIVAL_HOME"] = home;
        psi.Environment["HOME"] = home;
        var p = Process.Start(psi)!;
        p.BeginOutputReadLine(); p.BeginErrorReadLine();
        return p;
    }

    internal static string TempHome()
    {
        var dir = Path.Combine(Path.GetTempPath(), "launcher-test-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        return dir;
    }

    [SkippableFact]
    public void Its_window_opens()
    {
        NeedRaylib();
        using var launcher = Start(TempHome(), "--api", "http://127.0.0.1:9");
        try
        {
            var seen = "";
            for (var i = 0; i < 60 && !seen.Contains("Untitled Survival Launcher"); i++)
            {
                Thread.Sleep(500);
                Assert.False(launcher.HasExited, "the launcher quit");
                var look = Process.Start(new ProcessStartInfo("xwininfo", "-root -tree") { RedirectStandardOutput = true })!;
                seen = look.StandardOutput.ReadToEnd();
                look.WaitForExit();
            }
            Assert.Contains("Untitled Survival Launcher", seen);
        }
        finally { launcher.Kill(true); }
    }
}
