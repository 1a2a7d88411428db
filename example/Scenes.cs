/*
 * Builds the game's three scenes in code, registered by name so SceneManager.LoadScene can call
 * them. Each builder creates objects with the small helpers at the end (Obj, Ui, Box, Text, Fill,
 * Btn), sets component fields, and hooks buttons to the methods they call. The wheel models and
 * the track tiles are built once through Engine.Prefab and cached in static fields, so every later
 * Main load reuses them. canvas and loadingText are static and read by the console's show and wait
 * output; each scene builder sets canvas, or clears it. Inside MainScene, order matters: screens
 * are parented to the canvas made first, and PlayerLevels is added last.
 */
using System.Collections.Generic;
using Cinemachine;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Events;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using UObject = UnityEngine.Object;

/// <summary>
/// What the game's Unity scenes hold, built in code from the project's own scripts and blank
/// placeholder objects instead of art: "Loading", "Main" and "Boulder". Fields are set as the
/// inspector would set them, buttons call the methods they stand for.
/// </summary>
public static class Scenes
{
    /// <summary>The current scene's canvas and loading text, for the host's show command.</summary>
    public static Transform canvas;
    /// <summary>
    /// Set only by Loading and never cleared; the printer only prints changed text, so a stale
    /// value does not print again.
    /// </summary>
    public static TextMeshProUGUI loadingText;

    /// <summary>
    /// Filled by the Wheels property on first use and kept across scene loads.
    /// </summary>
    static GameObject[] wheelPrefabs;
    static Tile[] tiles;

    /// <summary>
    /// Eight product ids, one shop button each; the ids double as the button names, so "click
    /// gems.pack1" buys.
    /// </summary>
    static readonly string[] productIds =
        { "gems.pack1", "crowns.pack1", "gems.pack2", "crowns.pack2", "gems.pack3", "crowns.pack3", "gems.pack4", "crowns.pack4" };

    /// <summary>
    /// The keys are the names passed to LoadScene; "Loading" is loaded at start and the others
    /// through the scene command.
    /// </summary>
    public static void Register()
    {
        Engine.scenes["Loading"] = Loading;
        Engine.scenes["Main"] = MainScene;
        Engine.scenes["Boulder"] = Boulder;
    }

    static void Loading()
    {
        // The canvas is set here so show lists the loading bar; its name ends in "Fill", so its
        // fill amount is printed.
        canvas = Ui("Canvas", null).transform;
        var loader = Obj("Loader").AddComponent<Loader>();
        loader.loadingFill = Fill("LoadingFill", canvas);
        loader.loadingText = loadingText = Text("LoadingText", canvas);

        var managers = Obj("Managers");
        var global = managers.AddComponent<Global>();
        // Show compares image colours with these two to print "on" or "off" for toggles.
        global.trueColor = new Color(0.3f, 0.85f, 0.3f);
        global.falseColor = new Color(0.85f, 0.3f, 0.3f);
        global.white100 = new Color(1, 1, 1, 1);
        global.white50 = new Color(1, 1, 1, 0.5f);
        global.white25 = new Color(1, 1, 1, 0.25f);

        var save = managers.AddComponent<SaveSystem>();
        // Index order matches Wheels: Classic 0, Spiky 1, Golden 2. Classic sets no unlock costs,
        // so it keeps the defaults.
        save.playerTemplates = new[]
        {
            new PlayerTemplate { name = "Classic", ModelPrefab = Wheels[0] },
            new PlayerTemplate { name = "Spiky", ModelPrefab = Wheels[1], deblockCostCrown = 30, deblockWatchAdsCost = 3 },
            new PlayerTemplate { name = "Golden", ModelPrefab = Wheels[2], deblockCostCrown = 90, deblockWatchAdsCost = 6 },
        };
        // Six features, matching the six feature icons each FeatureButton gets.
        save.playerFeaturesTemplate = new[]
        {
            new PlayerFeature { name = "Invincible time", description = "A longer power-up", cost = 300, costRessourceType = ResourceType.Gems },
            new PlayerFeature { name = "Speed", description = "Steer faster", cost = 200, costRessourceType = ResourceType.Gems },
            new PlayerFeature { name = "Jump", description = "Jump higher", cost = 150, costRessourceType = ResourceType.Gems },
            new PlayerFeature { name = "Armor", description = "More armor on the wheel", cost = 5, costRessourceType = ResourceType.Crowns },
            new PlayerFeature { name = "Pickup challenge", description = "Timed pickups come more rarely", cost = 3, costRessourceType = ResourceType.Crowns },
            new PlayerFeature { name = "Burst", description = "More bullets in a burst", cost = 400, costRessourceType = ResourceType.Gems },
        };
        managers.AddComponent<AdManager>();
        managers.AddComponent<PlayfabManager>();
        managers.AddComponent<FacebookManager>();
        managers.AddComponent<GooglePlayGamesManager>();
    }

