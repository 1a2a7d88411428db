/// <summary>
/// One music track per game state.
/// </summary>
public enum MusiqueType
{
    startMusic,
    menuMusic,
    deathMusic,
    victoryMusic,
}
