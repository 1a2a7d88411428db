/// <summary>
/// The two currencies: gems are picked up on the track, crowns are rarer.
/// </summary>
public enum ResourceType
{
    Gems,
    Crowns,
}
