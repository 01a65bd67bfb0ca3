using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Security.Cryptography;
using Game.Shared;

namespace Game.Launcher;

/// Keeps the downloaded game current: compares the installed version with what the server offers, and fetches only what changed.
public sealed class Updater(string server, string gameDir, Func<string> session)
{
    long done, total;
    int running;
    volatile bool cancelled;

    public volatile Phase Phase;
    /// Set when an update request is refused, so the caller stops trying until the player signs in again.
    public volatile bool Refused;
    public volatile string Status = "Log in to download the game and play.";
    /// The version the server is currently offering.
    public volatile string Latest = "";

    /// <summary>
    /// Downloads add to done from several threads, so it is read atomically and clamped. For
    /// example, 25 of 100 bytes gives 0.25, and an overshoot of 150 of 100 still shows 1.
    /// </summary>
    public float Progress => total > 0 ? Math.Clamp((float)Interlocked.Read(ref done) / total, 0, 1) : 0;
    public string Installed => File.Exists(VersionFile) ? File.ReadAllText(VersionFile).Trim() : "";
    public string GameExe => Path.Combine(gameDir, "Survival.exe");
    string VersionFile => Path.Combine(gameDir, "version.txt");
    string ListFile => Path.Combine(gameDir, "files.txt");

    /// Waits for the player to sign in and shows why, unless a download or restart is already under way.
    public void Wait(string status)
    {
        if (Phase == Phase.Downloading || Phase == Phase.Restarting)
        {
            return;
        }

        Phase = Phase.Waiting;
        Status = status;
    }

    public void Start()
    {
        // Only one run at a time: a second Start while one is in flight does nothing, and the
        // finally block in the task clears the flag even when Run throws.
        if (Interlocked.Exchange(ref running, 1) == 1)
        {
            return;
        }

        Phase = Phase.Checking;
        Status = "Checking for updates...";
        _ = Task.Run(async () => { try { await Run(); } finally { Volatile.Write(ref running, 0); } });
    }

    /// Stops a run that has not finished yet, so the launcher can close cleanly.
    public void Cancel() => cancelled = true;

    static string Hash(string file)
    {
        using var src = File.OpenRead(file);
        return Convert.ToHexString(SHA256.HashData(src));
    }

    /// A published path may only name files beneath its own folder.
    static bool Safe(string path) => path.Length > 0 && !path.Contains("..") && !path.Contains(':') && path[0] != '/' && path[0] != '\\';

    /// Encodes each folder and file name separately, so the slashes keep their meaning.
    static string Url(string path) => string.Join('/', path.Replace('\\', '/').Split('/').Select(Uri.EscapeDataString));

