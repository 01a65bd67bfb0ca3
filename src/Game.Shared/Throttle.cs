namespace Game.Shared;

using System.Collections.Concurrent;

/// <summary>Counts tries per key over a window, so one address cannot guess back.</summary>
public sealed class Throttle
{
    /// <summary>
    /// Allow passes the first most tries in a window. Over already reads true after the most-th
    /// try, when the next Allow would be refused.
    /// </summary>
    private readonly int _most;
    private readonly ConcurrentDictionary<string, (int Count, DateTime Since)> _attempts = new();

    public Throttle(int most) => _most = most;

    /// <summary>True if this try may go ahead; the window restarts quietly when it passes.</summary>
    public bool Allow(string ip)
    {
        var now = DateTime.UtcNow;
        // The window runs five minutes from the first try and later tries do not push it back.
        // Every call counts, refused or not.
        var c = _attempts.AddOrUpdate(ip, _ => (1, now),
            (_, old) => now - old.Since > TimeSpan.FromMinutes(5) ? (1, now) : (old.Count + 1, old.Since));

        // A flood of made-up addresses must not be able to grow this without limit.
        if (_attempts.Count > 5000) _attempts.Clear();
        // With most at 3, the fourth call in a window is refused. Clearing the table resets every
        // key's count at once.
        return c.Count <= _most;
    }

    /// <summary>True if the key has used up its tries and should be refused without asking about it.</summary>
    public bool Over(string ip) =>
        _attempts.TryGetValue(ip, out var c) && DateTime.UtcNow - c.Since <= TimeSpan.FromMinutes(5)
        && c.Count >= _most;
}
