/*
 * Deactivates its GameObject in Awake when hideOnStart or showOnEditModeOnly is set; comments is
 * only an inspector note.
 */
using UnityEngine;

public class ShowConditions : MonoBehaviour
{
    public bool hideOnStart = false;
    public bool showOnEditModeOnly = false;
    [Multiline(4)]
    public string comments;

    private void Awake()
    {
        if (hideOnStart)
        {
            gameObject.SetActive(false);
        }

        if (showOnEditModeOnly)
        {
            gameObject.SetActive(false);
        }
    }
}