    async Task Fetch(string path, string dest, UpdateFile f)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(dest)!);
        // The download lands in a side file, so a broken or partial transfer never leaves a
        // truncated file at dest.
        string part = dest + ".part";

        await using (var fs = File.Create(part))
        {
            var reply = await Link.Send(server, HttpMethod.Get, path, session(), null, fs, n => Interlocked.Add(ref done, n));
            // Refused is set before the throw, so the caller learns of the expired sign-in even
            // though this file fails.
            if (reply.Status == 401) { Refused = true; }
            if (!reply.Ok) { throw new InvalidDataException($"{f.Path} could not be downloaded ({reply.Status})."); }
        }

        // ToHexString yields uppercase, so the published hash may be in either case.
        if (!Hash(part).Equals(f.Sha256, StringComparison.OrdinalIgnoreCase))
        {
            File.Delete(part);
            throw new InvalidDataException($"{f.Path} did not arrive intact.");
        }

        // Only a verified file ever replaces the one a player can launch.
        File.Move(part, dest, overwrite: true);
    }

    async Task Run()
    {
        bool have = File.Exists(GameExe);
        UpdateManifest? m;
        try
        {
            string s = session();
            if (s == null || s.Length <= 0) { Wait("Log in to download the game and play."); return; }

            var reply = await Link.Send(server, HttpMethod.Get, "/api/update", s, null, 30);
            if (reply.Status == 401) { Refused = true; Wait("Your sign-in has ended. Log in again."); return; }
            if (reply.Status == 404)
            {
                // Nothing published yet. A finished launch is still fine to start.
                Phase = have ? Phase.Ready : Phase.NoBuild;
                Status = have ? "Ready to play." : "The game has not been published yet. Check back soon.";
                return;
            }
            if (!reply.Ok) { throw new InvalidDataException($"The server answered {reply.Status}."); }

            m = reply.Json<UpdateManifest>();
            // Every published path is checked before any is combined with gameDir, so one bad
            // entry rejects the whole list.
            if (m == null || m.Files.Count == 0 || m.Files.Any(f => !Safe(f.Path))) { throw new InvalidDataException("The update list is not valid."); }
        }
        catch (Exception e) when (e is HttpRequestException or TaskCanceledException)
        {
            // The list itself could not be fetched: the network stopped, which is different from the server refusing this player.
            Phase = Phase.Offline;
            Status = "Can't reach the game's update service. Check your connection and try again.";
            return;
        }
        catch (Exception e)
        {
            Phase = Phase.Failed;
            Status = e.Message;
            return;
        }

        if (cancelled) { return; }

        try
        {
            Latest = m.Version;
            if (await UpdateSelf(m)) { return; } // Replacing itself, so nothing further may touch its own files.

            // same is true only after a previous run wrote this version at the end, so a cancelled
            // or failed run forces full hashing next time.
            bool same = Installed == m.Version;
            var need = new List<UpdateFile>();
            foreach (var f in m.Files)
            {
                string p = Path.Combine(gameDir, f.Path);
                var info = new FileInfo(p);
                // Once this version has finished downloading, just the size is checked: hashing the whole game every launch is what makes an update feel slow.
                if (!info.Exists || info.Length != f.Size || (!same && !Hash(p).Equals(f.Sha256, StringComparison.OrdinalIgnoreCase)))
                {
                    need.Add(f);
                }
            }

            if (need.Count > 0)
            {
                // total covers only the files still needed. For example, files of 10 and 30 bytes
                // give 40.
                total = need.Sum(f => f.Size);
                done = 0;
                Phase = Phase.Downloading;

                int finished = 0;
                Status = $"Downloading {m.Version}  -  {need.Count} file{(need.Count == 1 ? "" : "s")}";

                // At most four files download at once. The first failure ends the loop and reaches
                // the outer catch, so the list and version files are not written.
                await Parallel.ForEachAsync(need, new ParallelOptions { MaxDegreeOfParallelism = 4 }, async (f, _) =>
                {
                    // Cancelling skips files not yet started, while transfers already under way
                    // still finish.
                    if (cancelled) { return; }
                    await Fetch("/dl/game/" + Url(f.Path), Path.Combine(gameDir, f.Path), f);
                    Status = $"Downloading {m.Version}  -  {Interlocked.Increment(ref finished)} of {need.Count} files";
                });
            }

            if (cancelled) { return; }

            // Drop anything the new version no longer ships, then record what is there now.
            if (File.Exists(ListFile))
            {
                var keep = new HashSet<string>(m.Files.Select(f => f.Path.Replace('\\', '/')), StringComparer.OrdinalIgnoreCase);
                foreach (string? line in File.ReadAllLines(ListFile))
                {
                    // The saved list is read back from disk, so each line is checked again before
                    // anything is deleted.
                    if (Safe(line) && !keep.Contains(line) && File.Exists(Path.Combine(gameDir, line)))
                    {
                        File.Delete(Path.Combine(gameDir, line));
                    }
                }
            }

            Directory.CreateDirectory(gameDir);
            File.WriteAllLines(ListFile, m.Files.Select(f => f.Path.Replace('\\', '/')));
            // The version is written last, so an interruption before this point leaves the old
            // version and makes the next run hash again.
            File.WriteAllText(VersionFile, m.Version);

            Phase = Phase.Ready;
            Status = need.Count > 0 ? $"Updated to {m.Version}. Ready to play." : "Up to date. Ready to play.";
        }
        catch (Exception e) { Phase = Phase.Failed; Status = "Update failed: " + e.Message; }
    }

    /// Replaces the launcher with a newer published copy and starts it. Updating the game while the launcher is running works, but the launcher itself is in use, so it must be set aside and replaced first; the running copy can be renamed but not overwritten, which is what makes this safe.
    async Task<bool> UpdateSelf(UpdateManifest m)
    {
        if (m.Launcher == null || !Safe(m.Launcher.Path)) { return false; }

        // The game and the launcher move independently, so a published launcher is taken only when it is actually newer than this copy.
        if (!Version.TryParse(m.LauncherVersion, out var offered) || !Version.TryParse("0.5.0", out var have) || offered <= have)
        {
            return false;
        }

        string? exe = Environment.ProcessPath;
        if (exe == null || !Path.GetFileName(exe).Contains("Launcher", StringComparison.OrdinalIgnoreCase)) { return false; }

        Status = "Updating the launcher...";
        Phase = Phase.Downloading;
        total = m.Launcher.Size;
        done = 0;

        string fresh = exe + ".new";
        string old = exe + ".old";
        await Fetch("/dl/" + Url(m.Launcher.Path), fresh, m.Launcher);

        // File.Move fails when the target exists, so a leftover copy from an earlier self-update
        // is cleared first.
        if (File.Exists(old)) { File.Delete(old); }
        File.Move(exe, old);
        File.Move(fresh, exe);
        if (!OperatingSystem.IsWindows()) File.SetUnixFileMode(exe, File.GetUnixFileMode(exe) | UnixFileMode.UserExecute);
        Process.Start(new ProcessStartInfo(exe) { UseShellExecute = false });
        Phase = Phase.Restarting;
        Status = "Restarting the launcher...";
        return true;
    }
}
