/// <summary>
/// Resource ids that the Play Games setup generates for a game; the id here is a placeholder, like
/// the code's other "YOUR_ACHIEVEMENT_ID".
/// </summary>
public static class GPGSIds
{
    public const string achievement_tried_something_new = "YOUR_TRIED_SOMETHING_NEW_ACHIEVEMENT_ID";
}
