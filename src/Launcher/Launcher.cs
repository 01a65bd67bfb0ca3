/*
 * Holds the launcher's saved data (servers, the accounts saved for each one, and legacy top-level
 * fields) plus a small native helper. UseOwnRaylib installs a resolver that supplies raylib from
 * an embedded copy when normal loading fails, and it affects only imports resolved after it is
 * set.
 */
using Raylib_cs;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Game.Launcher;

/// <summary>One account on a server.</summary>
public sealed class Account
{
    public string Name { get; set; } = "";
    public string Token { get; set; } = "";
}

/// <summary>A registered server and the accounts saved for that exact server.</summary>
public sealed class SavedServer
{
    public string Url { get; set; } = "";
    public List<Account> Accounts { get; set; } = [];
    public string? Current { get; set; }
}

public sealed class Store
{
    public List<SavedServer> Servers { get; set; } = [];
    /// <summary>
    /// Older files kept "Current" and "Accounts" at the top level, so these properties read those
    /// JSON keys.
    /// </summary>
    [JsonPropertyName("Current")] public string? OldCurrent { get; set; }
    [JsonPropertyName("Accounts")] public List<Account> OldAccounts { get; set; } = [];
}

internal static class Native
{
    [DllImport("user32.dll", CharSet = CharSet.Unicode)] static extern int MessageBoxW(nint owner, string text, string caption, uint type);
    public static void UseOwnRaylib(string folder) =>
        NativeLibrary.SetDllImportResolver(typeof(Raylib).Assembly, (name, assembly, path) =>
        {
            if (name != "raylib") return 0;
            // A raylib found by normal probing wins, so the embedded copy is only a fallback.
            if (NativeLibrary.TryLoad(name, assembly, path, out var already)) return already;
            using var resource = typeof(Native).Assembly.GetManifestResourceStream("raylib.dll");
            if (resource == null) return 0;
            // Putting the resource length in the name lets a differently sized embedded copy get
            // its own file.
            var file = Path.Combine(folder, "raylib-" + resource.Length + ".dll");
            try
            {
                if (!File.Exists(file) || new FileInfo(file).Length != resource.Length)
                {
                    Directory.CreateDirectory(folder);
                    // Writing under a per-process name and then moving it means two launchers
                    // never write the same file, and no half-written dll appears under the final
                    // name.
                    var part = file + "." + Environment.ProcessId;
                    using (var output = File.Create(part)) resource.CopyTo(output);
                    File.Move(part, file, true);
                }
                return NativeLibrary.Load(file);
            }
            catch (Exception problem)
            {
                Tell("The launcher could not get its graphics ready.", problem.Message);
                // Exit ends the process, so the return below only gives the lambda its required
                // value.
                Environment.Exit(1);
                return 0;
            }
        });
    /// <summary>
    /// 0x10 shows the error icon, and owner 0 gives the box no parent window.
    /// </summary>
    public static void Tell(string what, string more) => MessageBoxW(0, what + Environment.NewLine + Environment.NewLine + more, "Untitled Survival Launcher", 0x10);
}
