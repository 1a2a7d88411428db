/*
 * Collects a sequence of code ids and, when asked, runs the one debug action whose configured id
 * list equals that sequence exactly, then clears the sequence. AddTapCode appends ids in input
 * order; ActionTapCode compares the whole sequence against each list, and a wrong length or a
 * mismatch at any position drops that candidate.
 */
using System.Collections.Generic;
using UnityEngine;

public class TapCode : MonoBehaviour
{
    public static TapCode instance;

    /// <summary>
    /// Ids entered since the last ActionTapCode call, in the order they were added.
    /// </summary>
    public List<int> entredSecretCodesIds = new List<int>();

    public List<int> testCodesIds;
    public List<int> createNewPlayerDataCodesIds;
    public List<int> resetDontShowTutorialsCodesIds;
    public List<int> disconnectFacebookIds;
    public List<int> disconnectGoogleIds;
    public List<int> showInterstitialAdIds;
    public List<int> startFacebookLoginIds;

    [Header("Fields")]
    public GameObject ReporterUI;

    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else if (instance != this)
        {
            Destroy(this);
        }
    }

    public void AddTapCode(int codeID)
    {
        entredSecretCodesIds.Add(codeID);
        Debug.Log("TapCode --> AddTapCode : " + codeID);
    }

    public void ActionTapCode()
    {
        // With nothing entered, it returns before matching and keeps the empty list.
        if (entredSecretCodesIds.Count == 0) return;

        // Each flag starts true and is cleared by the first position that fails, so a flag
        // survives only on a full match.
        bool isCreateNewPlayerDataCodes = true;
        bool isResetDontShowTutorialsCodes = true;
        bool isTestCodes = true;
        bool isDisconnectFacebookCodes = true;
        bool isDisconnectGoogleCodes = true;
        bool isShowInterstitialAdCodes = true;
        bool isStartFacebookLoginCodes = true;

        // The count test comes first so the || short-circuits before a shorter list is indexed;
        // for example, entered [2, 1] against [2, 1, 3] fails on length, while [2, 1, 3] against
        // [2, 1, 3] keeps the flag.
        for (int i = 0; i < entredSecretCodesIds.Count; i++)
        {
            // Is CreateNewPlayerData ?
            if (entredSecretCodesIds.Count != createNewPlayerDataCodesIds.Count || entredSecretCodesIds[i] != createNewPlayerDataCodesIds[i]) isCreateNewPlayerDataCodes = false;

            // Is ResetDontShowTutorials ?
            if (entredSecretCodesIds.Count != resetDontShowTutorialsCodesIds.Count || entredSecretCodesIds[i] != resetDontShowTutorialsCodesIds[i]) isResetDontShowTutorialsCodes = false;

            // Is Cheats codes ?
            if (entredSecretCodesIds.Count != testCodesIds.Count || entredSecretCodesIds[i] != testCodesIds[i]) isTestCodes = false;

            // Is disconnectFacebook ?
            if (entredSecretCodesIds.Count != disconnectFacebookIds.Count || entredSecretCodesIds[i] != disconnectFacebookIds[i]) isDisconnectFacebookCodes = false;

            // Is disconnectGoogle ?
            if (entredSecretCodesIds.Count != disconnectGoogleIds.Count || entredSecretCodesIds[i] != disconnectGoogleIds[i]) isDisconnectGoogleCodes = false;

            // Is showInterstitialAd ?
            if (entredSecretCodesIds.Count != showInterstitialAdIds.Count || entredSecretCodesIds[i] != showInterstitialAdIds[i]) isShowInterstitialAdCodes = false;

            // Is startFacebookLogin ?
            if (entredSecretCodesIds.Count != startFacebookLoginIds.Count || entredSecretCodesIds[i] != startFacebookLoginIds[i]) isStartFacebookLoginCodes = false;
        }

        // Only one action runs: if two lists are equal, the earlier branch in this chain wins.
        if (isCreateNewPlayerDataCodes)
        {
            Debug.Log("(TapCode) CreateNewPlayerData = true");
            PlayerLevels.instance.playerData = SaveSystem.instance.CreateNewPlayerData();
        }
        else if (isResetDontShowTutorialsCodes)
        {
            Debug.Log("(TapCode) ResetDontShowTutorials");
            // Writing 0 lets tutorial steps 1 to 5 act again on the next launch, since
            // TutorialActions skips them only while this key is 1.
            PlayerPrefs.SetInt("DontShowTutorials", 0);
            Application.Quit();
        }
        else if (isTestCodes)
        {
            Debug.Log("(TapCode) Test");

            if (ReporterUI != null)
                ReporterUI.SetActive(true);

            // Grants 1500 gems and 1500 crowns, saves the player, then shows both rewards.
            UIManger.instance.AddGem(1500);
            UIManger.instance.AddCrown(1500);
            SaveSystem.instance.SavePlayer();
            UIManger.instance.ShowReward(ResourceType.Gems, 1500);
            UIManger.instance.ShowReward(ResourceType.Crowns, 1500);
        }
        else if(isDisconnectFacebookCodes)
        {
            Debug.Log("(TapCode) disconnectFacebook");
            FacebookManager.instance.Logout();
        }
        else if (isDisconnectGoogleCodes)
        {
            GooglePlayGamesManager.instance.Logout();
            Debug.Log("(TapCode) disconnectGoogle");
        }
        else if(isShowInterstitialAdCodes)
        {
            AdManager.instance.RequestInterstitial();
            Debug.Log("(TapCode) showInterstitialAd");
        }
        else if (isStartFacebookLoginCodes)
        {
            FacebookManager.instance.StartLogin((result) => { 
                Debug.Log("<b>(TapCode) + facebook login = " + result + "</b>");
            });
            Debug.Log("(TapCode) startFacebookLogin");
        }

        // Reset Entred codes
        entredSecretCodesIds = new List<int>();
    }
}