    static void MainScene()
    {
        // The player, with the first wheel model as a child.
        var player = Obj("Player");
        // The "Player" tag is how show finds the player.
        player.tag = "Player";
        player.transform.position = new Vector3(0, 0.5f, 0);
        player.AddComponent<CharacterController>();
        player.AddComponent<AudioSource>();
        // The first wheel model becomes a child, so the player has a visible wheel before any save
        // is read.
        UObject.Instantiate(Wheels[0], player.transform);
        var motor = player.AddComponent<PlayerMotor>();
        motor.invincible = player.AddComponent<Invincible>();
        // Five bullet directions: straight ahead, and 6 and 12 degrees to each side around the
        // vertical axis.
        motor.invincible.bulletRotations = new List<Vector3> { new Vector3(0, 0, 0), new Vector3(0, -6, 0), new Vector3(0, 6, 0), new Vector3(0, -12, 0), new Vector3(0, 12, 0) };
        motor.shield = Obj("Shield", player.transform);
        motor.blobShadow = Obj("BlobShadow");
        motor.movementParticles = Obj("MovementParticles");
        motor.jumpSound = new AudioClip { name = "jump" };
        motor.endJumpSound = new AudioClip { name = "land" };
        motor.resizeInSound = new AudioClip { name = "resize in" };
        motor.resizeOutSound = new AudioClip { name = "resize out" };

        var track = Obj("Track");
        var tileManager = track.AddComponent<TileManager>();
        tileManager.parentGameObject = track;
        tileManager.tiles = Tiles;
        // Each pattern step is a digit, a character and a digit. Read against Tiles, the first
        // digit is a tile set and the second fits that set's size: 0.5 is the sixth start tile,
        // 1.4 the fifth run tile, 2.0 the only end tile.
        tileManager.gameLevels = new List<GameLevel>
        {
            Level("Tutorial", 300, "0.0 0.1 0.2 0.3 0.4 0.5 1.0 1.3 1.1 1.4 1.2 2.0"),
            Level("Smash", 600, "0.0 1.0 1.3 1.0 1.4 1.0 1.1 1.0 1.2 1.0 2.0"),
            Level("Rush", 900, "0.0 1.0 1.0 1.4 1.0 1.3 1.1 1.0 1.2 1.0 1.1 1.2 1.0 2.0"),
        };

        var cameras = Obj("Cameras").AddComponent<CameraController>();
        cameras.cmFollow = Obj("CmFollow", cameras.transform).AddComponent<CinemachineVirtualCamera>();
        cameras.cmFollow.gameObject.AddComponent<CinemachineBasicMultiChannelPerlin>();
        cameras.cmLookAt = Obj("CmLookAt", cameras.transform).AddComponent<CinemachineVirtualCamera>();
        cameras.cmFollowFromTop = Obj("CmFollowFromTop", cameras.transform).AddComponent<CinemachineVirtualCamera>();
        cameras.cmFollowCrouch = Obj("CmFollowCrouch", cameras.transform).AddComponent<CinemachineVirtualCamera>();
        cameras.cmFollowProfile = Obj("CmFollowProfile", cameras.transform).AddComponent<CinemachineVirtualCamera>();

        var gm = Obj("GameManager").AddComponent<GameManager>();
        gm.playerMotor = motor;

        var audio = Obj("Audio").AddComponent<AudioManager>();
        audio.audioMixer = new AudioMixer { name = "Mixer" };
        // The prefab is made by a builder passed to Engine.Prefab instead of being created in the
        // scene directly.
        audio.clickSoundPrefab = Engine.Prefab(() => { var go = Obj("ClickSound"); go.AddComponent<AudioSource>(); return go; });
        audio.reviveAudio = Obj("ReviveSound", audio.transform).AddComponent<AudioSource>();
        var music = Obj("Music").AddComponent<MusicsManager>();
        music.startMusic = Obj("StartMusic", music.transform).AddComponent<AudioSource>();
        music.menuMusic = Obj("MenuMusic", music.transform).AddComponent<AudioSource>();
        music.deathMusic = Obj("DeathMusic", music.transform).AddComponent<AudioSource>();
        music.victoryMusic = Obj("VictoryMusic", music.transform).AddComponent<AudioSource>();

        var pause = Obj("PauseMenu").AddComponent<PauseMenu>();
        var purchase = Obj("Purchase").AddComponent<Purchase>();
        var tutorials = Obj("Tutorials").AddComponent<Tutorials>();
        Obj("Swipe").AddComponent<Swipe>();
        var tap = Obj("TapCode").AddComponent<TapCode>();
        // Each code is four tap ids. Clicking Tap1, Tap2, Tap3, Tap4 and then TapCheck enters the
        // test code; the reverse order enters the new-player-data code.
        tap.testCodesIds = new List<int> { 1, 2, 3, 4 };
        tap.createNewPlayerDataCodesIds = new List<int> { 4, 3, 2, 1 };
        tap.resetDontShowTutorialsCodesIds = new List<int> { 1, 1, 1, 1 };
        tap.disconnectFacebookIds = new List<int> { 2, 2, 2, 2 };
        tap.disconnectGoogleIds = new List<int> { 3, 3, 3, 3 };
        tap.showInterstitialAdIds = new List<int> { 4, 4, 4, 4 };
        tap.startFacebookLoginIds = new List<int> { 1, 2, 1, 2 };

        // The canvas: one child per screen.
        var ui = Ui("Canvas", null).AddComponent<UIManger>();
        canvas = ui.transform;
        ui.canvas = ui.gameObject;
        ui.scoreFloatingText = FloatingText("ScoreText");
        ui.gemsFloatingText = FloatingText("GemText");
        ui.crownsFloatingText = FloatingText("CrownText");

        var menu = Ui("MainMenu", canvas);
        menu.AddComponent<Animator>();
        ui.mainMenuUI = menu;
        ui.versionTexts.Add(Text("Version", menu.transform));
        ui.playerDisplayNames.Add(Text("PlayerName", menu.transform));
        // Created inactive, so show skips it until something turns it on.
        ui.avatarsRawImage.Add(Ui("Avatar", menu.transform, false).AddComponent<RawImage>());
        ui.mainMenuHiscoreText = Text("HighScore", menu.transform);
        ui.upgradesAvailableUI = Ui("UpgradesBadge", menu.transform);
        ui.upgradesAvailableText = Text("UpgradesAvailable", ui.upgradesAvailableUI.transform);
        Btn("Play", menu, ui.ShowGameLevelUI);
        Btn("Wheels", menu, ui.ShowWheelsUI);
        Btn("Leaderboard", menu, ui.ShowLeaderboards);
        Btn("GoogleLeaderboard", menu, ui.ShowGoogleLeaderboards);
        Btn("Achievements", menu, ui.ShowAchievements);
        Btn("Account", menu, ui.ShowAccountUI);
        Btn("Options", menu, ui.ShowOptionsUI);
        Btn("Shop", menu, () => purchase.ShowMenu(0));
        for (int i = 1; i <= 4; i++)
        {
            // Copies the loop variable, so each lambda keeps its own id; capturing i would give 5
            // to every button.
            int id = i;
            Btn("Tap" + i, menu, () => tap.AddTapCode(id));
        }
        Btn("TapCheck", menu, tap.ActionTapCode);

        // Starts hidden; the menu's Play path and the UI manager decide when it shows.
        var game = Ui("Game", canvas, false);
        ui.gameUI = game;
        ui.scoreTexts.Add(Text("Score", game.transform));
        ui.scoreTextAnim = ui.scoreTexts[0].gameObject.AddComponent<Animator>();
        ui.gemsTexts.Add(Text("Gems", game.transform));
        ui.crownsTexts.Add(Text("Crowns", game.transform));
        ui.modifierTexts.Add(Text("Modifier", game.transform));
        ui.invincibleProgressFill = Fill("InvincibleFill", game.transform);
        ui.invincibleUIAnimator = ui.invincibleProgressFill.gameObject.AddComponent<Animator>();
        // Named "ProgressBar" so show prints its fill amount.
        ui.gameLevelProgressBar = Fill("ProgressBar", game.transform);
        ui.perfectUI = Ui("Perfect", game.transform);
        ui.perfectAmountText = Text("PerfectAmount", ui.perfectUI.transform);
        Btn("Pause", game, pause.Pause);

        var levels = Ui("GameLevels", canvas, false);
        ui.gameLevelUI = levels;
        ui.gameLevelScrollRect = levels.AddComponent<ScrollRect>();
        ui.gameLevelMapBackground = (RectTransform)Ui("Map", levels.transform).transform;
        // The map is 3000 units tall; level buttons sit at 300, 700 and 1100.
        ui.gameLevelMapBackground.sizeDelta = new Vector2(0, 3000);
        for (int i = 0; i < tileManager.gameLevels.Count; i++)
        {
            // No listener yet: the click is hooked below, once its ButtonGameLevel exists.
            var level = Btn("Level" + (i + 1), ui.gameLevelMapBackground.gameObject, null);
            ((RectTransform)level.transform).anchoredPosition = new Vector2(0, 300 + 400 * i);
            var bgl = level.gameObject.AddComponent<ButtonGameLevel>();
            bgl.level = i;
            bgl.button = level;
            bgl.animator = level.gameObject.AddComponent<Animator>();
            bgl.levelText = Text("LevelNumber", level.transform);
            for (int s = 1; s <= 3; s++) bgl.victoryStars.Add(Text("Star" + s, level.transform, "*").gameObject);
            bgl.locked = Text("Locked", level.transform, "locked").gameObject;
            level.onClick.AddListener(bgl.OnClickButtonGameLevel);
            ui.buttonGameLevels.Add(bgl);
        }
        ui.playerAvatarPosition = Ui("PlayerAvatar", ui.gameLevelMapBackground).transform;
        Btn("LevelsBack", levels, ui.HideGameLevelUI);

        var keep = Ui("KeepRunning", canvas, false);
        ui.keepRunningUI = keep;
        ui.keepRunningTimerFill = Fill("KeepRunningFill", keep.transform);
        ui.keepRunningCostText = Text("ReviveCost", keep.transform);
        Btn("ReviveCrowns", keep, gm.KeepRunning);
        Btn("ReviveVideo", keep, gm.KeepRunningViewVideo);

        var death = Ui("Death", canvas, false);
        ui.deathUI = death;
        ui.deathScoreText = Text("DeathScore", death.transform);
        ui.deathGemsText = Text("DeathGems", death.transform);
        ui.deathCrownsText = Text("DeathCrowns", death.transform);
        Btn("DeathMenu", death, pause.returnToMainMenu);

        var victory = Ui("Victory", canvas, false);
        ui.victoryUI = victory;
        ui.victoryScoreText = Text("VictoryScore", victory.transform);
        ui.victoryGemsText = Text("VictoryGems", victory.transform);
        ui.victoryCrownsText = Text("VictoryCrowns", victory.transform);
        // Three fixed star objects, each showing "*".
        ui.victoryStars = new[] { Text("VictoryStar1", victory.transform, "*").gameObject, Text("VictoryStar2", victory.transform, "*").gameObject, Text("VictoryStar3", victory.transform, "*").gameObject };
        Btn("VictoryContinue", victory, pause.returnToMainMenu);

        var high = Ui("HighScoreScreen", canvas, false);
        ui.hightScoreUI = high;
        ui.hightScoreTexts.AddRange(new[] { Text("HighScoreTitle", high.transform), Text("HighScoreLabel", high.transform), Text("HighScoreValue", high.transform) });
        Btn("HighScoreClose", high, gm.hideHiscoreUI);

        var leaderboards = Ui("Leaderboards", canvas, false);
        ui.leaderboardsUI = leaderboards;
        ui.leaderboardsContentUI = Ui("Rows", leaderboards.transform);
        ui.leaderboardPlayerButtonPrefab = LeaderboardRow();
        Btn("LeaderboardClose", leaderboards, ui.HideLeaderboards);

        var wheels = Ui("WheelsScreen", canvas, false);
        ui.wheelsUI = wheels;
        ui.wheelNameText = Text("WheelName", wheels.transform);
        ui.wheelFeaturesScrollView = Ui("Features", wheels.transform);
        ui.wheelsButtonsContentUI = Ui("FeatureButtons", ui.wheelFeaturesScrollView.transform);
        // This prefab is also passed to PlayerLevels at the end, so both use the same button.
        ui.wheelFeatureButtonPrefab = FeatureButton();
        var unlock = Ui("Unlock", wheels.transform);
        ui.wheelUnlockUI = unlock;
        ui.wheelUnlockCostCrownsText = Text("UnlockCostCrowns", unlock.transform);
        ui.wheelWatchAdsText = Text("WatchAdsText", unlock.transform);
        ui.countWatchedAdsText = Text("WatchedAds", unlock.transform);
        ui.unlockWheelProgressAdsFill = Fill("WatchedAdsFill", unlock.transform);
        Btn("UnlockCrowns", unlock, ui.OnClickResourcesUnlockWheel);
        Btn("UnlockAds", unlock, ui.OnClickWatchAdsUnlockWheel);
        ui.unlockWheelAnimationUI = Text("Unlocked", wheels.transform, "wheel unlocked!").gameObject;
        // Hidden after it is made, so the text exists but is shown only when a wheel unlocks.
        ui.unlockWheelAnimationUI.SetActive(false);
        // -1 and +1 step the preview to the previous or next wheel.
        Btn("WheelPrevious", wheels, () => ui.OnClickPreviewWheel(-1));
        Btn("WheelNext", wheels, () => ui.OnClickPreviewWheel(1));
        Btn("WheelsClose", wheels, ui.HideWheelsUI);

        var account = Ui("AccountScreen", canvas, false);
        ui.accountUI = account;
        ui.accountInviteToLoginFacebook = Btn("ConnectFacebook", account, ui.OnClickConnectFacebook).gameObject;
        ui.accountInviteToLoginGoogle = Btn("ConnectGoogle", account, ui.OnClickConnectGoogle).gameObject;
        ui.accountInviteToLoginText = Text("InviteText", account.transform, "Link an account: 15 crowns on the first link").gameObject;
        Btn("FacebookShare", account, () => FacebookManager.instance.FacebookShare("https://example.com/wheel-game", "Rolling and smashing", "Beat my high score!"));
        Btn("FacebookRequest", account, () => FacebookManager.instance.FacebookGameRequest());
        Btn("FacebookInvite", account, () => FacebookManager.instance.FacebookInvite());
        Btn("FacebookFriends", account, () => FacebookManager.instance.GetfriendsPlayingThisGame());
        Btn("AccountClose", account, ui.HideAccountUI);

        var options = Ui("OptionsScreen", canvas, false);
        ui.optionsUI = options;
        var optionMenu = options.AddComponent<OptionMenu>();
        // The toggle images are the buttons' own images, so show prints e.g. "SoundFX: on" when
        // the colour matches Global's true colour.
        optionMenu.soundFXImage = Btn("SoundFX", options, optionMenu.OnClickSoundFXMute).GetComponent<Image>();
        optionMenu.musicBGImage = Btn("Music", options, optionMenu.OnClickMusicBGMute).GetComponent<Image>();
        // The enum is cast to int because the handler takes an int.
        optionMenu.ctTiltImage = Btn("Tilt", options, () => optionMenu.OnClickControlType((int)ControlType.Tilt)).GetComponent<Image>();
        optionMenu.ctSwipeImage = Btn("SwipeControl", options, () => optionMenu.OnClickControlType((int)ControlType.Swipe)).GetComponent<Image>();
        optionMenu.sensivilitySlider = Ui("Sensitivity", options.transform).AddComponent<Slider>();
        // Setting the slider through "click Sensitivity VALUE" runs OnChangeSensivility through
        // this listener.
        optionMenu.sensivilitySlider.onValueChanged.AddListener(optionMenu.OnChangeSensivility);
        Btn("OptionsClose", options, ui.HideOptionsUI);

        var pauseScreen = Ui("PauseScreen", canvas, false);
        pause.pauseMenuUI = pauseScreen;
        Btn("Resume", pauseScreen, pause.Resume);
        Btn("PauseMainMenu", pauseScreen, pause.returnToMainMenu);
        Btn("Quit", pauseScreen, pause.Quit);

        var shop = Ui("Shop", canvas, false);
        purchase.purchaseMenuUI = shop;
        foreach (var id in productIds)
        {
            // No direct listener; the purchase result comes through the IAPButton events below.
            var product = Btn(id, shop, null).gameObject.AddComponent<IAPButton>();
            product.productId = id;
            product.onPurchaseComplete.AddListener(purchase.OPurshaseCompleted);
            // A failed purchase reports completion with no product.
            product.onPurchaseFailed.AddListener(failed => purchase.OPurshaseCompleted(null));
        }
        Btn("ShopClose", shop, purchase.HideMenu);
        // Made active, unlike the other screens.
        var feedback = Ui("ShopFeedback", canvas);
        purchase.feedbackUI = feedback;
        purchase.feedbackUIPositive = Text("Positive", feedback.transform, "Thank you!").gameObject;
        purchase.feedbackUINegative = Text("Negative", feedback.transform, "Sorry").gameObject;
        purchase.feedbackText = Text("FeedbackText", feedback.transform);
        Btn("FeedbackClose", feedback, purchase.HideFeedback);

        // ShowReward reads the amount text before it opens the popup, so the icons sit beside it.
        var reward = Ui("Reward", canvas, false);
        ui.RewardUI = reward;
        Btn("RewardClose", reward, ui.HideReward);
        // Direct canvas children, not children of Reward, so show lists them as screens of their
        // own.
        ui.rewardGemsUI = Ui("RewardGems", canvas, false);
        Text("Amount", ui.rewardGemsUI.transform);
        ui.rewardCrownsUI = Ui("RewardCrowns", canvas, false);
        Text("Amount", ui.rewardCrownsUI.transform);

        var message = Ui("MessageBox", canvas, false);
        ui.messageBoxUI = message;
        ui.messageBoxTitleText = Text("MessageTitle", message.transform);
        ui.messageBoxMessageText = Text("Message", message.transform);
        Btn("MessageClose", message, ui.HideMessageBox);

        ui.loadingUI = Ui("LoadingOverlay", canvas, false);
        ui.loadingUI.AddComponent<Animator>();

        // Eight panels, indexed like the tutorial triggers (1 to 5 and 7). Empty hints print
        // nothing, since show skips empty text.
        string[] hints = { "", "Drag right to steer right", "Drag left to steer left", "Swipe up to jump", "Swipe down to crouch", "Tap to fire the power-up", "", "" };
        tutorials.tutorialsUI = new GameObject[hints.Length];
        for (int i = 0; i < hints.Length; i++)
        {
            tutorials.tutorialsUI[i] = Ui("Tutorial" + i, canvas, false);
            Text("Hint", tutorials.tutorialsUI[i].transform, hints[i]);
            // Every panel has a button with the same name, so two visible panels give
            // "DontShowAgain.1" and ".2".
            Btn("DontShowAgain", tutorials.tutorialsUI[i], tutorials.DontShowAgain);
        }

        var water = Obj("Water");
        water.AddComponent<MeshFilter>();
        water.AddComponent<MeshRenderer>().sharedMaterial = new Material { name = "Water" };
        // Sets a private field by reflection; the name must match exactly.
        Inspector(water.AddComponent<SlideUvs>(), "speedX", 0.1f);
        var note = Obj("EditorNote").AddComponent<ShowConditions>();
        note.hideOnStart = true;
        note.comments = "Level design notes, hidden when playing.";

        // Last, as it loads the save: it reads the track, the UI and the managers above.
        Obj("PlayerLevels").AddComponent<PlayerLevels>().playerFeatureButtonPrefab = ui.wheelFeatureButtonPrefab;
    }

