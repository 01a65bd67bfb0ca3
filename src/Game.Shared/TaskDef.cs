namespace Game.Shared;

// Standing daily tasks. A task climbs through rounds: each round multiplies the base target
// and adds a third of the base reward.
public sealed record TaskDef(string Id, string Name, string Goal, int Target, int Reward)
{
    public const int Rounds = 9;
    /// <summary>
    /// The tier is held to 0..Rounds, so the target is at most ten times the base. Target 5 at tier
    /// 2 gives 15.
    /// </summary>
    public int TargetAt(int tier) => Target * (Math.Clamp(tier, 0, Rounds) + 1);
    /// <summary>
    /// Integer division, done after the multiply: Reward 10 at tier 2 gives 10 + 20 / 3 = 16.
    /// </summary>
    public int RewardAt(int tier) => Reward + Reward * Math.Clamp(tier, 0, Rounds) / 3;
    // The goal sentence names the round's target in place of {n}.
    public string GoalAt(int tier) => Goal.Replace("{n}", TargetAt(tier).ToString());
}
