namespace Game.Shared;

/// <summary>
/// How staying alive works.
/// </summary>
[Tunable("survival", "Staying alive and keeping a base")]
public static class Living
{
  /// <summary>How long you can hold your breath under water.</summary>
  public static float BreathSeconds = 30f;
  /// <summary>Breath back per second out of the water.</summary>
  public static float BreathBack = 4f;
  /// <summary>Hurt per second once out of breath.</summary>
  public static float DrownDamage = 7f;
  /// <summary>Falls at or under this are free.</summary>
  public static float SafeFall = 6f;
  /// <summary>Hurt per metre fallen past the safe drop.</summary>
  public static float FallDamagePerMetre = 6f;
  /// <summary>Food back per berry.</summary>
  public static int BerryFood = 14;
  /// <summary>Food taken walking one kilometre / running one kilometre.</summary>
  public static float WalkFoodPerKm = 8f, RunFoodPerKm = 30f;
  /// <summary>Above this speed you're running.</summary>
  public static float RunAbove = 5.6f;
  /// <summary>You heal while stocked up — at or above this food.</summary>
  public static float RegenAtFood = 100f;
  /// <summary>How long a dropped fleece is left before it is disposed of.</summary>
  public static double FleeceSeconds = 5 * 60;
  /// <summary>How many pieces one person may own at once.</summary>
  public static int MaxOwned = 12;
  /// <summary>Time to remove something of yours from the world.</summary>
  public static double RemoveSeconds = 5 * 60;
  /// <summary>How long an unmended piece lasts before it decays away: wood / stone.</summary>
  public static double DecayHoursWood = 8, DecayHoursStone = 16;
  /// <summary>How long one mending gets credit for keeping a piece up.</summary>
  public static double RepairHours = 2;
  /// <summary>Metal owed per day for upkeep.</summary>
  public static double UpkeepPerDay = 0.2;
  // Land claims: what a board gives you, and what it can carry before it's full.
  public static int ChestSlots = 27;      // a storage chest's slots
  /// <summary>What one claim board can carry.</summary>
  public static int ClaimCapacity = 2000;
  /// <summary>Room one producing machine (furnace, drill, forge) takes of a claim.</summary>
  public static int MachineCapacity = 240;
  /// <summary>The solar array's output while it's in sun, in watts.</summary>
  public static int SolarPower = 10;
  /// <summary>A smelter's draw while it's heating.</summary>
  public static int SmelterPower = 4;
  /// <summary>Seconds one smelting takes.</summary>
  public static float SmelterSpeed = 2f;
  /// <summary>Squares a second a conveyor carries a bucket along.</summary>
  public static float BeltSpeed = 1.6f;
}

/// <summary>
/// How the bought moves behave — tuned apart from the prices.
/// </summary>
[Tunable("moves", "What the bought abilities do")]
public static class Moves
{
  /// <summary>Speed factor with the boots worn.</summary>
  public static float SwiftBonus = 1.25f;
  /// <summary>Stomach capacity factor with the stomach worn (0.55 is 45% fewer hunger trips).</summary>
  public static float StomachFactor = 0.55f;
  /// <summary>How far the dash throws you when used, in metres.</summary>
  public static float DashDistance = 6;
  /// <summary>Seconds between dashes.</summary>
  public static double DashCooldown = 5;
  /// <summary>Fall speed while the wings glide, capped to this.</summary>
  public static float GlideFall = 1.8f;
  /// <summary>Forward pace while gliding.</summary>
  public static float GlideSpeed = 7.8f;
  /// <summary>Seconds between spawn boosts — one a minute.</summary>
  public static double SpawnCooldown = 60;
}

/// <summary>
/// What placing a piece decides about it.
/// </summary>
[Tunable("placing", "Placing pieces")]
public static class Placing
{
  /// <summary>A foundation's share of its tier's hit points (0.5 is half a wall's).</summary>
  public static float FoundationHp = 0.5f;

  public static bool IsFoundation(Piece p) => p is Piece.Foundation or Piece.StoneFoundation;
}