    static void Boulder()
    {
        // The ground is 20 wide and 220 long, centred at z 100, so it runs from z -10 to 210.
        Box("Ground", null, new Vector3(0, -0.5f, 100), new Vector3(20, 1, 220), "Ground");
        var boulder = Box("Boulder", null, new Vector3(0, 3, 0), Vector3.one, "Player");
        boulder.AddComponent<Rigidbody>().mass = 10;
        boulder.AddComponent<Swipe>();
        boulder.AddComponent<BoulderController>().target = Obj("BoulderTarget");
        // No canvas in this scene, so show prints only the boulder line.
        canvas = null;
    }

    static GameLevel Level(string name, int target, string pattern)
    {
        // Only single digits work: "10.2" would read 1 and 0.
        var steps = pattern.Split(' ');
        var level = new GameLevel { levelName = name, objectifScore = target, patternGameLevel = new PatternGameLevel[steps.Length] };
        for (int i = 0; i < steps.Length; i++)
            level.patternGameLevel[i] = new PatternGameLevel(steps[i][0] - '0', steps[i][2] - '0');
        return level;
    }

    /// <summary>Three wheel models: armor for every feature level, two fire points and a bullet.</summary>
    static GameObject[] Wheels => wheelPrefabs ??= Engine.Prefab(() =>
    {
        var bullet = Box("Bullet", null, Vector3.zero, new Vector3(0.3f, 0.3f, 1), trigger: true);
        bullet.AddComponent<Bullet>();
        var models = new GameObject[3];
        string[] names = { "Classic", "Spiky", "Golden" };
        for (int w = 0; w < models.Length; w++)
        {
            var model = models[w] = Obj(names[w] + "Wheel");
            var wheel = model.AddComponent<Wheel>();
            wheel.animator = model.AddComponent<Animator>();
            wheel.meshRenderer = Obj("Mesh", model.transform).AddComponent<MeshRenderer>();
            wheel.meshRenderer.sharedMaterial = new Material { name = names[w] };
            wheel.armorsGO = new GameObject[5];
            // Five armor pieces per wheel, for the feature levels.
            for (int i = 0; i < 5; i++) wheel.armorsGO[i] = Obj("Armor" + i, model.transform);
            wheel.deathGO = Obj("DeathLook", model.transform, false);
            wheel.invencibleGO = Obj("InvincibleLook", model.transform, false);
            wheel.firePoints = new[] { Obj("FirePointLeft", model.transform, false).transform, Obj("FirePointRight", model.transform, false).transform };
            // The fire points sit 0.4 to each side, 0.2 up and 0.6 forward.
            wheel.firePoints[0].localPosition = new Vector3(-0.4f, 0.2f, 0.6f);
            wheel.firePoints[1].localPosition = new Vector3(0.4f, 0.2f, 0.6f);
            wheel.bulletPrefab = bullet;
        }
        return models;
    });

