namespace Game.Shared;

// What the sign-in, news and update services send and take.

public sealed class AuthRequest
{
    public string Username { get; set; } = "";
    public string Password { get; set; } = "";
}

/// <summary>
/// A sign-in or a look-up of who a token belongs to. Error is set instead of the rest when it
/// failed.
/// </summary>
public sealed class AuthResponse
{
    public string? Token { get; set; }
    public string? Name { get; set; }
    public string? Error { get; set; }
    public Avatar? Avatar { get; set; }
    public bool HasAvatar { get; set; }
}

// A join recorded with the central service before a game server is asked to let the player in.
public sealed class JoinRequest
{
    public string Hash { get; set; } = "";
    public string Server { get; set; } = "";
}

public sealed class NewsItem
{
    public string Title { get; set; } = "";
    public string Body { get; set; } = "";
    public DateTime At { get; set; }   // UTC
}

// What the update service publishes as the game: every file, and the launcher when it has a newer one.
public sealed class UpdateManifest
{
    public string Version { get; set; } = "";
    public List<UpdateFile> Files { get; set; } = new();
    public UpdateFile? Launcher { get; set; }
    public string? LauncherVersion { get; set; }
}

public sealed class UpdateFile
{
    public string Path { get; set; } = "";
    public long Size { get; set; }
    public string Sha256 { get; set; } = "";   // hex
}
