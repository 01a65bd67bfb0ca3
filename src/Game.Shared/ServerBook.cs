namespace Game.Shared;

using System.Text.Json;

/// <summary>The server book: every server your game knows, and where to keep it.</summary>
/// <remarks>
/// Open it once, see who is up and how full (<see cref="ServerBook.Ask"/> goes and reads each one),
/// and join the one you meant instead of remembering it.
///
/// Kept on the machine as one JSON file in a home directory that is found without being asked
/// (see <see cref="ServerBook.Home"/>). Move the whole folder with <c>SURVIVAL_HOME</c>.
/// </remarks>
public static class ServerBook
{
    /// <summary>
    /// Filled on the first read of Home and never looked up again, so a change to SURVIVAL_HOME
    /// after that is not seen.
    /// </summary>
    private static string _home;

    /// <summary>The directory the book lives in. Found the first time it is asked for.</summary>
    /// <remarks>
    /// <c>SURVIVAL_HOME</c> sets the exact directory. Otherwise it is a folder under the system's
    /// local application data, and if that cannot be written, a folder beside the program. If
    /// neither can be written, nothing is saved (see <see cref="CanSave"/>).
    /// </remarks>
    public static string Home => _home ??= FindHome();

    private static string FindHome()
    {
        // The override is taken as it is, with no write test, so CanSave stays true for it even if
        // that directory cannot be written.
        string over = System.Environment.GetEnvironmentVariable("SURVIVAL_HOME");
        if (over is { Length: > 0 }) return over;

        // Where the system keeps the data of programs for this user.
        string data = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), GameInfo.Folder);
        if (Writable(data)) return data;

        // No writable data directory: beside the program.
        string beside = System.IO.Path.Combine(System.AppContext.BaseDirectory, "UntitledSurvival-data");
        if (Writable(beside)) return beside;

        // This is the only place CanSave turns false, so it reads true until Home has been found
        // once. The data path is still returned so FilePath always has a value.
        CanSave = false;
        return data;
    }

    /// <summary>False when no home directory could be written to, so nothing will be saved.</summary>
    public static bool CanSave { get; private set; } = true;

    private static bool Writable(string dir)
    {
        try
        {
            System.IO.Directory.CreateDirectory(dir);
            // The process id in the name keeps two running copies from probing with the same file.
            string probe = System.IO.Path.Combine(dir,
                ".write-test-" + System.Environment.ProcessId);
            System.IO.File.WriteAllText(probe, "");
            System.IO.File.Delete(probe);
            return true;
        }
        catch (System.Exception) { return false; }
    }

    /// <summary>The book itself, on <c>servers.json</c>.</summary>
    public static string FilePath => System.IO.Path.Combine(Home, "servers.json");

    /// <summary>Every server you have saved, empty if there is no book yet or it cannot be read.</summary>
    public static List<ServerEntry> Load()
    {
        try
        {
            string path = FilePath;
            // A book that does not exist yet is an empty list, not an error.
            if (!System.IO.File.Exists(path)) return new List<ServerEntry>();
            var list = JsonSerializer.Deserialize<List<ServerEntry>>(
                System.IO.File.ReadAllText(path), Wire.Json) ?? new List<ServerEntry>();

            // Clean what was handed over: an address that cannot be read is dropped, and two
            // addresses that are the same server once written as it is, are one entry.
            var seen = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            var kept = new List<ServerEntry>();
            foreach (var e in list)
            {
                // An address Normalize turns to null is dropped. Of two entries that are the same
                // server, ignoring case, the first one kept wins.
                string site = ServerAddress.Normalize(e.Address);
                if (site == null || !seen.Add(site)) continue;
                // The stored address becomes the normalized one, because Add and Played match the
                // address as given, without normalizing it.
                e.Address = site;
                if (string.IsNullOrWhiteSpace(e.Name)) e.Name = ServerAddress.Display(site);
                kept.Add(e);
            }
            return kept;
        }
        catch (System.Exception) { return new List<ServerEntry>(); }
    }

    /// <summary>Write the book back, through a temp file that replaces it in one step.</summary>
    public static void Save(List<ServerEntry> list)
    {
        try
        {
            System.IO.Directory.CreateDirectory(Home);
            // The book is written to a temp file and then moved over the real one, so a write that
            // fails partway leaves the old book whole. Any failure is swallowed and the caller is
            // not told.
            string temp = FilePath + ".tmp";
            System.IO.File.WriteAllText(temp, JsonSerializer.Serialize(list, Pretty));
            System.IO.File.Move(temp, FilePath, overwrite: true);
        }
        catch (System.Exception) { }
    }

    /// <summary>
    /// This copies the shared options and adds indentation, so Wire.Json itself is left as it was.
    /// </summary>
    private static readonly JsonSerializerOptions Pretty =
        new(Wire.Json) { WriteIndented = true };

    /// <summary>Add a server, or hand back the one already there with this address.</summary>
    /// <remarks>
    /// The name is optional: without one, the entry is named after its address.
    /// </remarks>
    public static ServerEntry Add(List<ServerEntry> list, string url, string name = null)
    {
        // The url is compared as given, so it finds a loaded entry only when it is written in
        // normalized form.
        var old = list.Find(e =>
            string.Equals(e.Address, url, StringComparison.OrdinalIgnoreCase));
        if (old != null) return old;
        var made = new ServerEntry
        {
            Address = url,
            Name = string.IsNullOrWhiteSpace(name) ? ServerAddress.Display(url) : name.Trim(),
        };
        list.Add(made);
        return made;
    }

    /// <summary>Stamp the server with the time you last joined it, now.</summary>
    public static void Played(string url)
    {
        // This reads the book fresh from disk and writes it back. An unknown url writes nothing.
        var list = Load();
        var entry = list.Find(e =>
            string.Equals(e.Address, url, StringComparison.OrdinalIgnoreCase));
        if (entry == null) return;
        entry.Played = System.DateTime.UtcNow;
        Save(list);
    }

    /// <summary>Ask one server what it is called and how it is doing, with the clock it took.</summary>
    /// <remarks>
    /// A short wait, so a silent server does not hold every other answer back. <c>Up</c> is the
    /// difference between a server that had nothing to say and one that is not there at all.
    /// </remarks>
    public static async System.Threading.Tasks.Task<ServerStatus> Ask(string url,
        double seconds = 6)
    {
        var clock = System.Diagnostics.Stopwatch.StartNew();
        // An exception gives an empty status with no time recorded.
        try
        {
            var reply = await Link.Send(url, System.Net.Http.HttpMethod.Get,
                "/api/info", null, null, seconds);
            // A refused reply leaves Info null and Up false, but the time taken is still reported.
            var info = reply.Ok ? reply.Json<ServerInfo>() : null;
            return new ServerStatus
            {
                // A reply that did not parse is a stranger on the address, not a server of ours.
                Up = info?.Version != null,
                Info = info,
                Ms = (int)clock.ElapsedMilliseconds,
            };
        }
        catch (System.Exception) { return new ServerStatus(); }
    }
}