    /// <summary>
    /// The track pieces: tile set 0 starts a level and teaches, set 1 is the run, set 2 ends it.
    /// Breakables keep clear of the bands where the trigger boxes sit (z 10, 17.5, 25 and 8, 22),
    /// as their kinematic rigidbodies would set off a trigger of an old tile that overlaps.
    /// </summary>
    static Tile[] Tiles => tiles ??= Engine.Prefab(() =>
    {
        // One impact object serves every breakable, and each uses it twice.
        var impact = Obj("Impact");
        var gem = Pickup(ResourceType.Gems, 0);
        var crown = Pickup(ResourceType.Crowns, 0);
        // A display interval of 3 is what separates timed pickups from plain ones, which have 0.
        var timedGem = Pickup(ResourceType.Gems, 3);
        var timedCrown = Pickup(ResourceType.Crowns, 3);
        var crate = Breakable("Crate", impact, new Vector3(0, 0.75f, 0), new Vector3(1.5f, 1.5f, 1.5f), 20);
        // Obstacles span the full 20-unit track width, so they must be jumped or crouched under,
        // not steered round.
        var low = Breakable("LowObstacle", impact, new Vector3(0, 0.5f, 0), new Vector3(20, 1, 1), 50);
        var high = Breakable("HighObstacle", impact, new Vector3(0, 1.9f, 0), new Vector3(20, 2.2f, 1), 50);

        var start = new[]
        {
            Tile("Start", t => { Put(timedGem, t, 0, 12); Put(gem, t, 0, 22); Put(gem, t, 0, 26); Put(gem, t, 0, 30); }),
            Tile("TutorialRight", t => Tutorial(t, 1, 17.5f, true)),
            Tile("TutorialLeft", t => Tutorial(t, 2, 17.5f, true)),
            Tile("TutorialJump", t => { Tutorial(t, 3, 10, true); Put(low, t, 0, 20); }),
            Tile("TutorialCrouch", t => { Tutorial(t, 4, 10, true); Put(high, t, 0, 20); }),
            Tile("TutorialPowerUp", t => { Tutorial(t, 5, 10, true); Put(crate, t, 0, 15); Put(crate, t, 0, 19); Tutorial(t, 7, 25, false); }),
        };
        var run = new[]
        {
            Tile("Crates", t => { foreach (var z in new[] { 2, 6, 13.5f, 21, 29, 33 }) Put(crate, t, 0, z); }),
            Tile("Jump", t => { Put(low, t, 0, 20); Put(gem, t, 0, 17, 3.5f); Put(gem, t, 0, 20, 4); Put(gem, t, 0, 23, 3.5f); }),
            Tile("Crouch", t => { Put(crown, t, 0, 5); Put(crown, t, 0, 12); Put(high, t, 0, 30); }),
            Tile("Group", t =>
            {
                var group = Obj("GemGroup", t).AddComponent<CollectablesGroup>();
                group.collectables = new Collectable[6];
                // Six gems at z 5, 10 … 30, children of the group, so the group holds all of them.
                for (int i = 0; i < 6; i++) group.collectables[i] = Put(gem, group.transform, 0, 5 + 5 * i).GetComponent<Collectable>();
                Put(crown, t, 0, 33);
            }),
            Tile("Timed", t => { Put(timedGem, t, 0, 10); Put(timedCrown, t, 0, 25); }),
        };
        var end = new[]
        {
            Tile("End", t =>
            {
                // The bonfire sits at z 28, behind both triggers at z 8 and 22.
                var bonefire = Obj("Bonfire", t).AddComponent<Bonefire>();
                bonefire.transform.localPosition = new Vector3(0, 0, 28);
                bonefire.fireworks = Obj("Fireworks", bonefire.transform);
                var goTo = Box("GoToBonfire", t, new Vector3(0, 2.5f, 8), new Vector3(20, 5, 1), trigger: true).AddComponent<TrigerActions>();
                goTo.goToBonefire = true;
                goTo.bonefire = bonefire;
                var finish = Box("FinishLevel", t, new Vector3(0, 2.5f, 22), new Vector3(20, 5, 1), trigger: true).AddComponent<TrigerActions>();
                finish.finsishGameLevel = true;
                finish.bonefire = bonefire;
            }),
        };
        // The set order (start, run, end) is the first digit in the level patterns.
        return new[] { new Tile { tileName = "Start", tilePrefabs = start }, new Tile { tileName = "Run", tilePrefabs = run }, new Tile { tileName = "End", tilePrefabs = end } };
    });

