using System.Diagnostics;
using System.Net.Http.Json;
using System.Numerics;
using System.Reflection;
using System.Text.Json;
using Game.Client;
using Game.Shared;
using Raylib_cs;
using static Raylib_cs.Raylib;

namespace Game.Launcher;

// The launcher: signs the player in, keeps the game up to date, shows the
// news and the recent servers, and starts the game.
internal static class Program
    {
        static readonly Color Night = new(34, 48, 42, 255);

        // Where the launcher keeps its accounts and the game.
        static readonly string Root = ServerBook.Home;

        /// <summary>
        /// This exact text is also the marker for "no answer". RefreshMe compares the error to it
        /// by value to decide whether to keep the account. Changing it in one place only, or a
        /// server error that happens to read the same, changes what is kept.
        /// </summary>
        const string Unreachable = "Can't reach the game's sign-in. Check your connection.";

        /// <summary>
        /// These are written by background tasks and read every frame.
        /// </summary>
        static volatile List<NewsItem>? _news;
        /// <summary>
        /// Empty means no player count is shown.
        /// </summary>
        static volatile string _online = "";
        static volatile bool _newsFailed, _quit;
        static volatile AuthResponse? _me;
        /// <summary>
        /// What a background task leaves for the main thread, which runs it at the start of the
        /// next frame, so the accounts it draws are never changed under it.
        /// </summary>
        static readonly System.Collections.Concurrent.ConcurrentQueue<Action> _onMain = new();

        // Login screen state.
        static string _user = "", _pass = "";
        static bool _switching, _adding;
        static string? _error;
        static Task<AuthResponse>? _pending;

        // The game's address (its API), and the account system's address derived from it.
        static string _home = "",
                      _auth = "";
        // When set, the launch button is unavailable for this reason. The game
        // must never start when the launcher has just failed to reach the
        // server; the player needs to know why.
        static volatile string? _noCheck;
        static int _checkGeneration;    // a generation number, so an old check cannot win
        static Updater _updater = null!;

        // News scrolling.
        static float _scroll, _newsHeight;

        // When the page first had nothing left to wait for.
        static double _settledAt = -1;

        // Accounts are kept per server, and the page shows the chosen one's.
        static Store _store = new();
        /// <summary>
        /// Reading this is not free of side effects: a missing entry for this server is created and
        /// added to the store. It reaches the file only on the next SaveStore.
        /// </summary>
        static SavedServer Here
        {
            get
            {
                var here = _store.Servers.Find(v => v.Url == _home);
                if (here is null)
                {
                    here = new SavedServer { Url = _home };
                    _store.Servers.Add(here);
                }
                return here;
            }
        }
        /// <summary>
        /// Null when nothing is chosen or the chosen name is no longer saved. The match is
        /// case-sensitive, unlike the replacement in FinishLogin.
        /// </summary>
        static Account? Current => Here.Accounts.Find(a => a.Name == Here.Current);
        static bool ShowLogin => Current is null || _adding;

        static string StoreFile => Path.Combine(Root, "accounts.dat");

        static void LoadStore()
        {
            try
            {
                var raw = File.ReadAllBytes(StoreFile);
                // Encrypted for this Windows account only, so another account on
                // a shared computer cannot read the tokens.
                var json = System.Security.Cryptography.ProtectedData.Unprotect(raw, null, System.Security.Cryptography.DataProtectionScope.CurrentUser);
                // A missing file, a file sealed for another Windows account, bad JSON or a literal
                // null all start an empty store. The next save then overwrites the file.
                _store = JsonSerializer.Deserialize<Store>(json) ?? new Store();
            }
            catch (Exception) { _store = new Store(); }
        }

        /// <summary>
        /// Write failures are ignored. The accounts then live only in memory for this run.
        /// </summary>
        static void SaveStore()
        {
            try
            {
                Directory.CreateDirectory(Root);
                var json = JsonSerializer.SerializeToUtf8Bytes(_store);
                File.WriteAllBytes(StoreFile, System.Security.Cryptography.ProtectedData.Protect(json, null, System.Security.Cryptography.DataProtectionScope.CurrentUser));
            }
            catch (Exception) { }
        }

        // Paths are relative to the account server. A null body makes it a
        // plain request. Never throws; errors come back in the result.
        static async Task<AuthResponse> Call(HttpMethod method, string path, object? body, string? token)
        {
            try
            {
                var answer = await Link.Send(_auth, method, path, token,
                    body is null ? null : JsonSerializer.Serialize(body, body.GetType(), Wire.Json));
                // A reply that parses as AuthResponse is returned even on an error status, so the
                // server's own Error text reaches the player. Only an unparseable body falls back
                // to a generic message carrying the status code.
                return answer.Json<AuthResponse>() is { } ok
                    ? ok
                    : new AuthResponse { Error = answer.Ok ? "Unexpected reply from the server." : $"Server error ({answer.Status})." };
            }
            catch (HttpRequestException)
            {
                return new AuthResponse { Error = Unreachable };
            }
            catch (OperationCanceledException)
            {
                return new AuthResponse { Error = Unreachable };
            }
        }

        // Asks who is signed in. New accounts come back with no character yet;
        // the game sends them to the character screen.
        static void RefreshMe()
        {
            // Both are cleared before the new check, so Play and the launch button stay closed
            // until this account's answer arrives.
            _me = null;
            _noCheck = null;

            // Only the newest check may act. A slow answer for an account that
            // has already been replaced must not decide the launch for it.
            var turn = Interlocked.Increment(ref _checkGeneration);
        var acct = Current;
            if (acct is null)
            {
                _updater.Wait("Log in to download the game and play.");
                return;
            }

            // The game may already be here. Keep it while this is checked, so
            // that a slow connection does not sit in front of the game.
            if (_updater.Phase != Phase.Ready)
                _updater.Wait("Checking your account...");

            // This is captured now, so that a removal below acts on the list the account was read
            // from.
            var wantedFor = Here;
            _ = Task.Run(async () =>
            {
                var me = await Call(HttpMethod.Get, "/api/me", null, acct.Token);
                if (turn != Volatile.Read(ref _checkGeneration)) return; // superseded

                if (me.Error is null && me.Name is not null)
                {
                    _me = me;
                    _updater.Start();      // there is an account; now the game can be fetched and checked
                }
                else if (me.Error == Unreachable)
                {
                    // No answer. The token may still be good, and this account
                    // still signed in, so nothing here is cleared, and the game
                    // cannot be started on a guess either way.
                    _noCheck = Unreachable;
                    _updater.Wait("Your account could not be checked, so the game can't start yet.");
                }
                else
                {
                    // Any other outcome drops the account: a refused token, an unreadable reply or
                    // a server error status. It is removed from the server entry the check was
                    // started for, on the main thread.
                    _onMain.Enqueue(() => {
                    wantedFor.Accounts.Remove(acct);
                    if (wantedFor.Current == acct.Name)
                        wantedFor.Current = wantedFor.Accounts.FirstOrDefault()?.Name;
                    SaveStore();
                    _error = me.Error is { } e && !e.Contains("session", StringComparison.OrdinalIgnoreCase)
                        ? e
                        : acct.Name + " needs to log in again.";
                    _user = (acct.Name);
                    // This starts a new generation. Current is now the next saved account, which
                    // is checked in turn, or nobody, which shows the login. Each round removes one
                    // account, so the chain always ends.
                    RefreshMe();       // falls through to the login screen
                    });
                }
            });
        }

        // Open a page of the account system in the browser.
        static void OpenSite(string path)
        {
            var url = _auth + path;
            // Only web addresses are handed to the shell, so another scheme or a local path in
            // _auth opens nothing.
            if (!url.StartsWith("http://") && !url.StartsWith("https://"))
                return;
            // Shell execute is what lets a URL open in the default browser.
            try { Process.Start(new ProcessStartInfo(url) { UseShellExecute = true }); }
            catch (Exception) { _error = "Open " + Central.Display(_auth) + path + " in your browser."; }
        }

        static async Task LoadSide()
        {
            try
            {
                // A JSON null counts as an empty list ("No news yet"). Any failure marks the news
                // as failed instead.
                _news = (await Link.Send(_home, HttpMethod.Get, "/api/news"))
                    .Json<List<NewsItem>>() ?? [];
            }
            catch (Exception) { _newsFailed = true; }

            var info = (await ServerBook.Ask(_home)).Info;
            if (info is not null)
                _online = info.Max > 0 ? $"{info.Online} of {info.Max} players online"
                        : info.Online == 1 ? "1 player online" : $"{info.Online} players online";
        }

        static void LoadRecent()
        {
            // Most recently played comes first and never played comes last, with ties kept in
            // saved order. At most four are shown.
            _recent = ServerBook.Load()
                .Select((e, i) => (e, i))
                .OrderByDescending(p => p.e.Played ?? DateTime.MinValue)
                .ThenBy(p => p.i)
                .Select(p => p.e)
                .Take(4)
                .ToList();

            // The old asks are dropped, not awaited. Entries are keyed by address, so a repeated
            // address keeps only the last ask.
            _status.Clear();
            foreach (var e in _recent)
                _status[e.Address] = ServerBook.Ask(e.Address, 6);
            // This is the start of the 30-second wait in the main loop.
            _askedAt = GetTime();
        }

        static List<ServerEntry> _recent = [];
        static readonly Dictionary<string, Task<ServerStatus>> _status = [];
        static double _askedAt;

        // Start the game, straight onto a server when one is given.
        static void Play(string? join)
        {
            var acct = Current;
            // Only when it is really here. A failed check must never start the
            // game, even if a file from the last run is lying around.
            if (acct is null || _me is null || _updater.Phase != Phase.Ready ||
                !File.Exists(_updater.GameExe))
                return;

            // Shell execute must be off for Environment to apply. ArgumentList quotes each value
            // on its own.
            var psi = new ProcessStartInfo(_updater.GameExe)
            {
                UseShellExecute = false,
                // Beside its own exe, so its files (settings) are found wherever the launcher sits.
                WorkingDirectory = Path.GetDirectoryName(_updater.GameExe)!,
            };
            // Point the game at the account system and pass the session along, so
            // it can say who is playing without the launcher being involved.
            psi.ArgumentList.Add("--api");     psi.ArgumentList.Add(_home);
            if (join is not null)
            {
                psi.ArgumentList.Add("--join");
                psi.ArgumentList.Add(join);
            }
            psi.Environment["SURVIVAL_SESSION"] = acct.Token;
            psi.Environment["SURVIVAL_HOME"]    = Root;
            // A downloaded file has no execute bit outside Windows.
            if (!OperatingSystem.IsWindows()) File.SetUnixFileMode(_updater.GameExe, File.GetUnixFileMode(_updater.GameExe) | UnixFileMode.UserExecute);
            Process.Start(psi);
            // The launcher closes once the game is started.
            _quit = true;
        }

        [STAThread]
        static int Main(string[] args)
        {
            string? shot = null, auto = null;
            var server = "";
            bool playAlso = false, jumpIn = false;
            for (int i = 0; i < args.Length; i++)
            {
                // A flag given last gets "" as its value; the i++ then just ends the loop.
                var next = i + 1 < args.Length ? args[i + 1] : "";
                switch (args[i]) {
                    case "--api": server = next; i++; break;    // the game's server
                    case "--shot": shot = Path.GetFullPath(next); i++; break;
                    // This splits at the first colon only, so a password may contain colons.
                    case "--auto": auto = next; i++; break;     // username:password
                    case "--play": playAlso = true; break;
                    // --jump implies --play.
                    case "--jump": jumpIn = playAlso = true; break;
                }
            }

            _home = Central.Find(server, Assembly.GetExecutingAssembly());
            _auth = Central.AuthOf(_home);

            // First, before the window is made: this is the one thing that
            // can stop a player taking part at all, and it needs no game and
            // no network to explain.
            if (!ServerBook.CanSave && Root.Length > 0)
            {
                Native.Tell(
                    "Untitled Survival can't save anything on this PC: Windows or your security software is stopping this new program from writing files, both in your user folder and beside the launcher.",
                    "Move the launcher to a folder of its own outside your user folder (for example C:/Games), or allow it in your security software, then start it again.");
                return 1;
            }
            // This comes before InitWindow, so the native library is taken from the launcher's own
            // folder.
            Native.UseOwnRaylib(Path.Combine(Root, "launcher"));

            // An old copy left behind when the launcher updated itself.
            try { if (Environment.ProcessPath is { } me && File.Exists(me + ".old")) File.Delete(me + ".old"); } catch (Exception) { }

            LoadStore();
            // Accounts kept before they were sorted by server move to this one.
            if (_store.OldAccounts.Count > 0)
            {
                Here.Accounts.AddRange(_store.OldAccounts);
                if (Here.Current is null) Here.Current = _store.OldCurrent;
                _store.OldAccounts.Clear();
                _store.OldCurrent = null;
            }

        SetTraceLogLevel(TraceLogLevel.Warning);
            SetConfigFlags(ConfigFlags.Msaa4xHint | ConfigFlags.VSyncHint);
            InitWindow(1180, 720, "Untitled Survival Launcher");
            Brand.SetWindowIcon();
            // Raylib closes on Escape by default; this turns that off.
            SetExitKey(KeyboardKey.Null);
            SetTargetFPS(60);
            Ui.Init();

            // The updater gets no token until the account has been checked, so nothing is fetched
            // with an unverified session.
            _updater = new Updater(Central.UpdatesOf(_home), Path.Combine(Root, "game"),
                () => _me is null ? null : Current?.Token);

            // Side content and the sign-in state load together, so the banner
            // never sits empty on anyone's screen while a network call finishes.
            _ = Task.Run(LoadSide);
            // This must come after the updater exists, since it calls _updater.Wait straight away.
            RefreshMe();
            LoadRecent();

            // --auto username:password signs in straight away when no account
            // is signed in yet.
            if (auto is not null && Current is null)
            {
                var parts = auto.Split(':', 2);
                _user = parts[0]; _pass = parts.Length > 1 ? parts[1] : "";
                Submit();
            }

            // The loop also ends when the updater is restarting the launcher.
            while (!WindowShouldClose() && !_quit && _updater.Phase != Phase.Restarting)
            {
                Ui.BeginFrame();
                while (_onMain.TryDequeue(out var next)) next();
                FinishLogin();
                // The updater refused the session, so the account is checked again.
                if (_updater.Refused) { _updater.Refused = false; RefreshMe(); }
                // This refreshes every 30 seconds, but only once every earlier ask has finished,
                // so asks never overlap.
                if (GetTime() - _askedAt > 30 && _status.Values.All(t => t.IsCompleted))
                    LoadRecent();

                // The download starts once the account has been checked.
                if (_me is not null && _updater.Phase == Phase.Waiting)
                    _updater.Start();

                // The page is settled once nothing is still being checked,
                // signed in or fetched: the update check, the sign-in, the news
                // and every recent server have answered or been given up on.
                var settled = _updater.Phase is not Phase.Checking
                    && (_me is null || _updater.Phase != Phase.Waiting)
                    && _pending is null
                    && (Current is null || _me is not null || _noCheck is not null)
                    && (_news is not null || _newsFailed)
                    && _status.Values.All(t => t.IsCompleted);
                // Set once: the first frame on which everything had settled, for the screenshot
                // delay.
                if (settled && _settledAt < 0) _settledAt = GetTime();

                // --jump joins the most recently played server; --play only
                // starts the game.
                var join = jumpIn ? _recent.FirstOrDefault()?.Address : null;
                // When a screenshot is asked for, starting is put off until after the capture
                // below.
                if (playAlso && settled && _updater.Phase == Phase.Ready && _me is not null && shot is null)
                    Play(join);

                BeginDrawing();
                Draw();

                // Verification screenshots: let the page finish settling first.
                if (shot is not null && settled && GetTime() - _settledAt > 0.6)
                {
                    // Shapes are batched. Flushing them first makes the captured frame contain
                    // what was just drawn.
                    Rlgl.DrawRenderBatchActive();
                    var img = LoadImageFromScreen();
                    ExportImage(img, shot);
                    UnloadImage(img);
                    // Cleared so only one capture is taken; the loop then ends through _quit.
                    shot = null;
                    if (playAlso) Play(join);
                    _quit = true;
                }
                EndDrawing();
            }
            CloseWindow();
            return 0;
        }

        static void Submit()
        {
            // Only one sign-in is in flight at a time. FinishLogin polls it each frame on the main
            // thread.
            if (_pending is not null) return;
            _error = null;
            // The username is trimmed and the password sent exactly as typed.
            _pending = Call(HttpMethod.Post, "/api/login", new AuthRequest { Username = _user.Trim(), Password = _pass }, null);
        }

        static void FinishLogin()
        {
            if (_pending is not { IsCompleted: true }) return;
            // Call catches only HTTP and cancellation errors. Anything else faults the task and
            // ends up here as a generic message.
            var response = _pending.IsCompletedSuccessfully ? _pending.Result
                : new AuthResponse { Error = "Something went wrong." };
            _pending = null;

            if (response.Error is not null || response.Token is null || response.Name is null)
            {
                _error = response.Error ?? "Sign-in failed.";
                return;
            }

            // This replaces a saved entry of the same name in any letter case, and keeps the
            // server's spelling.
            Here.Accounts.RemoveAll(a => a.Name.Equals(response.Name, StringComparison.OrdinalIgnoreCase));
            Here.Accounts.Add(new Account { Name = response.Name, Token = response.Token });
            Here.Current = response.Name;
            SaveStore();
            _pass = "";
            _user = "";
            _adding = _switching = false;
            RefreshMe();    // a new account still needs its character chosen
        }

        // -- drawing --------------------------------------------------------

        static void Tri(float x1, float y1, float x2, float y2, float x3, float y3, uint hex) =>
            DrawTriangle(new(x1, y1), new(x2, y2), new(x3, y3), Gfx.Hex(hex));

        static void Pine(float x, float baseY, float size)
        {
            // A little stylised evergreen: a trunk, then three stacked triangles.
            DrawRectangleRec(new(x - size * 0.07f, baseY - size * 0.20f, size * 0.14f, size * 0.22f), Gfx.Hex(0x6b4a2e));
            for (int i = 0; i < 3; i++)
            {
                // For size 100 the half-widths are 42, 32 and 22, the bases sit 20, 44 and 68
                // above baseY, and each tier is 40 tall.
                var half = size * (0.42f - i * 0.10f);
                var apexY = baseY - size * (0.20f + i * 0.24f);
                Tri(x, apexY - size * 0.40f, x - half, apexY, x + half, apexY, (uint)(i == 1 ? 0x2f6b4f : 0x275c43));
            }
        }

        // A bright banner: a blue sky and a sun, snowy mountains, green hills
        // and pines.
        static void Banner(float ox, float w, float h)
        {
            // The hills reach from −0.10w to 1.15w; the scissor clips them to the banner. The
            // extra pixel of width avoids a seam from rounding.
            BeginScissorMode((int)ox, 0, (int)w, (int)h);
            DrawRectangleGradientV((int)ox, 0, (int)w + 1, (int)h, Gfx.Hex(0x3f86db), Gfx.Hex(0x9ccbf0));
            DrawCircleV(new(ox + w * 0.8f, h * 0.36f), h * 0.17f, Gfx.Hex(0xf6d56b));
            Tri(ox + w * 0.52f, h * 0.20f, ox + w * 0.34f, h, ox + w * 0.72f, h, 0xb9c4cc);
            Tri(ox + w * 0.52f, h * 0.20f, ox + w * 0.47f, h * 0.42f, ox + w * 0.57f, h * 0.42f, 0xf4f6f8);   // snow cap
            Tri(ox + w * 0.70f, h * 0.36f, ox + w * 0.52f, h, ox + w * 0.92f, h, 0xa3b0ba);
            Tri(ox + w * 0.20f, h * 0.48f, ox - w * 0.10f, h, ox + w * 0.55f, h, 0x6fae4a);
            Tri(ox + w * 0.88f, h * 0.52f, ox + w * 0.55f, h, ox + w * 1.15f, h, 0x5f9e44);
            Tri(ox + w * 0.50f, h * 0.70f, ox + w * 0.20f, h, ox + w * 0.85f, h, 0x86c25a);
            Pine(ox + w * 0.60f, h * 0.90f, h * 0.42f);
            Pine(ox + w * 0.665f, h * 0.97f, h * 0.55f);
            Pine(ox + w * 0.93f, h * 0.90f, h * 0.48f);
            Pine(ox + w * 0.30f, h * 0.99f, h * 0.36f);
            EndScissorMode();
            // This is drawn after the scissor ends, as a rule under the banner.
            DrawRectangleRec(new(ox, h - 4 * Ui.S, w, 4 * Ui.S), Ui.Ink);
        }

        // A small portrait of a saved look.
        static void Portrait(float x, float y, float size, Avatar a)
        {
            // Indexes from the server are clamped, so a value out of range picks the nearest
            // colour instead of throwing.
            var skin = Avatar.SkinTones[Math.Clamp(a.Skin, 0, Avatar.SkinTones.Length - 1)];
            var shirt = Avatar.Cloth[Math.Clamp(a.Top, 0, Avatar.Cloth.Length - 1)];
            var hair = Avatar.HairColors[Math.Clamp(a.HairColor, 0, Avatar.HairColors.Length - 1)];
            var r = new Rectangle(x, y, size, size);
            DrawRectangleRec(r, Gfx.Hex(0xf6e7cb));
            DrawRectangleRec(new(x + size * .14f, y + size * .64f, size * .72f, size * .36f), Gfx.Hex(shirt));
            DrawRectangleRec(new(x + size * .28f, y + size * .20f, size * .44f, size * .46f), Gfx.Hex(skin));
            // Hair 0 draws no hair.
            if (a.Hair > 0)
                DrawRectangleRec(new(x + size * .28f, y + size * .14f, size * .44f, size * .14f), Gfx.Hex(hair));
            DrawRectangleRec(new(x + size * .36f, y + size * .40f, size * .07f, size * .07f), Ui.Ink);
            DrawRectangleRec(new(x + size * .57f, y + size * .40f, size * .07f, size * .07f), Ui.Ink);
            DrawRectangleLinesEx(r, MathF.Max(2, 2.5f * Ui.S), Ui.Ink);
        }

        // Shortens "text" with an ellipsis so that it fits "width".
        static string Fit(Font f, string text, float size, float width)
        {
            if (Ui.Measure(f, text, size).X <= width)
                return text;
            // One character is dropped at a time until the text plus "..." fits. It stops at one
            // character, so a very narrow width can still overflow.
            while (text.Length > 1 && Ui.Measure(f, text + "...", size).X > width)
                text = text[..^1];
            return text.TrimEnd() + "...";
        }

        /// <summary>
        /// Played is compared with UtcNow, so it must be UTC. A time in the future gives "played
        /// just now".
        /// </summary>
        static string Ago(DateTime? when)
        {
            if (when is null) return "not played yet";
            var ago = (DateTime.UtcNow - when.Value);
            if (ago.TotalMinutes < 2) return "played just now";
            if (ago.TotalHours < 1)   return $"played {(int)ago.TotalMinutes} minutes ago";
            if (ago.TotalHours < 2)   return "played an hour ago";
            if (ago.TotalDays < 1)    return $"played {(int)ago.TotalHours} hours ago";
            // For example, 90 minutes gives "an hour ago", 5 hours gives "5 hours ago" and 30
            // hours gives "yesterday".
            if (ago.TotalDays < 2)    return "played yesterday";
            return $"played {(int)ago.TotalDays} days ago";
        }

        static void Draw()
        {
            var s = Ui.S;
            var w = Ui.W;
            var h = Ui.H;
            ClearBackground(Night);

            // A dark rail on the left, the account and news column on the
            // right, and the banner, launch button and servers between them.
            var rail = 64 * s;
            var sideW = 344 * s;
            var mainX = rail;
            // At scale 1 in a 1180-wide window this is 1180 − 64 − 344 = 772.
            var mainW = w - rail - sideW;

            // A hero banner across the top of the left column.
            var bannerH = 196 * s;
            Banner(mainX, mainW, bannerH);
            var tx = mainX + 34 * s;
            var ty = 24 * s;
            // Each word gets its own line, drawn twice: ink offset by 5 as a shadow, then cream on
            // top.
            foreach (string word in GameInfo.Title.ToUpperInvariant().Split(' ', 2))
            {
                Ui.Text(Ui.Heavy, word, tx + 5 * s, ty + 5 * s, 58 * s, Ui.Ink);
                Ui.Text(Ui.Heavy, word, tx, ty, 58 * s, Ui.Cream);
                ty += 51 * s;
            }
            DrawRectangleRec(new(tx + 4 * s, ty + 12 * s, 150 * s, 9 * s), Ui.Ink);
            DrawRectangleRec(new(tx, ty + 8 * s, 150 * s, 9 * s), Ui.Ember);
            var hero = Current;
            Ui.TextShadow(Ui.Body, hero is not null && !ShowLogin ? "Welcome back, " + hero.Name + "."
                    : "Sign in on the right to play.", tx, bannerH - 36 * s, 18 * s, Ui.Cream);

            DrawRail(rail, h);

            var contentX = mainX + 34 * s;
            var contentW = mainW - 68 * s;
            var launchY = bannerH + 26 * s;
            DrawLaunch(contentX, launchY, contentW);
                // The launch button is 72 tall, and 30 more leaves a gap below it.
                DrawJumpIn(contentX, launchY + 72 * s + 30 * s, contentW, h);
                            DrawSide(w - sideW, sideW, h);
        }

        // The dark rail down the left: the mark, a small tab and the version.
        static void DrawRail(float rail, float h)
        {
            var s = Ui.S;
            DrawRectangleRec(new(0, 0, rail, h), Ui.Ink);

            var mark = 44 * s;
            var m = new Rectangle(10 * s, 13 * s, mark, mark);
            DrawRectangleRec(new(m.X + 3 * s, m.Y + 3 * s, m.Width, m.Height), Night);
            Brand.Mark(m.X, m.Y, m.Width);

            // A little house-shaped tab below the mark.
            float tabY = 84 * s, cx = rail / 2;
            DrawRectangleRec(new(0, tabY - 6 * s, 4 * s, 40 * s), Ui.Ember);
            Tri(cx, tabY, cx - 13 * s, tabY + 12 * s, cx + 13 * s, tabY + 12 * s, 0xf4ead3);
            DrawRectangleRec(new(cx - 9 * s, tabY + 12 * s, 18 * s, 14 * s), Ui.Cream);
            DrawRectangleRec(new(cx - 3 * s, tabY + 17 * s, 6 * s, 9 * s), Ui.Ink);

            Ui.TextCentered(Ui.Body, "v0.5.0", rail / 2, h - 26 * s, 11.5f * s, Ui.Fade(Ui.Cream, 0.55f));
        }

        // -- play ------------------------------------------------------------

        // The launch button, and beside it what the launcher is up to: a bar
        // while the game downloads, a status line, and the installed version.
        static void DrawLaunch(float x, float y, float width)
        {
            var s = Ui.S;
            var phase = _updater.Phase;
            var signedIn = Current is not null && !ShowLogin;
            bool play = phase == Phase.Ready && signedIn && _me is not null;
            // Signed in, but the account check got no answer.
            bool check = signedIn && _me is null && _noCheck is not null;
            bool broken = phase is Phase.Offline or Phase.Failed;
            var cta = !signedIn ? "LOG IN TO PLAY"
                : check ? "TRY AGAIN"
                : _me is null ? "CHECKING..."
                : phase switch
                {
                    Phase.Waiting or Phase.Checking => "CHECKING...",
                    Phase.Downloading => $"UPDATING  {(int)(_updater.Progress * 100)}%",
                    Phase.Ready => "LAUNCH GAME",
                    Phase.Offline or Phase.Failed => "TRY AGAIN",
                    _ => "NOT AVAILABLE",
                };

            var r = new Rectangle(x, y, 330 * s, 72 * s);
            // Retrying re-asks the account when it could not be checked, and otherwise restarts
            // the updater. In both cases it reloads the news and the server list.
            var retry = signedIn && (check || (_me is not null && broken));
            // The button is live only to play or to retry. Otherwise it just shows the state.
            if (Ui.Button(r, cta, play ? Ui.Ember : Ui.Gold, play || retry, 30 * s))
                if (play) Play(null); else { if (check) RefreshMe(); else _updater.Start(); _ = Task.Run(LoadSide); LoadRecent(); }

            var sx = r.X + r.Width + 24 * s;
            var sw = width - r.Width - 24 * s;
            var ky = y + 2 * s;
            if (phase == Phase.Downloading)
            {
                // The download's progress.
                var bar = new Rectangle(sx, ky + 2 * s, sw, 12 * s);
                DrawRectangleRec(bar, Ui.Ink);
                // Progress runs from 0 to 1. At 0.456 the bar is 45.6% full and the label reads
                // "UPDATING  45%".
                DrawRectangleRec(new(bar.X, bar.Y, bar.Width * _updater.Progress, bar.Height), Ui.Ember);
                DrawRectangleLinesEx(bar, MathF.Max(1.5f, 2f * s), Ui.Cream);
                ky += 22 * s;
            }
            var noteSize = 15.5f * s;
            var step = 20 * s;
            var msg = check ? _noCheck + " The game starts once your account has been checked." : _updater.Status;
            var lines = Ui.Wrap(Ui.Body, msg, noteSize, sw);
            // At most two lines; the rest of the message is not shown.
            for (int i = 0; i < lines.Count && i < 2; i++)
                Ui.Text(Ui.Body, lines[i], sx, ky + i * step, noteSize,
                    check || broken ? new Color(255, 150, 130, 255) : Ui.Cream);

            var installed = _updater.Installed;
            var foot = (installed.Length > 0 ? "Game " + installed : "Game not installed yet")
                     + (_online.Length > 0 ? "   -   " + _online : "");
            Ui.Text(Ui.Body, foot, sx, y + 72 * s - 18 * s, 13 * s, Ui.Fade(Ui.Cream, 0.6f));
        }

        // -- jump in ---------------------------------------------------------

        // A short list of the servers this player has played on, showing
        // which are running and how full they are. Asked again every half a
        // minute (see the main loop).

        static void DrawJumpIn(float x, float y, float width, float h)
        {
            var s = Ui.S;
            Ui.Text(Ui.Heavy, "JUMP IN", x, y, 22 * s, Ui.Cream);
            Ui.TextRight(Ui.Body, "Add and manage servers inside the game, under PLAY", x + width, y + 6 * s, 13 * s, Ui.Fade(Ui.Cream, 0.6f));
            y += 36 * s;

            var enabled = _updater.Phase == Phase.Ready && Current is not null && !ShowLogin && _me is not null;
            var rowH = 66 * s;
            var step = rowH + 12 * s;

            if (_recent.Count == 0)
            {
                DrawRectangleLinesEx(new Rectangle(x, y, width, rowH), MathF.Max(2, 2.5f * s), Ui.Fade(Ui.Cream, 0.4f));
                Ui.Text(Ui.Body, "No saved servers yet. Launch the game and add one under PLAY.", x + 20 * s, y + 23 * s, 16 * s, Ui.Fade(Ui.Cream, 0.8f));
                return;
            }

            string? open = null;
            foreach (var e in _recent)
            {
                // Rows that would run past the bottom are left out.
                if (y + rowH > h - 16 * s) break;
                var cell = new Rectangle(x, y, width, rowH);
                DrawRectangleRec(new(cell.X + 5 * s, cell.Y + 5 * s, cell.Width, cell.Height), Ui.Ink);
                DrawRectangleRec(cell, Ui.Cream);
                DrawRectangleLinesEx(cell, MathF.Max(2, 2.5f * s), Ui.Ink);

                _status.TryGetValue(e.Address, out var ask);
                // A failed ask looks the same as one still pending (grey, "checking...") until the
                // next refresh.
                var status = ask is { IsCompletedSuccessfully: true } ? ask.Result : null;
                var dot = status is null ? new Color(150, 144, 130, 255)
                    : status.Up && !status.WrongVersion ? Ui.Moss
                    : status.Up ? Ui.Gold : Ui.Red;
                DrawCircleV(new(cell.X + 26 * s, cell.Y + rowH / 2), 9 * s, Ui.Ink);
                DrawCircleV(new(cell.X + 26 * s, cell.Y + rowH / 2), 6.5f * s, dot);

                var nx = cell.X + 50 * s;
                // 300 is kept for the age text and the PLAY button. The address line may use 60 of
                // it.
                var nw = cell.Width - 50 * s - 300 * s;
                Ui.Text(Ui.Heavy, Fit(Ui.Heavy, e.Name, 20 * s, nw), nx, cell.Y + 11 * s, 20 * s, Ui.Ink);
                var what = status is null ? "checking..."
                    : !status.Up ? "can't connect"
                    : status.WrongVersion ? "runs version " + status.Info!.Version
                    : status.Info!.Online == 1 ? "1 playing" : $"{status.Info.Online} playing";
                Ui.Text(Ui.Body, Fit(Ui.Body, ServerAddress.Display(e.Address) + "   -   " + what, 14.5f * s, nw + 60 * s),
                    nx, cell.Y + 37 * s, 14.5f * s, Ui.Dim);
                var btn = new Rectangle(cell.X + cell.Width - 124 * s, cell.Y + 12 * s, 108 * s, 42 * s);
                Ui.TextRight(Ui.Body, Ago(e.Played), btn.X - 16 * s, cell.Y + 24 * s, 13.5f * s, Ui.Dim);
                if (Ui.Button(btn, "PLAY", Ui.Ember, enabled, 19 * s))
                    open = e.Address;
                y += step;
            }
            // This is applied after the loop, so every row is still drawn this frame.
            if (open is not null) Play(open);
        }

        // -- account column ------------------------------------------------

        static void DrawSide(float x0, float width, float h)
        {
            var s = Ui.S;
            DrawRectangleRec(new(x0, 0, width, h), Ui.Cream);
            DrawRectangleRec(new(x0, 0, 4 * s, h), Ui.Ink);

            var sx = x0 + 26 * s;
            var sw = width - 50 * s;
            var y = 20 * s;

            // The login form wins over the account list while adding an account.
            if (ShowLogin)                  y = DrawLogin(sx, y, sw);
            else if (_switching)            y = DrawSwitch(sx, y, sw);
            else                            y = DrawAccount(sx, y, sw);

            DrawRectangleRec(new(sx, y + 16 * s, sw, 3 * s), Ui.Ink);
            DrawNews(sx, y + 32 * s, sw, h - (y + 32 * s) - 14 * s);
        }

        static float DrawLogin(float x, float y, float iw)
        {
            var s = Ui.S;
            Ui.Text(Ui.Heavy, _adding ? "ADD AN ACCOUNT" : "YOUR ACCOUNT", x, y, 13 * s, Ui.Dim);
            y += 22 * s;
            Ui.Text(Ui.Heavy, "LOG IN", x, y, 24 * s, Ui.Ink);
            y += 38 * s;

            Ui.TextBox("user", new Rectangle(x, y, iw, 40 * s), ref _user, "Username", false, 16);
            y += 50 * s;
            Ui.TextBox("pass", new Rectangle(x, y, iw, 40 * s), ref _pass, "Password", true, 64);
            y += 52 * s;

            // The focus stays in one of the two boxes; Tab moves between them.
            if (Ui.Focus is not ("user" or "pass"))
                Ui.Focus = "user";
            if (IsKeyPressed(KeyboardKey.Tab))
                Ui.Focus = Ui.Focus == "user" ? "pass" : "user";

            // Enter presses Log in.
            var waiting = _pending is not null;
            // BACK appears only when there is a saved account to go back to.
            var cached = Here.Accounts.Count > 0;
            var bw = cached ? iw - 96 * s : iw;
            var button = new Rectangle(x, y, bw, 44 * s);
            if (Ui.Button(button, waiting ? "ONE MOMENT..." : "LOG IN", Ui.Ember, !waiting, 17 * s)
                || (!waiting && IsKeyPressed(KeyboardKey.Enter)))
                Submit();
            if (cached && Ui.Button(new Rectangle(x + bw + 10 * s, y, 86 * s, 44 * s), "BACK", Ui.Cream, !waiting, 15 * s))
            {
                _adding = false;
                _error = null;
            }
            y += 56 * s;

            var plain = ServerAddress.IsOpen(_auth);
            var note = _error ?? (plain ? "This connection is not encrypted. Use a password you use nowhere else."
                                        : "One account for every server you play on.");
            var lines = Ui.Wrap(Ui.Body, note, 13.5f * s, iw);
            for (int i = 0; i < lines.Count && i < 3; i++)
                Ui.Text(Ui.Body, lines[i], x, y + i * 17 * s, 13.5f * s, _error is null ? Ui.Dim : Ui.Red);
            y += Math.Min(lines.Count, 3) * 17 * s + 12 * s;

            // New accounts are taken on the website, where there is room for a
            // real sign-up form and an email address to reset a password by.
            Ui.Text(Ui.Body, "No account yet?", x, y + 9 * s, 13.5f * s, Ui.Dim);
            var linkW = Ui.Measure(Ui.Body, "No account yet?", 13.5f * s).X + 12 * s;
            if (Ui.Button(new Rectangle(x + linkW, y, iw - linkW, 34 * s), "CREATE ONE ON THE WEBSITE", Ui.Cream, true, 12.5f * s))
                OpenSite("/register");
            y += 34 * s;
            return y;
        }

        static float DrawAccount(float x, float y, float iw)
        {
            var s = Ui.S;
            // Only reached when ShowLogin is false, which requires Current to be set.
            var acct = Current!;
            var me = _me;

            Ui.Text(Ui.Heavy, "PLAYING AS", x, y, 13 * s, Ui.Dim);
            y += 22 * s;

            var panel = new Rectangle(x, y, iw, 88 * s);
            DrawRectangleRec(new(panel.X + 4 * s, panel.Y + 4 * s, panel.Width, panel.Height), Ui.Ink);
            DrawRectangleRec(panel, Color.White);
            DrawRectangleLinesEx(panel, MathF.Max(2, 2.5f * s), Ui.Ink);

            Portrait(x + 12 * s, y + 12 * s, 64 * s, me?.Avatar ?? Avatar.Default());
            var px = x + 90 * s;
            var pw = iw - 102 * s;
            Ui.Text(Ui.Heavy, Fit(Ui.Heavy, acct.Name, 23 * s, pw), px, y + 12 * s, 23 * s, Ui.Ink);
            if (me is null)
                Ui.Text(Ui.Body, _noCheck is not null ? "Not checked yet" : "Checking...", px, y + 44 * s, 14 * s, _noCheck is not null ? Ui.Red : Ui.Dim);
            else
{
                DrawCircleV(new(px + 7 * s, y + 54 * s), 6 * s, Ui.Moss);
                Ui.Text(Ui.Body, "Signed in", px + 20 * s, y + 45 * s, 14.5f * s, Ui.Dim);
            }
            y += 88 * s + 16 * s;

        // Switch opens the account list; log out forgets this account on
            // this launcher and ends its session.
            var halfW = (iw - 10 * s) / 2;
            if (Ui.Button(new Rectangle(x, y, halfW, 38 * s), "SWITCH USER", Ui.Gold, true, 14.5f * s))
                _switching = true;
            if (Ui.Button(new Rectangle(x + halfW + 10 * s, y, halfW, 38 * s), "LOG OUT", Ui.Cream, true, 14.5f * s))
            {
                // The token is copied before the account is removed. The logout runs in the
                // background and its result is ignored, so the account is forgotten here either
                // way.
                var token = acct.Token; _ = Task.Run(() => Call(HttpMethod.Post, "/api/logout", null, token));
                Here.Accounts.Remove(acct);
                Here.Current = Here.Accounts.FirstOrDefault()?.Name;
                SaveStore();
                RefreshMe();
            }
            y += 38 * s + 10 * s;

            // A new account has no look yet; the game asks for one first.
            if (me is not null && !me.HasAvatar)
            {
                Ui.Text(Ui.Body, "New here: you'll pick a look first.", x, y, 13.5f * s, Ui.Dim);
                y += 18 * s;
            }

            return y;
        }

        // The account list: pick one to play as, X to forget it, or add another.
        static float DrawSwitch(float x, float y, float iw)
        {
            var s = Ui.S;
            Ui.Text(Ui.Heavy, "SWITCH USER", x, y, 13 * s, Ui.Dim);
            y += 24 * s;

            Account? pick = null;
            Account? gone = null;
            // Only the first five are listed; any further accounts cannot be picked here.
            foreach (var a in Here.Accounts.Take(5))
            {
                var current = a.Name == Here.Current;
                if (Ui.Button(new Rectangle(x, y, iw - 50 * s, 36 * s), current ? a.Name + "  (now)" : a.Name,
                        current ? Ui.Gold : Ui.Cream, true, 15 * s))
                    pick = a;
                if (Ui.Button(new Rectangle(x + iw - 42 * s, y, 42 * s, 36 * s), "X", Ui.Cream, true, 14 * s))
                    gone = a;
                y += 44 * s;
            }
            // Picks and removals are applied after the loop, so the list is not changed while it
            // is being enumerated.
            if (pick is not null)
            {
                Here.Current = pick.Name;
                _switching = false;
                SaveStore();
                RefreshMe();
            }
            if (gone is not null)
            {
                var token = gone.Token;
                _ = Task.Run(() => Call(HttpMethod.Post, "/api/logout", null, token));
                Here.Accounts.Remove(gone);
                if (Here.Current == gone.Name)
                    Here.Current = Here.Accounts.FirstOrDefault()?.Name;
                SaveStore();
                RefreshMe();
                // With no accounts left, ShowLogin takes over.
                if (Here.Accounts.Count == 0) _switching = false;
            }

            y += 4 * s;
            var halfW = (iw - 10 * s) / 2;
            if (Ui.Button(new Rectangle(x, y, halfW, 38 * s), "ADD ACCOUNT", Ui.Ember, true, 14.5f * s))
            {
                _adding = true;
                _switching = false;
                _user = _pass = ""; _error = null;
            }
            if (Ui.Button(new Rectangle(x + halfW + 10 * s, y, halfW, 38 * s), "BACK", Ui.Cream, true, 14.5f * s))
                _switching = false;
            return y + 38 * s + 8 * s;
        }

        // The news, as cards in a scrolling list with a scroll bar.
        static void DrawNews(float x, float y, float iw, float viewH)
        {
            var s = Ui.S;
            Ui.Text(Ui.Heavy, "NEWS", x, y, 22 * s, Ui.Ink);
            y += 36 * s;
            viewH -= 36 * s;

            var news = _news;
            if (news is null || news.Count == 0)
            {
                Ui.Text(Ui.Body, news is null ? _newsFailed ? "Couldn't load the news." : "Loading..." : "No news yet. Check back soon.",
                    x, y + 4 * s, 15 * s, Ui.Dim);
                return;
            }

            var view = new Rectangle(x - 4 * s, y, iw + 12 * s, viewH);
            // A positive wheel value scrolls up. Each notch moves 40 pixels at scale 1.
            if (Ui.Hover(view)) _scroll -= GetMouseWheelMove() * 40 * s;
            // This clamps against last frame's content height. It is 0 on the first frame, so the
            // scroll starts at 0.
            _scroll = Math.Clamp(_scroll, 0, MathF.Max(0, _newsHeight - viewH));

            BeginScissorMode((int)view.X, (int)y, (int)view.Width, (int)viewH);
            var cy = y - _scroll;
            var pad = 14 * s;
            var inner = iw - 6 * s - pad * 2;

            foreach (var item in news)
            {
                // Measure the card first, at the same width the text is drawn at.
                var head = Ui.Wrap(Ui.Heavy, item.Title, 17 * s, inner);
                var bodyLines = new List<string>();
                foreach (var para in item.Body.Split('\n'))
                    bodyLines.AddRange(Ui.Wrap(Ui.Body, para.Trim(), 14 * s, inner));
                // This must follow the drawing steps below exactly. For 2 title lines and 3 body
                // lines at scale 1: 14 + 24 + 42 + 4 + 55.5 + 14 − 4 = 149.5.
                var cardH = pad + 24 * s + head.Count * 21 * s + 4 * s + bodyLines.Count * 18.5f * s + pad - 4 * s;

                var card = new Rectangle(x, cy, iw - 6 * s, cardH);
                DrawRectangleRec(new(card.X + 4 * s, card.Y + 4 * s, card.Width, card.Height), Ui.Ink);
                DrawRectangleRec(card, Color.White);
                DrawRectangleLinesEx(card, MathF.Max(2, 2.5f * s), Ui.Ink);

                var tx = x + pad;
                var ty = cy + pad;
                // The date is shown in local time, with month names from the current culture.
                Ui.Pill(item.At.ToLocalTime().ToString("d MMM yyyy").ToUpperInvariant(), tx, ty,
                    10 * s, Ui.Ink, Ui.Cream);
                ty += 24 * s;
                foreach (var l in head) { Ui.Text(Ui.Heavy, l, tx, ty, 17 * s, Ui.Ink); ty += 21 * s; }
                ty += 4 * s;
                foreach (var l in bodyLines) { Ui.Text(Ui.Body, l, tx, ty, 14 * s, new Color(26, 36, 31, 215)); ty += 18.5f * s; }

                cy += cardH + 14 * s;
            }
            // This includes the 14-pixel gap after the last card.
            _newsHeight = cy + _scroll - y;
            EndScissorMode();

            if (_newsHeight > viewH)
            {
                // The thumb is sized to the visible share, but never below 30. A 300-high view of
                // 600 of content gives 150.
                var barH = MathF.Max(30 * s, viewH * viewH / _newsHeight);
                // This division only happens when the content is taller than the view, so it never
                // divides by zero.
                var barY = (viewH - barH) * (_scroll / (_newsHeight - viewH));
                DrawRectangleRec(new(x + iw + 4 * s, y + barY, 5 * s, barH), Ui.Fade(Ui.Ink, 0.45f));
            }
        }
    }
