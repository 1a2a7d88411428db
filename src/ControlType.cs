/// <summary>
/// Steering input. Swipe comes first, so a missing PlayerPrefs key (read as 0) gives Swipe.
/// </summary>
public enum ControlType
{
    Swipe,
    Tilt,
}