    static GameObject Tile(string name, System.Action<Transform> content)
    {
        var tile = Obj(name);
        // Each tile is 35 long (z 0 to 35) and 20 wide. The walls at x ±10.5 with width 1 have
        // inner faces at ±10, along the ground's edges.
        Box("Ground", tile.transform, new Vector3(0, -0.5f, 17.5f), new Vector3(20, 1, 35), "Ground");
        foreach (var side in new[] { -10.5f, 10.5f }) Box("Wall", tile.transform, new Vector3(side, 2.5f, 17.5f), new Vector3(1, 6, 35));
        content(tile.transform);
        return tile;
    }

    /// <summary>
    /// NaN means "keep the prefab's height". A gem made at y 0.5 stays there unless y is given, as
    /// in the 3.5 and 4 of the Jump tile.
    /// </summary>
    static GameObject Put(GameObject prefab, Transform parent, float x, float z, float y = float.NaN)
    {
        var copy = UObject.Instantiate(prefab, parent);
        // Resets the name Unity's Instantiate changes, so show and click use the prefab's name.
        copy.name = prefab.name;
        copy.transform.localPosition = new Vector3(x, float.IsNaN(y) ? prefab.transform.localPosition.y : y, z);
        return copy;
    }

    static void Tutorial(Transform tile, int index, float z, bool panel)
    {
        // A full-width trigger wall, 5 high, across the track at z.
        var tutorial = Box("Tutorial" + index, tile, new Vector3(0, 2.5f, z), new Vector3(20, 5, 1), trigger: true).AddComponent<TutorialActions>();
        tutorial.tutorialIndex = index;
        tutorial.showTutorialUIOntrigger = panel;
        tutorial.showTutorialUIOntriggerIndex = index;
    }

