/// <summary>
/// The two mixer groups that can be muted.
/// </summary>
public enum AudioType
{
    soundFX,
    musicBG,
}
