/*
 * Owns the tutorial panels: ShowTutorialUI hides all of them before showing one, and DontShowAgain
 * stores 1 under the DontShowTutorials PlayerPrefs key, which TutorialActions reads to skip steps
 * 1 to 5.
 */
using UnityEngine;

public class Tutorials : MonoBehaviour
{
    public static Tutorials instance;

    public GameObject[] tutorialsUI;

    void Start()
    {
        if (instance == null)
        {
            instance = this;
        }
        else if (instance != this)
        {
            Destroy(this);
        }

        HideAllTutorialUI();
    }

    public void ShowTutorialUI(int uiIndex)
    {
        HideAllTutorialUI();
        // Indices are array positions; TutorialActions hides panels 1 to 5, so the array needs at
        // least six entries.
        tutorialsUI[uiIndex].SetActive(true);
    }

    public void HideTutorialUI(int uiIndex)
    {
        tutorialsUI[uiIndex].SetActive(false);
    }

    public void HideAllTutorialUI()
    {
        for (int i = 0; i < tutorialsUI.Length; i++)
        {
            tutorialsUI[i].SetActive(false);
        }
    }

    public void DontShowAgain()
    {
        PlayerPrefs.SetInt("DontShowTutorials", 1);
        HideAllTutorialUI();
    }
}