    static GameObject Pickup(ResourceType type, float interval)
    {
        // The name is the resource type, with "Timed" before it when the interval is above 0, e.g.
        // "TimedGems".
        var pickup = Box((interval > 0 ? "Timed" : "") + type, null, new Vector3(0, 0.5f, 0), new Vector3(0.8f, 0.8f, 0.8f), trigger: true);
        pickup.AddComponent<Animator>();
        pickup.AddComponent<AudioSource>();
        var collectable = pickup.AddComponent<Collectable>();
        collectable.resourceType = type;
        collectable.displayTimeInterval = interval;
        return pickup;
    }

    /// <summary>Destructibles and obstacles: an original and a broken version whose pieces fly apart.</summary>
    static GameObject Breakable(string name, GameObject impact, Vector3 position, Vector3 scale, int score)
    {
        // Any name but "Crate" is an obstacle: it gets the Obstacle tag and component as well as
        // Destructible.
        bool obstacle = name != "Crate";
        var root = Box(name, null, position, scale, obstacle ? "Obstacle" : "Destructible");
        // Kinematic, so the physics engine does not move it, while it still has a rigidbody.
        root.AddComponent<Rigidbody>().isKinematic = true;
        if (obstacle) root.AddComponent<Obstacle>();
        var destructible = root.AddComponent<Destructible>();
        destructible.score = score;
        destructible.impactPrefabs = new[] { impact, impact };
        destructible.originalVersion = Obj("Original", root.transform);
        destructible.destroyedVersion = Obj("Broken", root.transform, false);
        destructible.rigidbodies = new Rigidbody[3];
        // Three pieces under the broken version; that version starts inactive, so only the
        // original shows.
        for (int i = 0; i < 3; i++) destructible.rigidbodies[i] = Obj("Piece" + i, destructible.destroyedVersion.transform).AddComponent<Rigidbody>();
        return root;
    }

