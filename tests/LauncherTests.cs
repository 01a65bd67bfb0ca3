/*
 * Runs the real Launcher.dll as a child process with a fresh temporary home and checks what it
 * leaves behind: a window with its title, a screenshot, downloaded game files, a saved account,
 * and the command line of a started game. Start and TempHome are shared by every test. The
 * download tests first start a StandInRun over a folder from PublishedGame and hand its Api to the
 * launcher with --api. Each test calls NeedRaylib first, so machines where raylib cannot load skip
 * instead of failing.
 */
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
        // Both streams are redirected so the launcher's output does not mix into the test run.
        var psi = new ProcessStartInfo("dotnet") { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
        psi.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "Launcher.dll"));
        foreach (var a in args) psi.ArgumentList.Add(a);
        // Pointing SURVIVAL_HOME and HOME at the temporary folder keeps accounts, downloads and
        // screenshots out of the real user's home.
        psi.Environment["SURVIVAL_HOME"] = home;
        psi.Environment["HOME"] = home;
        var p = Process.Start(psi)!;
        // Reading both streams asynchronously keeps the redirected pipes from filling and stalling
        // the child.
        p.BeginOutputReadLine(); p.BeginErrorReadLine();
        return p;
    }

    internal static string TempHome()
    {
        // The "N" format gives 32 hex digits without hyphens, so each call gets its own folder.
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
            // Polls at most 60 times, 500 ms apart (about 30 seconds), and stops as soon as the
            // title shows up in the X window tree.
            for (var i = 0; i < 60 && !seen.Contains("Untitled Survival Launcher"); i++)
            {
                Thread.Sleep(500);
                // Checked on every round so a crash fails at once instead of waiting out the whole
                // loop.
                Assert.False(launcher.HasExited, "the launcher quit");
                var look = Process.Start(new ProcessStartInfo("xwininfo", "-root -tree") { RedirectStandardOutput = true })!;
                seen = look.StandardOutput.ReadToEnd();
                look.WaitForExit();
            }
            Assert.Contains("Untitled Survival Launcher", seen);
        }
        finally { launcher.Kill(true); }
    }

    /// <summary>Runs the launcher to its end (a --shot or --play run closes by itself).</summary>
    static void RunToEnd(string home, params string[] args)
    {
        using var launcher = Start(home, args);
        // On a timeout the whole process tree is killed so no launcher outlives the test.
        if (!launcher.WaitForExit(60_000)) { launcher.Kill(true); Assert.Fail("the launcher did not close"); }
        Assert.Equal(0, launcher.ExitCode);
    }

    /// <summary>A game to publish: a program that writes down how it was started, and two files beside it.</summary>
    static string PublishedGame()
    {
        var dir = TempHome();
        // The script writes three lines in a fixed order: its arguments, the session, and the
        // home. Play_starts_the_game_with_the_session reads them back by index.
        File.WriteAllText(Path.Combine(dir, "Survival.exe"),
            "#!/bin/sh\n{ echo \"$@\"; echo \"$SURVIVAL_SESSION\"; echo \"$SURVIVAL_HOME\"; } > \"$SURVIVAL_HOME/started.txt\"\n");
        Directory.CreateDirectory(Path.Combine(dir, "data"));
        File.WriteAllText(Path.Combine(dir, "data", "map.txt"), "hills");
        File.WriteAllText(Path.Combine(dir, "notes.txt"), "first version");
        return dir;
    }

    [SkippableFact]
    public void Signing_in_downloads_the_game_and_keeps_the_account()
    {
        NeedRaylib();
        var game = PublishedGame();
        using var stand = StandInRun.Start("--user", "ann:secret", "--game", game, "--version", "1.0");
        var home = TempHome();
        // The first run signs in with --auto and writes a screenshot. The checks that follow
        // expect version.txt to read the published version and every published file to be copied
        // byte for byte.
        RunToEnd(home, "--api", stand.Api, "--auto", "ann:secret", "--shot", Path.Combine(home, "shot.png"));
        Assert.True(new FileInfo(Path.Combine(home, "shot.png")).Length > 0);
        Assert.Equal("1.0", File.ReadAllText(Path.Combine(home, "game", "version.txt")));
        foreach (var f in new[] { "Survival.exe", "data/map.txt", "notes.txt" })
            Assert.Equal(File.ReadAllBytes(Path.Combine(game, f)), File.ReadAllBytes(Path.Combine(home, "game", f)));

        // The next start signs in from accounts.dat, and drops what is no longer published.
        File.Delete(Path.Combine(game, "notes.txt"));
        RunToEnd(home, "--api", stand.Api, "--shot", Path.Combine(home, "shot.png"));
        // notes.txt was removed from the published folder, so it must go. map.txt is still
        // published and must stay.
        Assert.False(File.Exists(Path.Combine(home, "game", "notes.txt")));
        Assert.True(File.Exists(Path.Combine(home, "game", "data", "map.txt")));
    }

    [SkippableFact]
    public void A_wrong_password_keeps_nothing()
    {
        NeedRaylib();
        using var stand = StandInRun.Start("--user", "ann:secret", "--game", PublishedGame(), "--version", "1.0");
        var home = TempHome();
        // The password does not match the one StandInRun was started with.
        RunToEnd(home, "--api", stand.Api, "--auto", "ann:wrong", "--shot", Path.Combine(home, "shot.png"));
        // The window still draws and saves its screenshot, but no account file or game folder may
        // appear.
        Assert.True(File.Exists(Path.Combine(home, "shot.png")));
        Assert.False(File.Exists(Path.Combine(home, "accounts.dat")));
        Assert.False(Directory.Exists(Path.Combine(home, "game")));
    }

    [SkippableFact]
    public void Play_starts_the_game_with_the_session()
    {
        NeedRaylib();
        using var stand = StandInRun.Start("--user", "ann:secret", "--game", PublishedGame(), "--version", "1.0");
        var home = TempHome();
        RunToEnd(home, "--api", stand.Api, "--auto", "ann:secret", "--play");
        var started = Path.Combine(home, "started.txt");
        // The game script runs on its own and may write started.txt after the launcher has exited,
        // so this waits up to 50 × 100 ms.
        for (var i = 0; i < 50 && !File.Exists(started); i++) Thread.Sleep(100);
        var said = File.ReadAllLines(started);
        // The launcher passes its own --api on to the game as the only arguments.
        Assert.Equal("--api " + stand.Api, said[0]);
        Assert.False(string.IsNullOrWhiteSpace(said[1]), "no session handed on");
        // The game must see the same SURVIVAL_HOME the launcher was given.
        Assert.Equal(home, said[2]);
    }
}
