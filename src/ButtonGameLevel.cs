/*
 * Shows one level-select button whose state follows the player's progress in PlayerLevels. Refresh
 * sets the number, the lock overlay, whether the button is clickable and the earned stars. A click
 * on an unlocked level hides the menus and starts that level through GameManager.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TMPro;

public class ButtonGameLevel : MonoBehaviour
{
    /// <summary>
    /// Zero-based level index; the label shows it plus one, so level 0 reads 1.
    /// </summary>
    [Header("Params")]
    public int level;

    [Header("Fields")]
    public TextMeshProUGUI levelText;
    public Button button;

    public List<GameObject> victoryStars;
    public GameObject locked;
    public Animator animator;



    private void OnValidate()
    {

    }

    private void OnEnable()
    {
   
    }

    /// <summary>
    /// Changes nothing but the label until PlayerLevels and its data exist.
    /// </summary>
    public void Refresh()
    {
        if (levelText != null)
        {
            levelText.text = (level + 1).ToString();
        }

        if (PlayerLevels.instance != null && PlayerLevels.instance.playerData != null)
        {
            int victoryStarAmout = PlayerLevels.instance.GetVictoryStars(level);

            // All stars are cleared first, so a locked level shows none.
            for (int i = 0; i < victoryStars.Count; i++)
            {
                victoryStars[i].SetActive(false);
            }

            int playerGameLevel = PlayerLevels.instance.GetPlayerGameLevel();

            // A level is locked when its index is above the player's reached level; for example,
            // reached level 3 unlocks indexes 0 to 3.
            if (level > playerGameLevel)
            {                
                button.interactable = false;
            }
            else
            {                
                button.interactable = true;

                // victoryStars must hold at least as many entries as the star count returned for
                // this level.
                for (int i = 0; i < victoryStarAmout; i++)
                {
                    victoryStars[i].SetActive(true);
                }
            }

            if (level > playerGameLevel)
            {
                locked.SetActive(true);
            }
            else
            {
                locked.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Makes the button clickable and fires the animator's Deblock trigger; the lock overlay is
    /// left to Refresh.
    /// </summary>
    public void Deblock()
    {
        button.interactable = true;
        animator.SetTrigger("Deblock");
    }

    public void OnClickButtonGameLevel()
    {
        // Repeats the unlock check, so clicking a locked level, or any level before progress data
        // exists, does nothing.
        if (PlayerLevels.instance == null || PlayerLevels.instance.playerData == null || level > PlayerLevels.instance.GetPlayerGameLevel())
        {
            return;
        }

        UIManger.instance.HideMainMenu();
        UIManger.instance.HideGameLevelUI();

        GameManager.instance.StartPlay(level);

        Debug.Log("(ButtonGameLevel) Start Playing level = " + level);
    }

}