    /// <summary>
    /// Each call gives Engine.Prefab a new builder, one per floating text kind.
    /// </summary>
    static GameObject FloatingText(string name) => Engine.Prefab(() =>
    {
        var floating = Ui(name, null);
        Text("Text", floating.transform);
        return floating;
    });

    static GameObject LeaderboardRow() => Engine.Prefab(() =>
    {
        var row = Ui("LeaderboardRow", null).AddComponent<LeaderboardPlayerButton>();
        row.positionText = Text("Position", row.transform);
        row.playerNameText = Text("Name", row.transform);
        row.scoreText = Text("Score", row.transform);
        row.avatarsRawImage = Ui("Avatar", row.transform, false).AddComponent<RawImage>();
        return row.gameObject;
    });

    static GameObject FeatureButton() => Engine.Prefab(() =>
    {
        var button = Ui("FeatureButton", null).AddComponent<PlayerFeatureButton>();
        button.gameObject.AddComponent<Animator>();
        for (int i = 0; i < 6; i++) button.featuresIcons.Add(Ui("FeatureIcon" + i, button.transform));
        button.titleText = Text("Title", button.transform);
        button.descriptionText = Text("Description", button.transform);
        button.costGemsText = Text("CostGems", button.transform);
        button.costCrownsText = Text("CostCrowns", button.transform);
        button.gemsIcon = Ui("GemsIcon", button.transform);
        button.crownsIcon = Ui("CrownsIcon", button.transform);
        var upgrade = Btn("Upgrade", button.gameObject, null);
        upgrade.onClick.AddPersistentListener(button.OnClickUpgrade);
        button.buttonUpgrade = upgrade.gameObject;
        button.levelsIcons = new Image[5];
        // Five level icons, one for each armor level of the wheel.
        for (int i = 0; i < 5; i++) button.levelsIcons[i] = Fill("LevelIcon" + i, button.transform);
        return button.gameObject;
    });

