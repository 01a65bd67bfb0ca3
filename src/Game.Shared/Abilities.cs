namespace Game.Shared;

/// <summary>
/// A definition that leaves out the last three gets Level 0, Custom false and Cooldown 0.
/// </summary>
public sealed record AbilityDef(string Id, string Name, string Blurb, int Price, string Key = "", int Level = 0, bool Custom = false, double Cooldown = 0);

// Commands are data the same way: name, usage line, blurb, and whether it is an admin command.
public sealed record CommandDef(string Name, string Usage, string Blurb, bool Admin);
