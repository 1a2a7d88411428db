/*
 * Drives the game's on-screen interface from one scene-wide singleton: it toggles panels, writes
 * score, gem and crown counts into every bound text, and reports opened windows as PlayFab events.
 * During a run, LateUpdate fills the level progress bar, and gameplay code calls AddScore, AddGem
 * and the other resource methods, each of which ends in RefreshGameUI. At a death,
 * StartShowKeepRunningUI counts down a revive offer before DefeatLevel. The wheel screen previews
 * skins on the player, and the game-level map moves the avatar between level buttons. Delayed work
 * runs through Invoke by method name and through coroutines whose handles are kept in fields so
 * they can be stopped.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using PlayFab.ClientModels;
using UnityEngine.Networking;

public class UIManger : MonoBehaviour
{
    /// <summary>
    /// Singleton set in Awake, which other scripts use to reach these UI methods without holding a
    /// reference.
    /// </summary>
    public static UIManger instance;

    [Header("Resources Prefabs")]
    public GameObject scoreFloatingText;
    public GameObject gemsFloatingText;
    public GameObject crownsFloatingText;

    [Header("Fields : Common")]
    public GameObject canvas;
    /// <summary>
    /// Each list below holds every text or image that mirrors the same value, so one refresh loop
    /// updates all copies at once.
    /// </summary>
    public List<TextMeshProUGUI> versionTexts;
    public List<RawImage> avatarsRawImage;
    public List<TextMeshProUGUI> playerDisplayNames;

    [Header("Fields : Game UI")]
    public GameObject gameUI;
    public Image invincibleProgressFill;
    public Animator invincibleUIAnimator;
    public GameObject perfectUI;
    public TextMeshProUGUI perfectAmountText;
    public Image gameLevelProgressBar;
    public List<TextMeshProUGUI> scoreTexts;
    public List<TextMeshProUGUI> gemsTexts;
    public List<TextMeshProUGUI> crownsTexts;
    public List<TextMeshProUGUI> modifierTexts;
    public Animator scoreTextAnim;

    [Header("Fields : Main Menu")]
    public GameObject mainMenuUI;
    public GameObject upgradesAvailableUI;
    public TextMeshProUGUI mainMenuHiscoreText;
    public TextMeshProUGUI upgradesAvailableText;

    [Header("Fields : Reward")]
    public GameObject RewardUI;
    public GameObject rewardGemsUI;
    public GameObject rewardCrownsUI;

    [Header("Fields : Hight Score")]
    public GameObject hightScoreUI;
    public List<TextMeshProUGUI> hightScoreTexts;

    [Header("Fields : LeaderBoards")]
    public GameObject leaderboardsUI;
    public GameObject leaderboardsContentUI;
    public GameObject leaderboardPlayerButtonPrefab;

    [Header("Fields : Wheels")]
    public GameObject wheelsUI;
    public GameObject wheelFeatureButtonPrefab;
    public GameObject wheelsButtonsContentUI;
    public TextMeshProUGUI wheelNameText;
    public GameObject wheelFeaturesScrollView;
    public GameObject wheelUnlockUI;
    public TextMeshProUGUI wheelUnlockCostCrownsText;
    public TextMeshProUGUI wheelWatchAdsText;
    public TextMeshProUGUI countWatchedAdsText;
    public GameObject unlockWheelAnimationUI;
    public Image unlockWheelProgressAdsFill;

    [Header("Fields : Loading")]
    public GameObject loadingUI;

    [Header("Fields : Message Box")]
    public GameObject messageBoxUI;
    public TextMeshProUGUI messageBoxTitleText;
    public TextMeshProUGUI messageBoxMessageText;

    [Header("Fields : Account")]
    public GameObject accountUI;
    public GameObject accountInviteToLoginFacebook;
    public GameObject accountInviteToLoginGoogle;
    public GameObject accountInviteToLoginText;

    [Header("Fields : Options")]
    public GameObject optionsUI;

    [Header("Fields : Game Level")]
    public GameObject gameLevelUI;
    public ScrollRect gameLevelScrollRect;
    public Transform playerAvatarPosition;
    /// <summary>
    /// Added to a level button's world position to place the avatar 35 units above it, both when
    /// the map opens and during the level-up move.
    /// </summary>
    Vector3 buttonGameLevelsOffsetPosition = new Vector3(0, 35);
    public List<ButtonGameLevel> buttonGameLevels;
    public RectTransform gameLevelMapBackground;
    
    [Header("Fields : Death UI")]
    public Image keepRunningTimerFill;
    public GameObject keepRunningUI;
    public GameObject deathUI;
    public TextMeshProUGUI deathScoreText;
    public TextMeshProUGUI deathGemsText;
    public TextMeshProUGUI deathCrownsText;
    public TextMeshProUGUI keepRunningCostText;

    [Header("Fields : Victory UI")]
    public GameObject victoryUI;
    public TextMeshProUGUI victoryScoreText;
    public TextMeshProUGUI victoryGemsText;
    public TextMeshProUGUI victoryCrownsText;
    public GameObject[] victoryStars;

    /// <summary>
    /// Handle of the running floating-text and auto-hide coroutine, kept so ShowReward can stop it
    /// before starting a new one.
    /// </summary>
    IEnumerator CreateFloatingResourceTextCoroutine;
    /// <summary>
    /// Camera state and main menu visibility saved by ShowWheelsUI and restored by HideWheelsUI.
    /// </summary>
    CameraState oldCameraState;
    bool oldEnabledMainMenu = false;

    /// <summary>
    /// Seconds the revive offer stays open; also the divisor of the countdown fill in
    /// StartShowKeepRunningUI.
    /// </summary>
    float keepRunningTime = 6f;

    bool isPlayerInvincible = false;
    /// <summary>
    /// Wheel that was selected when the wheel screen opened; HideWheelsUI previews it again if the
    /// player leaves on a locked wheel.
    /// </summary>
    int oldSelectedWheelIndex;

    private void Awake()
    {
        // The first instance claims the singleton; a later duplicate destroys only this component,
        // not its GameObject, so the existing instance stays the one other scripts reach.
        if (instance == null)
        {
            instance = this;
        }
        else if (instance != this)
        {
            Destroy(this);
        }
    }

    private void Start()
    {
        // The main menu is shown first on every scene start; the level map below opens on top of
        // it when a finished level sent the player back here.
        ShowMainMenu();

        if (Global.showGameLevelUIOnEnable)
        {
            StartCoroutine(ContinueGameLevelUI());

            // An interstitial is requested only on even play counts: 0, 2, 4 and so on, but not 1
            // or 3.
            if (Global.countPlayedGameLevel % 2 == 0)
            {
                AdManager.instance.RequestInterstitial();
            }
        }
        // The flag is cleared right after being read, so a later scene start opens the plain main
        // menu unless the flag is set again.
        Global.showGameLevelUIOnEnable = false;

        perfectUI.SetActive(false);

        upgradesAvailableUI.SetActive(false);          

        // Profile refresh may start a PlayFab login, and RefreshGameUI returns early while player
        // data is still null, so both are safe to call before loading ends.
        RefreshPlayerProfile();
        RefreshGameUI();
    }

    IEnumerator ContinueGameLevelUI()
    {
        // The map reads PlayerLevels to place the avatar, so this waits until that singleton
        // exists and then gives the scene another 0.3 seconds before opening the map.
        yield return new WaitUntil(() => PlayerLevels.instance != null);
        yield return new WaitForSeconds(0.3f);

        ShowGameLevelUI();
    }

    private void LateUpdate()
    {
        if (GameManager.instance.isGameStarted)
        {
            // The track length is the number of tiles in the level pattern minus one, times the
            // tile length. For example, 11 tiles of length 10 give 100, and a player at z = 25
            // then shows a 0.25 fill.
            float progressGameLevelLength = (TileManager.instance.gameLevels[GameManager.instance.playGameLevel].patternGameLevel.Length - 1) * TileManager.instance.tileLenght;
            float progress = 0;

            // An empty or one-tile pattern gives a length of 0; the check keeps the fill at 0
            // instead of dividing by zero.
            if (progressGameLevelLength != 0)
            {
                progress = (GameManager.instance.playerMotor.transform.position.z) / progressGameLevelLength;
            }
            gameLevelProgressBar.fillAmount = progress;
        }
    }

    /// <summary>
    /// Coroutine handles are public so other scripts can stop the avatar move or the revive
    /// countdown.
    /// </summary>
    public IEnumerator movingPlayerAvatarCoroutine;
    public IEnumerator keepRunningCoroutine;

    // Visual UI game
    #region Visual UI Game
    #region Start Game
    public void ShowGameUI()
    {
        gameUI.SetActive(true);
        PlayfabManager.instance.EventOpenWindow("Game", "");
    }

    public void HideGameUI()
    {
        gameUI.SetActive(false);
    }

    /// <summary>
    /// The score is changed on GameManager, which owns it; this class only triggers the score
    /// animation and redraws every score text.
    /// </summary>
    public void AddScore(int amount)
    {
        GameManager.instance.score += amount;
        scoreTextAnim.SetTrigger("Animate");

        RefreshGameUI();
    }

    public void AddGem(int amount)
    {
        PlayerLevels.instance.playerData.gems += amount;
        // The achievement fires only when the gems gained this run equal exactly 50. With
        // startingGems 100, it fires when gems reach 150; a single add that goes from 148 to 152
        // does not trigger it.
        if (PlayerLevels.instance.playerData.gems - GameManager.instance.startingGems == 50)
        {
            GooglePlayGamesManager.UnlockAchievement("YOUR_ACHIEVEMENT_ID");
        }

        RefreshGameUI();
    }

    /// <summary>
    /// There is no lower bound here; callers such as OnClickResourcesUnlockWheel check the balance
    /// before subtracting.
    /// </summary>
    public void SubstactGem(int amount)
    {
        PlayerLevels.instance.playerData.gems -= amount;
        RefreshGameUI();
    }

    public void AddCrown(int amount)
    {
        PlayerLevels.instance.playerData.crowns += amount;
        RefreshGameUI();
    }

    public void SubstactCrown(int amount)
    {
        PlayerLevels.instance.playerData.crowns -= amount;
        RefreshGameUI();
    }

    public void RefreshGameUI()
    {
        // Player data may not be loaded yet at scene start; returning early leaves the texts as
        // they are until a later call.
        if (PlayerLevels.instance.playerData == null)
        {
            return;
        }

        for (int i = 0; i < scoreTexts.Count; i++)
        {
            scoreTexts[i].text = GameManager.instance.score.ToString();
        }
        for (int i = 0; i < gemsTexts.Count; i++)
        {
            gemsTexts[i].text = PlayerLevels.instance.playerData.gems.ToString();
        }
        for (int i = 0; i < crownsTexts.Count; i++)
        {
            crownsTexts[i].text = PlayerLevels.instance.playerData.crowns.ToString();
        }


        Invincible invincible = GameManager.instance.playerMotor.invincible;

        // The invincibility charge bar is written only while the player is not invincible, so the
        // bar stays where it was while invincibility is active. For example, a value of 30 with a
        // max of 60 shows half full.
        if (invincible.isInvincible == false)
        {
            invincibleProgressFill.fillAmount = invincible.invincibleValue / invincible.invincibleMaxValue;
        }
    }

    /// <summary>
    /// Stores the multiplier on GameManager and shows it with one decimal: 1.5 gives "x1.5", and 2
    /// gives "x2.0".
    /// </summary>
    public void UpdateModifier(float _modifierAmount)
    {
        GameManager.instance.modifierAmount = _modifierAmount;

        for (int i = 0; i < modifierTexts.Count; i++)
        {
            modifierTexts[i].text = "x" + _modifierAmount.ToString("0.0");
        }
    }
    #endregion
    #region Hight Score
    public void SetHightScore(int score)
    {
        for (int i = 0; i < hightScoreTexts.Count; i++)
        {
            // The third entry, at index 2, shows only the number, while every other entry gets the
            // "Hight Score : " prefix, so the order of the list in the inspector matters.
            if (i != 2)
            {
                hightScoreTexts[i].text = "Hight Score : " + score;
            }
            else
            {
                hightScoreTexts[i].text = score.ToString(); ;
            }
        }
    }

    public void ShowHightScore(bool show = true)
    {
        // The texts are refreshed even when show is false, so hiding the panel also brings its
        // values up to date.
        SetHightScore(PlayerLevels.instance.playerData.hightScore);
        hightScoreUI.SetActive(show);

        if (show)
        {
            PlayfabManager.instance.EventOpenWindow("Hightscore", PlayerLevels.instance.playerData.hightScore.ToString());
        }
    }
    #endregion
    #region Common

    public void SetPlayerDisplayNames(string displayName)
    {
        for (int i = 0; i < playerDisplayNames.Count; i++)
        {
            playerDisplayNames[i].text = displayName;
        }
    }

    public void SetAvatarsImage(string MediaUrl)
    {
        StartCoroutine(DownloadAvatarsImage(MediaUrl));
    }

    IEnumerator DownloadAvatarsImage(string MediaUrl)
    {
        using UnityWebRequest request = UnityWebRequestTexture.GetTexture(MediaUrl);
        yield return request.SendWebRequest();
        // On a network or HTTP error, the error is only logged and the avatar images keep whatever
        // texture and visibility they already had.
        if (request.isNetworkError || request.isHttpError)
        {
            Debug.Log(request.error);
        }
        else
        {
            for (int i = 0; i < avatarsRawImage.Count; i++)
            {
                // The same downloaded texture is shared by every avatar image, which is then made
                // visible.
                avatarsRawImage[i].texture = ((DownloadHandlerTexture)request.downloadHandler).texture;

                avatarsRawImage[i].gameObject.SetActive(true);
            }

        }
    }
    #endregion
    #region MainMenuUI
    public void ShowMainMenu()
    {
        // The refresh is delayed 0.2 seconds by method name through Invoke, so renaming
        // RefreshMainMenu would silently break it.
        Invoke("RefreshMainMenu", 0.2f);

        mainMenuUI.SetActive(true);
        mainMenuUI.GetComponent<Animator>().SetTrigger("Show");
    }

    public void HideMainMenu()
    {
        mainMenuUI.GetComponent<Animator>().SetTrigger("Hide");
        // The delay lets the "Hide" animation play before the object is turned off; an inactive
        // object's Animator would not play it.
        Invoke("DesactivateMainMenu", 0.45f);
    }

    void DesactivateMainMenu()
    {
        mainMenuUI.SetActive(false);
    }

    public void RefreshMainMenu()
    {
        for (int i = 0; i < versionTexts.Count; i++)
        {
            versionTexts[i].text = "v "+Application.version;
        }

        mainMenuHiscoreText.text = "Hight Score : " + PlayerLevels.instance.playerData.hightScore;


        // The badge appears only for a positive count; zero or a negative result hides it.
        int upgradesAvailable = PlayerLevels.instance.GetUpgradesAvailable(-1);

        if (upgradesAvailable <= 0)
        {
            upgradesAvailableUI.SetActive(false);
            return;
        }
        else
        {
            upgradesAvailableUI.SetActive(true);

            upgradesAvailableText.text = upgradesAvailable.ToString();
        }
    }

    #endregion
    #region Reward
    public void ShowReward(ResourceType ressourceType, int amount)
    {
        string messageAmount = "";
        // Only Gems and Crowns switch the reward panels. Any other type leaves both panels as they
        // were and sends an empty resource name in the event.
        if (ressourceType == ResourceType.Gems)
        {
            rewardGemsUI.SetActive(true);
            rewardCrownsUI.SetActive(false);

            rewardGemsUI.GetComponentInChildren<TextMeshProUGUI>().text = "+ " + amount;

            messageAmount = "Gems";
        }
        else if (ressourceType == ResourceType.Crowns)
        {
            rewardGemsUI.SetActive(false);
            rewardCrownsUI.SetActive(true);

            rewardCrownsUI.GetComponentInChildren<TextMeshProUGUI>().text = "+ " + amount;

            messageAmount = "Crowns";
        }

        RewardUI.SetActive(true);

        // A new reward stops the previous one, so an earlier reward's timer cannot hide the new
        // reward's panel.
        if (CreateFloatingResourceTextCoroutine != null)
        {
            StopCoroutine(CreateFloatingResourceTextCoroutine);
        }

        CreateFloatingResourceTextCoroutine = CreateFloatingResourcesText(ressourceType, amount);
        StartCoroutine(CreateFloatingResourceTextCoroutine);

        PlayfabManager.instance.EventOpenWindow("Reward", messageAmount + " : " + amount);
    }

    IEnumerator CreateFloatingResourcesText(ResourceType resourceType, int amount)
    {
        // The number of floating texts is scaled down for large rewards. For example, 1500 gives
        // 15 texts, 250 gives 25, and 30 gives 30. At 0.05 seconds each, 15 texts take 0.75
        // seconds before the 2-second wait and the hide.
        int _amount = amount;
        if (amount >= 1000)
        {
            _amount = amount / 100;
        }
        else if (amount >= 40)
        {
            _amount = amount / 10;
        }
        for (int i = 0; i < _amount; i++)
        {
            CreateFloatingResourceText(resourceType, "+");
            yield return new WaitForSeconds(0.05f);
        }

        yield return new WaitForSeconds(2f);
        HideReward();
    }

    public void HideReward()
    {
        RewardUI.SetActive(false);
    }

    /// <summary>
    /// Any type other than Gems uses the crown prefab. Each text is parented to the canvas and
    /// destroyed after 2.5 seconds, so no pooling or cleanup is needed.
    /// </summary>
    public void CreateFloatingResourceText(ResourceType ressourceType, string AmountText)
    {
        GameObject floatingText;
        if (ressourceType == ResourceType.Gems)
        {
            floatingText = gemsFloatingText;
        }
        else
        {
            floatingText = crownsFloatingText;
        }


        GameObject ftxtg = Instantiate(floatingText, Vector3.zero, new Quaternion(0, 0, 0, 0), canvas.transform);
        ftxtg.GetComponentInChildren<TextMeshProUGUI>().text = AmountText;

        Destroy(ftxtg, 2.5f);
    }

    public void CreateFloatingScoreText(string AmountText)
    {
        GameObject ftxtg = Instantiate(scoreFloatingText, Vector3.zero, new Quaternion(0, 0, 0, 0), canvas.transform);
        ftxtg.GetComponentInChildren<TextMeshProUGUI>().text = AmountText;

        Destroy(ftxtg, 2.5f);
    }
    #endregion
    #region Leaderboard
    public void ShowLeaderboards()
    {
        leaderboardsUI.SetActive(true);
        RefreshLeaderboardsUI();

        PlayfabManager.instance.EventOpenWindow("Leaderboards", "");
    }

    public void ShowGoogleLeaderboards()
    {
        PlayfabManager.instance.EventOpenWindow("Google Leaderboards", "");
        GooglePlayGamesManager.LeaderboardsUI();
    }

    void RefreshLeaderboardsUI()
    {
        // The loading overlay also hides itself after 8 seconds (see ShowLoadingUI), so it cannot
        // stay up if the callback never comes.
        ShowLoadingUI();

        PlayfabManager.instance.GetLeaderboard(null, (result) =>
          {
              HideLoadingUI();
              if (result)
              {
                  // Old rows are removed before new ones are built. Destroy takes effect at the
                  // end of the frame, so old and new rows briefly coexist under the content
                  // object.
                  foreach (Transform child in leaderboardsContentUI.transform)
                  {
                      Destroy(child.gameObject);
                  }

                  int i = 0;
                  foreach (PlayerLeaderboardEntry row in PlayfabManager.instance.playerLeaderboards)
                  {
                      // Create Player Buttons
                      LeaderboardPlayerButton leaderboardPlayerButton = Instantiate(leaderboardPlayerButtonPrefab, leaderboardsContentUI.transform).GetComponent<LeaderboardPlayerButton>();
                      // Each row gets its zero-based index in the PlayFab leaderboard list and
                      // fills itself from that entry in Refresh.
                      leaderboardPlayerButton.PlayerPosition = i;
                      leaderboardPlayerButton.Refresh();

                      i++;
                  }
              }
          });
    }

    public void HideLeaderboards()
    {
        leaderboardsUI.SetActive(false);
    }
    #endregion
    #region Achievements
    public void ShowAchievements()
    {
        PlayfabManager.instance.EventOpenWindow("Achievements", "");

        GooglePlayGamesManager.ShowAchievementsUI();
    }
    #endregion
    #region Wheels and Features
    public void ShowWheelsUI()
    {
        // Change Camera
        oldCameraState = CameraController.instance.cameraState;
        CameraController.instance.ChangeCameraState(CameraState.FollowProfile);

        // Stop Display Main Menu
        oldEnabledMainMenu = mainMenuUI.activeInHierarchy;
        HideMainMenu();

        wheelsUI.SetActive(true);

        this.oldSelectedWheelIndex = PlayerLevels.instance.playerData.selectedWheelIndex;
        PreviewWheel(PlayerLevels.instance.playerData.selectedWheelIndex);

        PlayfabManager.instance.EventOpenWindow("Wheels", "");
    }

    public void HideWheelsUI()
    {
        // Change Camera
        CameraController.instance.ChangeCameraState(oldCameraState);

        // Start Display Main Menu
        if (oldEnabledMainMenu)
        {
            ShowMainMenu();
        }

        // Leaving on a locked wheel previews the wheel saved on open again.
        if (!PlayerLevels.instance.IsWheelDeblocked(PlayerLevels.instance.playerData.selectedWheelIndex))
        {
            PreviewWheel(oldSelectedWheelIndex);
        }

        // This turns off the invincibility visual that PreviewWheel forces on for the showcase.
        GameManager.instance.playerMotor.invincible.isInvincible = false;
        GameManager.instance.playerMotor.invincible.ChangeVisual();

        wheelsUI.SetActive(false);
    }

    public void SetupWheelsButtons()
    {
        foreach (Transform child in wheelsButtonsContentUI.transform)
        {
            Destroy(child.gameObject);
        }

        // One feature button is built per feature template, and its FeatureId is the template's
        // index.
        for (int i = 0; i < SaveSystem.instance.playerFeaturesTemplate.Length; i++)
        {

            PlayerFeatureButton playerFeatureButton = Instantiate(wheelFeatureButtonPrefab, wheelsButtonsContentUI.transform).GetComponent<PlayerFeatureButton>();
            playerFeatureButton.FeatureId = i;
            playerFeatureButton.Refresh();
        }
    }

    public void OnClickPreviewWheel(int nextInt)
    {
        PlayerMotor playerMotor = GameManager.instance.playerMotor;
        int newPlayerTemplateSkinIndex = PlayerLevels.instance.playerData.selectedWheelIndex + nextInt;
        int allPlayerTemplatesLenght = SaveSystem.instance.playerTemplates.Length;

        // Check if next wheel available
        if (nextInt > 0 && newPlayerTemplateSkinIndex > allPlayerTemplatesLenght - 1)
        {
            newPlayerTemplateSkinIndex = 0;
        }

        // Check if previous wheel available
        if (nextInt < 0 && newPlayerTemplateSkinIndex < 0)
        {
            newPlayerTemplateSkinIndex = allPlayerTemplatesLenght - 1;
        }

        PreviewWheel(newPlayerTemplateSkinIndex);
        PlayfabManager.instance.EventOpenWindow("PreviewWheel", newPlayerTemplateSkinIndex.ToString());
    }

    public void PreviewWheel(int wheelIndex)
    {
        GameManager.instance.playerMotor.LoadSkin(wheelIndex);

        // The current invincible flag is recorded, then forced on so the previewed wheel shows its
        // invincible look.
        isPlayerInvincible = GameManager.instance.playerMotor.invincible.isInvincible;
        GameManager.instance.playerMotor.invincible.isInvincible = true;
        GameManager.instance.playerMotor.invincible.ChangeVisual();

        wheelNameText.text = SaveSystem.instance.playerTemplates[wheelIndex].name;

        // An unlocked wheel shows its feature buttons, and a locked one shows the unlock panel
        // with its crown and ad costs.
        if (PlayerLevels.instance.IsWheelDeblocked(wheelIndex))
        {
            SetupWheelsButtons();

            wheelFeaturesScrollView.SetActive(true);
            wheelUnlockUI.SetActive(false);
        }
        else
        {
            wheelFeaturesScrollView.SetActive(false);
            wheelUnlockUI.SetActive(true);

            RefreshCostUnlockPreviewWheel();
        }
    }

    public void RefreshCostUnlockPreviewWheel()
    {
        // The index is read from player data, not passed in, so this shows the costs for whatever
        // wheel is selected when it runs.
        int wheelIndex = PlayerLevels.instance.playerData.selectedWheelIndex;

        int deblockWatchAdsCost = SaveSystem.instance.playerTemplates[wheelIndex].deblockWatchAdsCost;
        int watchedAdsWheelsDeblockCount = PlayerLevels.instance.playerData.watchedAdsWheelsDeblock[wheelIndex];

        int deblockCostCrown = SaveSystem.instance.playerTemplates[wheelIndex].deblockCostCrown;

        wheelWatchAdsText.text = string.Format("Or Watch {0} ADS to unlock this wheel.", deblockWatchAdsCost);
        wheelUnlockCostCrownsText.text = deblockCostCrown.ToString();
        countWatchedAdsText.text = watchedAdsWheelsDeblockCount + "/" + deblockWatchAdsCost;

        // The float casts avoid integer division. For example, 2 of 5 ads watched gives a 0.4
        // fill, where integer division would give 0.
        unlockWheelProgressAdsFill.fillAmount = (float)watchedAdsWheelsDeblockCount / (float)deblockWatchAdsCost;
    }

    public void OnClickResourcesUnlockWheel()
    {
        int wheelIndex = PlayerLevels.instance.playerData.selectedWheelIndex;
        int deblockCostCrown = SaveSystem.instance.playerTemplates[wheelIndex].deblockCostCrown;

        // Crowns are taken only when the balance covers the cost. The unlock is saved at once, and
        // PreviewWheel is called again to swap the unlock panel for the feature list. Otherwise,
        // the purchase menu opens at entry 0.
        if (PlayerLevels.instance.playerData.crowns >= deblockCostCrown)
        {
            SubstactCrown(deblockCostCrown);
            PlayerLevels.instance.playerData.wheelsDeblocked[wheelIndex] = true;
            SaveSystem.instance.SavePlayer(null);

            PlayfabManager.instance.EventUnlockedWheel("UnlockWheelWithCroun", wheelIndex.ToString(), deblockCostCrown.ToString());

            PreviewWheel(wheelIndex);
        }
        else
        {
            Purchase.instance.ShowMenu(0);
        }
    }

    public void OnClickWatchAdsUnlockWheel()
    {
        AdManager.instance.WatchVideoUnlockWheel();

        // In the editor, the watched-ad confirmation is called directly right after the ad
        // request.
        if (Application.isEditor == true)
        {
            PlayerLevels.instance.ConfirmWatchedAdsUnlockWheel();
        }
    }
    #endregion
    #region Account
    public void ShowAccountUI()
    {
        accountUI.SetActive(true);
        RefreshAccountUI();

        PlayfabManager.instance.EventOpenWindow("Account", "");
    }

    public void RefreshAccountUI()
    {
        // Without a PlayFab id there is no account to link, so every login invite is hidden.
        if (string.IsNullOrEmpty(PlayfabManager.instance.playFabId))
        {
            accountInviteToLoginFacebook.SetActive(false);
            accountInviteToLoginGoogle.SetActive(false);
            accountInviteToLoginText.SetActive(false);
            return;
        }

        // Any exception while reading the account info hides the Facebook invite instead of
        // showing it.
        try
        {
            if (PlayfabManager.instance.acountInfo.FacebookInfo == null || string.IsNullOrEmpty(PlayfabManager.instance.acountInfo.FacebookInfo.FacebookId))
            {
                accountInviteToLoginFacebook.SetActive(true);
            }
            else
            {
                accountInviteToLoginFacebook.SetActive(false);
            }
        }
        catch (System.Exception)
        {
            accountInviteToLoginFacebook.SetActive(false);
        }


        // Google Login
        try
        {
            if (PlayfabManager.instance.acountInfo.GoogleInfo == null || string.IsNullOrEmpty(PlayfabManager.instance.acountInfo.GoogleInfo.GoogleId))
            {
                accountInviteToLoginGoogle.SetActive(true);
            }
            else
            {
                accountInviteToLoginGoogle.SetActive(false);
            }
        }
        catch (System.Exception)
        {
            accountInviteToLoginGoogle.SetActive(false);
        }




        // The shared invite text is shown only while at least one of the two invite buttons is
        // active.
        if (!accountInviteToLoginFacebook.activeSelf && !accountInviteToLoginGoogle.activeSelf)
        {
            accountInviteToLoginText.SetActive(false);
        }
        else
        {
            accountInviteToLoginText.SetActive(true);
        }
    }

    public void HideAccountUI()
    {
        accountUI.SetActive(false);
    }

    public void OnClickConnectFacebook()
    {
        ShowLoadingUI();

        // The loading overlay and the invite are cleared whatever the login result is.
        FacebookManager.instance.StartLogin((result) =>
        {
            HideLoadingUI();
            accountInviteToLoginFacebook.SetActive(false);
        });
    }

    public void OnClickConnectGoogle()
    {
        ShowLoadingUI();

        GooglePlayGamesManager.StartLogin((result) =>
        {
            HideLoadingUI();
            accountInviteToLoginGoogle.SetActive(false);
        });
    }
    #endregion
    #region Options
    public void ShowOptionsUI()
    {
        optionsUI.SetActive(true);
        PlayfabManager.instance.EventOpenWindow("Options", "");
    }

    public void HideOptionsUI()
    {
        optionsUI.SetActive(false);
    }
    #endregion
    #region GameLevel
    public void ShowGameLevelUI()
    {
        gameLevelUI.SetActive(true);
        RefreshGameLevelUI();

        PlayfabManager.instance.EventOpenWindow("GameLevel", "");
    }

    public void RefreshGameLevelUI()
    {
        // Place Player Avatar
        int playerGameLevel = PlayerLevels.instance.GetPlayerGameLevel();
        // The avatar is placed only when the player's level has a matching button; past the last
        // button it stays where it was.
        if (playerGameLevel < buttonGameLevels.Count)
        {
            playerAvatarPosition.position = buttonGameLevels[playerGameLevel].transform.position + buttonGameLevelsOffsetPosition;
            GameLevelScrollbarFocusOnPLayerGameLevel();
        }

        // Refresh all buttons
        for (int i = 0; i < buttonGameLevels.Count; i++)
        {
            buttonGameLevels[i].Refresh();
        }


        if (Global.animateLevelUpGameLevelUI == true)
        {
            Debug.Log("<b><color=green>animateLevelUpGameLevelUI == true</color></b>");

            // The flag is cleared before the delayed animation, so the level-up move plays only
            // once per set.
            Global.animateLevelUpGameLevelUI = false;
            Invoke("AnimateLevelUpGameLevelUI", 0.3f);
        }
    }

    public void AnimateLevelUpGameLevelUI()
    {
        //Go to next game level ui
        movingPlayerAvatarCoroutine = StartMovingPlayerAvatarCoroutine();
        StartCoroutine(movingPlayerAvatarCoroutine);
    }

    public IEnumerator StartMovingPlayerAvatarCoroutine()
    {
        // The avatar starts on the previous level's button and moves to the current one, so the
        // player level must be at least 1 and less than the button count.
        int _gameLevel = PlayerLevels.instance.GetPlayerGameLevel();

        playerAvatarPosition.position = buttonGameLevels[_gameLevel - 1].transform.position + buttonGameLevelsOffsetPosition;
        Vector3 targetPosition = buttonGameLevels[_gameLevel].transform.position + buttonGameLevelsOffsetPosition;

        // The target button stays non-interactive during the move until Deblock runs at the end.
        buttonGameLevels[_gameLevel].button.interactable = false;
        GameLevelScrollbarFocusOnPLayerGameLevel();

        yield return new WaitForSeconds(0.3f);


        Debug.Log("<b>StartMovingPlayerAvatarCoroutine()</b> _gameLevel = " + _gameLevel + " playerAvatarPosition.position = " + playerAvatarPosition.position + " targetPosition = " + targetPosition);
        Debug.Log("<b>-------------->()</b> buttonGameLevels[_gameLevel-1] = " + buttonGameLevels[_gameLevel - 1].name + " buttonGameLevels[_gameLevel].name = " + buttonGameLevels[_gameLevel].name);

        // Speed 100 means units per second along the path, so a 200-unit gap takes about 2
        // seconds.
        yield return MoveFromTo(playerAvatarPosition, playerAvatarPosition.position, targetPosition, 100);

        Debug.Log("End StartMovingPlayerAvatarCoroutine() playerAvatarPosition.position = " + playerAvatarPosition.position + " targetPosition = " + targetPosition);

        // Deblock the LevelButton
        buttonGameLevels[_gameLevel].Deblock();
    }
    IEnumerator MoveFromTo(Transform objectToMove, Vector3 a, Vector3 b, float speed)
    {
        // Each fixed step advances t by speed divided by distance, times fixedDeltaTime. For
        // example, speed 100, distance 200 and fixedDeltaTime 0.02 give 0.01 per step, about 100
        // steps. If a equals b, the step is infinite and the first Lerp already lands on b.
        float step = (speed / (a - b).magnitude) * Time.fixedDeltaTime;
        float t = 0;
        while (t <= 1.0f)
        {
            t += step;
            objectToMove.position = Vector3.Lerp(a, b, t);
            yield return new WaitForFixedUpdate();
        }
        // Snaps exactly onto b, since the last t usually goes past 1.
        objectToMove.position = b;
    }

    public void GameLevelScrollbarFocusOnPLayerGameLevel()
    {
        int playerGameLevel = PlayerLevels.instance.GetPlayerGameLevel();

        // The index must have a button, or the list lookup throws.
        GameLevelScrollbarFocus(buttonGameLevels[playerGameLevel]);
    }

    public void GameLevelScrollbarFocus(ButtonGameLevel _buttonGameLevel)
    {
        // The map background is shifted so the focused button sits 300 units below the top. For
        // example, a height of 4000 and a button y of 1200 give an offset of 2500.
        Vector2 focusPosition = new Vector2(0, gameLevelMapBackground.sizeDelta.y - _buttonGameLevel.transform.GetComponent<RectTransform>().anchoredPosition.y - 300);
        gameLevelMapBackground.anchoredPosition = focusPosition;
    }

    public void GameLevelScrollbarCallBack(float value)
    {

    }

    public void HideGameLevelUI()
    {
        gameLevelUI.SetActive(false);
    }
    #endregion
    #region Loading
    public void ShowLoadingUI()
    {
        loadingUI.GetComponent<Animator>().SetTrigger("Show");
        loadingUI.SetActive(true);

        // Each show restarts the 8-second auto-hide, so an earlier show's timer cannot hide a
        // newer loading screen early.
        CancelInvoke("HideLoadingUI");
        Invoke("HideLoadingUI", 8);
    }

    public void HideLoadingUI()
    {
        loadingUI.GetComponent<Animator>().SetTrigger("Hide");
        // The delay lets the "Hide" animation finish before the object is turned off.
        Invoke("DesactivateLoadingUI", 0.24f);
    }

    void DesactivateLoadingUI()
    {
        loadingUI.SetActive(false);
    }

    #endregion
    #region Message Box
    public void ShowMessageBox(string title, string message)
    {
        messageBoxTitleText.text = title;
        messageBoxMessageText.text = message;
        messageBoxUI.SetActive(true);
    }

    public void HideMessageBox()
    {
        messageBoxUI.SetActive(false);
    }
    #endregion
    #region Death UI
    public void ShowKeepRunningUI()
    {
        // The handle is kept so StopKeepRunningCoroutine can end the countdown before it reaches
        // DefeatLevel.
        keepRunningCoroutine = StartShowKeepRunningUI(keepRunningTime);
        StartCoroutine(keepRunningCoroutine);
    }

    public void StopKeepRunningCoroutine()
    {
        StopCoroutine(keepRunningCoroutine);
    }

    public IEnumerator StartShowKeepRunningUI(float waitTime)
    {
        float startTime = Time.time;

        this.keepRunningUI.SetActive(true);
        keepRunningCostText.text = GameManager.instance.GetReviveCost().ToString();
        Debug.Log("ShowDeathResult() - before" + (Time.time - startTime));
        // Each frame the fill shrinks from 1 to 0; 1.5 seconds into 6 gives 0.75. While
        // GameManager's requestKeepRunning is set, KeepRunning is called on that frame. The loop
        // ends only on the timer, then DefeatLevel runs unless the coroutine was stopped.
        while (Time.time - startTime < waitTime)
        {
            keepRunningTimerFill.fillAmount = 1 - ((Time.time - startTime)/keepRunningTime);
            if (GameManager.instance.requestKeepRunning)
            {
                GameManager.instance.KeepRunning();
            }

            yield return null;
        }

        GameManager.instance.DefeatLevel();
    }

    public void ShowDeathUI()
    {
        keepRunningUI.SetActive(false);

        // The gem and crown totals shown are the player's whole balances, not the amounts gained
        // this run.
        deathScoreText.text = GameManager.instance.score.ToString();
        deathGemsText.text = PlayerLevels.instance.playerData.gems.ToString();
        deathCrownsText.text = PlayerLevels.instance.playerData.crowns.ToString();

        HideGameUI();
        deathUI.SetActive(true);
    }

    public void HideKeepRunningUI()
    {
        keepRunningUI.SetActive(false);
    }
    #endregion
    #region Victory UI
    public void ShowVictoryUI(int indexVictoryStars = 1)
    {
        victoryScoreText.text = GameManager.instance.score.ToString();
        victoryGemsText.text = PlayerLevels.instance.playerData.gems.ToString();
        victoryCrownsText.text = PlayerLevels.instance.playerData.crowns.ToString();

        // All stars are turned off first, then the first indexVictoryStars are turned on. A value
        // of 2 lights stars 0 and 1, so the count must not exceed the array length.
        for(int i=0; i<victoryStars.Length; i++)
        {
            victoryStars[i].SetActive(false);
        }

        for(int i = 0; i < indexVictoryStars; i++)
        {
            victoryStars[i].SetActive(true);
        }

        victoryUI.SetActive(true);
        HideGameUI();

        // The level is reported 1-based, while playGameLevel is a zero-based index.
        PlayfabManager.instance.EventOpenWindow("Victory", (GameManager.instance.playGameLevel + 1).ToString());
    }

    public void HideVictoryUI()
    {
        victoryUI.SetActive(false);
    }
    #endregion

    #endregion

    #region Login/Loading UI
    public void RefreshPlayerProfile()
    {
        // A login is started only when there is no PlayFab id and none is already in progress, so
        // repeated calls do not start a second login.
        if (string.IsNullOrEmpty(PlayfabManager.instance.playFabId) && PlayfabManager.instance.isLogining == false)
        {
            PlayfabManager.instance.StartLogin();
        }

        // The profile is read right after starting the login, so on first launch it may not be
        // loaded yet; GetPlayerProfile calls this again once it is.
        if (PlayfabManager.instance.playerProfile == null)
        {
            return;
        }

        if (!string.IsNullOrEmpty(PlayfabManager.instance.playerProfile.AvatarUrl))
        {
            SetAvatarsImage(PlayfabManager.instance.playerProfile.AvatarUrl);
        }

        if (PlayfabManager.instance.playerProfile.DisplayName != "")
        {
            SetPlayerDisplayNames(PlayfabManager.instance.playerProfile.DisplayName);
        }

        // The high score is read from the profile statistic named "Hight Score" and written to the
        // high score texts.
        int hightScore = PlayfabManager.instance.GetPlayerStatsFromProfile("Hight Score");
        SetHightScore(hightScore);
    }
    #endregion
}