    /// <summary>Sets a [SerializeField] private field, as the inspector does.</summary>
    static void Inspector(Component component, string field, object value) =>
        component.GetType().GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(component, value);

    static GameObject Obj(string name, Transform parent = null, bool active = true)
    {
        var go = new GameObject(name);
        // SetParent with false keeps local values, so positions set afterwards are local to the
        // parent.
        if (parent != null) go.transform.SetParent(parent, false);
        go.SetActive(active);
        return go;
    }

    static GameObject Ui(string name, Transform parent, bool active = true)
    {
        // UI objects get a RectTransform from the start, which the level buttons rely on when they
        // cast to it.
        var go = new GameObject(name, typeof(RectTransform));
        if (parent != null) go.transform.SetParent(parent, false);
        go.SetActive(active);
        return go;
    }

    /// <summary>
    /// Position and scale are local; the collider is a trigger only when asked for.
    /// </summary>
    static GameObject Box(string name, Transform parent, Vector3 position, Vector3 scale, string tag = "Untagged", bool trigger = false)
    {
        var box = Obj(name, parent);
        box.tag = tag;
        box.transform.localPosition = position;
        box.transform.localScale = scale;
        box.AddComponent<Collider>().isTrigger = trigger;
        return box;
    }

    /// <summary>
    /// Text defaults to empty, which show does not print.
    /// </summary>
    static TextMeshProUGUI Text(string name, Transform parent, string text = "")
    {
        var label = Ui(name, parent).AddComponent<TextMeshProUGUI>();
        label.text = text;
        return label;
    }

    static Image Fill(string name, Transform parent) => Ui(name, parent).AddComponent<Image>();

    static Button Btn(string name, GameObject parent, UnityAction onClick)
    {
        var button = Ui(name, parent.transform);
        // The Image is the button's graphic and also carries the options screen's on/off colour.
        button.AddComponent<Image>();
        var b = button.AddComponent<Button>();
        // Null is allowed for buttons whose click is wired later or through another component.
        if (onClick != null) b.onClick.AddListener(onClick);
        return b;
    }
}
