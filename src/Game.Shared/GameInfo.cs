namespace Game.Shared;

// Names the server and the client share.
public static class GameInfo
{
    public const string Title = "Untitled Survival";
    public const string Folder = "UntitledSurvival";
    public const string Version = "0.5.0";
    public const int DefaultPort = 5080;
}
