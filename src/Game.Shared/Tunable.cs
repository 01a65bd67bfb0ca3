namespace Game.Shared;

/// <summary>
/// Marks a static class whose public static numbers Balance offers by key, as "group.kebab-name".
/// </summary>
[AttributeUsage(AttributeTargets.Class, Inherited = false)]
public sealed class TunableAttribute(string group, string title) : Attribute
{
    public string Group { get; } = group;
    public string Title { get; } = title;
}

/// <summary>One number Balance offers: its key, where it is listed, and the value it started with.</summary>
public sealed class BalanceEntry
{
    public string Key { get; init; } = "";
    public string Group { get; init; } = "";
    public string Title { get; init; } = "";
    /// <summary>"number", "whole" or "switch", as Balance reads the member's type.</summary>
    public string Kind { get; init; } = "";
    public double Usual { get; init; }
    public string Note { get; init; } = "";
    /// <summary>A member of one of the game's rows that goes to the client, not a [Tunable] field.</summary>
    public bool Row { get; init; }
}
