/// <summary>
/// Feature ids that are passed by name; the others are read by number (0 invincible time, 1 speed,
/// 2 jump, 3 armor, 5 burst).
/// </summary>
public static class FeatureLevelCodes
{
    public const int CollectableSpawnChallenge = 4;
}
