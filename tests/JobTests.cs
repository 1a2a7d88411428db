/*
 * Each fact plays one part of the game through GameTest: Launch clears every static field of the
 * game's assembly that is neither const nor readonly and starts the host with a data folder named
 * after the device, Run feeds the host scripted inputs such as clicks, drags, swipes, keys and
 * waits, and Until advances play in tenths of a second until a condition holds. Results are read
 * back from UI objects, PlayerData, the captured console output and the PlayFab server file in the
 * fact's own folder. A second Launch within one fact stands for restarting the app, so the game's
 * static state starts over and anything it shows afterwards must have been read back. The facts
 * run one at a time, since GameTest turns off parallel runs and swaps Console.Out.
 */
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

/// <summary>One test for each job of shared/JOBS.md, run as a player runs it from the example.</summary>
public class JobTests : GameTest
{
    [Fact]
    public void Job01_Boot_CreatesOrLoadsTheSaveAndPutsTheSelectedWheelOn()
    {
        // The folder for phone-1 is new, so this boot has no save to load: it must write plyr.d
        // with no stars, only the first of three wheels unlocked and that wheel on the motor.
        Launch();
        Assert.Contains("Loading: 50 %", Output);
        Assert.Contains("Loading: Starting game ...", Output);
        Assert.True(UI.mainMenuUI.activeSelf);
        Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "plyr.d")));
        Assert.Equal(new[] { 0, 0, 0 }, Data.gameLevelsStars);
        Assert.Equal(new[] { true, false, false }, Data.wheelsDeblocked);
        Assert.Equal("ClassicWheel(Clone)", Motor.wheel.name);

        // Wheel index 2 is chosen and saved; the relaunch below must read that choice back from
        // the save.
        Data.selectedWheelIndex = 2;
        SaveSystem.instance.SavePlayer();
        Run("wait 0.1");
        Launch();
        // Index 2 gives the golden wheel, and a single Wheel under the motor shows the loaded
        // wheel replaced the default one rather than being added beside it.
        Assert.Equal("GoldenWheel(Clone)", Motor.wheel.name);
        Assert.Single(Motor.GetComponentsInChildren<Wheel>());

        // A save without levels is replaced by new player data, whose wheel is put on with its armour.
        PlayfabManager.instance.playFabId = null;
        // With the PlayFab id cleared, this save of blank PlayerData stays local, the same setup
        // Job21 uses for an offline save.
        SaveSystem.instance.SavePlayer(new PlayerData());
        Launch();
        Assert.Equal(new[] { 0, 0, 0 }, Data.gameLevelsStars);
        Assert.Equal("ClassicWheel(Clone)", Motor.wheel.name);
        // One active armour piece goes with feature level zero; Job15 shows a second one after an
        // armour upgrade.
        Assert.Single(Motor.wheel.armorsGO, armor => armor.activeSelf);
        // exceptions collects every LogType.Exception logged during the fact, across all three
        // boots.
        Assert.Empty(exceptions);
    }

    [Fact]
    public void Job02_MainMenu_ShowsVersionHighScoreAndUpgradesAvailable()
    {
        Launch();
        // A fresh save shows the version text, a high score of 0 and 6 upgrades that its starting
        // currency can buy.
        Assert.Equal("v 1.0", UI.versionTexts[0].text);
        Assert.Equal("Hight Score : 0", UI.mainMenuHiscoreText.text);
        Assert.Equal("6", UI.upgradesAvailableText.text);

        // Back at the menu, the count spends a running copy of the currency: 350 gems buy one 300 upgrade.
        Data.hightScore = 77;
        Data.gems = 350;
        // With no crowns nothing priced in crowns is counted, so the single upgrade comes from
        // gems alone: 350 minus 300 leaves 50, too little for another.
        Data.crowns = 0;
        SaveSystem.instance.SavePlayer();
        // Reloading the menu scene makes it read the saved values rather than keep those shown at
        // launch.
        Run("scene Main", "wait 0.5");
        Assert.Equal("Hight Score : 77", UI.mainMenuHiscoreText.text);
        Assert.True(UI.upgradesAvailableUI.activeSelf);
        Assert.Equal("1", UI.upgradesAvailableText.text);
    }

    [Fact]
    public void Job03_LevelMap_LocksLevelsShowsStarsAndMovesTheAvatarAfterAFirstWin()
    {
        Launch();
        Run("click Play", "wait 0.5");
        var levels = UI.buttonGameLevels;
        // On fresh data only the first level button works and the second shows its lock.
        Assert.True(levels[0].button.interactable);
        Assert.False(levels[1].button.interactable);
        Assert.True(levels[1].locked.activeSelf);
        // The avatar marker sits 35 units above the button of the level to play next.
        Assert.Equal(levels[0].transform.position + new Vector3(0, 35), UI.playerAvatarPosition.position);

        Run("click Level1", "wait 0.5");
        // A score of 200 is set before VictoryLevel: it is at least 150 and below 300, so two of
        // three stars are expected, by the same thresholds Job11 uses.
        GameManager.instance.score = 200;
        GameManager.instance.VictoryLevel();
        // The six-second wait covers the return to the map and the avatar's move to level 2 before
        // positions are compared.
        Run("click VictoryContinue", "wait 6");
        levels = UI.buttonGameLevels;
        Assert.True(UI.gameLevelUI.activeSelf);
        Assert.Equal(new[] { true, true, false }, levels[0].victoryStars.Select(s => s.activeSelf));
        Assert.True(levels[1].button.interactable);
        Assert.False(levels[2].button.interactable);
        Assert.Equal(levels[1].transform.position + new Vector3(0, 35), UI.playerAvatarPosition.position);
    }

    [Fact]
    public void Job04_PlayALevel_SpawnsTilesAheadDeletesThemBehindAndSpeedsUp()
    {
        Launch();
        // Play(2) marks level 1 as won with one star, so level 2 is open, then starts it.
        Play(2);
        var track = TileManager.instance.parentGameObject.transform;
        Run("wait 0.1");
        // After a tenth of a second five tiles are built: the start tile and the first four of the
        // level's pattern.
        Assert.Equal(new[] { "Start(Clone)", "Crates(Clone)", "Group(Clone)", "Crates(Clone)", "Timed(Clone)" }, track.Cast<Transform>().Select(t => t.name));
        var cameras = CameraController.instance;
        Assert.Equal(10, cameras.cmFollowFromTop.Priority);
        var start = Motor.speed;

        // By 3.2 s the start tile has been deleted behind the wheel and a fifth pattern tile
        // added, so five tiles are still kept; priority 10 has also passed from the top camera to
        // the follow camera.
        Run("wait 3.2");
        Assert.Equal(new[] { "Crates(Clone)", "Group(Clone)", "Crates(Clone)", "Timed(Clone)", "Crates(Clone)" }, track.Cast<Transform>().Select(t => t.name));
        Assert.Equal(new[] { 10, 1, 1 }, new[] { cameras.cmFollow.Priority, cameras.cmLookAt.Priority, cameras.cmFollowFromTop.Priority });
        Assert.True(Motor.speed > start + 0.3f);
        // The progress bar is the distance run over 350, compared to two decimals: at z = 70 it
        // reads 0.20.
        Assert.Equal(Motor.transform.position.z / 350, UI.gameLevelProgressBar.fillAmount, 2);
        // The multiplier text is speed over 17 with one decimal: a speed of 20.4 shows x1.2.
        Assert.Equal("x" + (Motor.speed / 17).ToString("0.0"), UI.modifierTexts[0].text);

        // A level of fewer tiles than are kept ahead is built whole and played.
        Run("click Pause", "click PauseMainMenu", "wait 1");
        // gameLevels[1] holds level 2's pattern, cut here to its first three entries before the
        // level is started again.
        var level = TileManager.instance.gameLevels[1];
        level.patternGameLevel = level.patternGameLevel.Take(3).ToArray();
        Play(2);
        Run("wait 0.5");
        // The start tile and all three pattern tiles exist together, and the wheel has gone past z
        // = 5, so the short level is playable.
        Assert.Equal(new[] { "Start(Clone)", "Crates(Clone)", "Group(Clone)" }, TileManager.instance.parentGameObject.transform.Cast<Transform>().Select(t => t.name));
        Assert.True(Motor.transform.position.z > 5);
    }

    [Fact]
    public void Job05_Controls_SteerByDragJumpAndCrouchAlongTheTrack()
    {
        Launch();
        Play(2);
        // A drag of 0.1 held for half a second moves the wheel right to between 0.5 and 3 in x.
        Run("wait 0.5", "drag 0.1", "wait 0.5");
        Assert.InRange(Motor.transform.position.x, 0.5f, 3);
        Run("release", "wait 0.2");
        // x is taken after release so the jump below can be checked for sideways drift.
        var x = Motor.transform.position.x;

        Run("swipe up", "wait 0.3");
        // Within 0.3 s of an upward swipe the wheel is above y = 2 and has moved less than 0.2 in
        // x.
        Assert.True(Motor.transform.position.y > 2);
        Assert.True(Mathf.Abs(Motor.transform.position.x - x) < 0.2f);

        // The wait lets the jump land before the downward swipe; the crouch shrinks the wheel
        // below 0.65 of its scale, and it is back above 0.95 some 2.5 s later.
        Run("wait 1.5", "swipe down", "wait 0.5");
        Assert.True(Motor.transform.localScale.x < 0.65f);
        Run("wait 2.5");
        Assert.True(Motor.transform.localScale.x > 0.95f);

        // A drag of 0.5 held for 3 s takes the wheel to the right side, where it stops at x = 9.5
        // and stays on the ground at y = 0.5.
        Run("drag 0.5", "wait 3", "release");
        Assert.Equal(9.5f, Motor.transform.position.x, 1);
        Assert.Equal(0.5f, Motor.transform.position.y, 1);
    }

    [Fact]
    public void Job06_Smashing_BreaksScoresShakesAndPaysTheComboBonus()
    {
        Launch();
        // Play(3) marks levels 1 and 2 won and starts level 3, whose first points must come within
        // 5 s.
        Play(3);
        Assert.True(Until(() => GameManager.instance.score > 0, 5));
        // One smashed crate is worth 20, shown in the score text and as a floating + 20, with the
        // camera noise gain set to 1.2 and exactly one crate swapped to its broken version.
        Assert.Equal(20, GameManager.instance.score);
        Assert.Equal("20", UI.scoreTexts[0].text);
        Assert.Contains(Object.FindObjectsOfType<TextMeshProUGUI>(), t => t.text == "+ 20");
        Assert.Equal(1.2f, CameraController.instance.cameraNoise.m_AmplitudeGain);
        Assert.Single(Object.FindObjectsOfType<Destructible>(), d => d.destroyedVersion != null && d.destroyedVersion.activeSelf);

        // Twelve crates in a row: the multiplier 2 shows at the tenth, and the whole streak is paid
        // once, when the smashing has stopped for 1.8 s.
        Assert.True(Until(() => UI.perfectUI.activeSelf, 10));
        // At the tenth crate the streak is 10 × 20 = 200, shown doubled as 400.
        Assert.Equal("<size=15>x</size> 2.0 = 400", UI.perfectAmountText.text);
        Assert.True(Until(() => GameManager.instance.score >= 240, 2));
        // Twelve crates give 12 × 20 = 240; 1.5 s later, still under the 1.8 s pause, no bonus has
        // been added.
        Run("wait 1.5");
        Assert.Equal(240, GameManager.instance.score);
        Assert.True(Until(() => GameManager.instance.score > 240, 1));
        // The bonus pays the multiplier 2 on the whole streak of 240, so the score becomes 240 +
        // 480 = 720.
        Assert.Equal(240 + 2 * 240, GameManager.instance.score);
    }

    [Fact]
    public void Job07_Obstacles_HittingOneEndsTheRun()
    {
        Launch();
        Play(2);
        // Left without input on level 2, the wheel hits an obstacle between z = 220 and 222; the
        // run stops, the wheel's death object shows, OnDeath is printed and the revive screen
        // opens.
        Assert.True(Until(() => UI.keepRunningUI.activeSelf));
        Assert.InRange(Motor.transform.position.z, 220, 222);
        Assert.False(GameManager.instance.isGameStarted);
        Assert.True(Motor.wheel.deathGO.activeSelf);
        Assert.Contains("OnDeath", Output);
    }

    [Fact]
    public void Job08_Pickups_CountGemsAndCrownsTrimTheGroupAndKeepTheInterval()
    {
        Launch();
        Run("wait 2");
        Play(2);
        Run("wait 6");
        // A fresh save starts with 1500 gems and 50 crowns, so after six seconds of level 2 the
        // gems gained are 8 or 9 and exactly one crown was taken: 50 + 1 = 51.
        var gained = Data.gems - 1500;
        Assert.InRange(gained, 4 + 4, 4 + 5);
        Assert.Equal(51, Data.crowns);
        // The gem counter matches the saved value, and a + 1 popup marks a pickup.
        Assert.Equal(Data.gems.ToString(), UI.gemsTexts[0].text);
        Assert.Contains(Object.FindObjectsOfType<TextMeshProUGUI>(), t => t.text == "+ 1");

        // The three timed pickups came at once: the first showed and was taken, the others hid.
        Assert.Empty(Named("TimedGems").Concat(Named("TimedCrowns")));
    }

    [Fact]
    public void Job09_PowerUp_FiresBurstsThatBreakCratesThenShields()
    {
        Launch();
        Play(2);
        // Points from smashing, 40 being two crates, also fill the invincibility gauge.
        Assert.True(Until(() => GameManager.instance.score >= 40, 5));
        Assert.True(UI.invincibleProgressFill.fillAmount > 0);

        // Adding 1000 switches invincibility on at once instead of waiting for the gauge to fill.
        Motor.invincible.AddInvincibleValue(1000);
        Assert.True(Motor.invincible.isInvincible);
        Run("wait 0.5");
        // Within half a second bullets exist, and a crate broken more than 5 units ahead of the
        // wheel shows a burst broke it rather than the wheel.
        Assert.NotEmpty(Named("Bullet(Clone)"));
        Assert.True(Until(() => Object.FindObjectsOfType<Destructible>().Any(d => d.destroyedVersion != null && d.destroyedVersion.activeSelf && d.transform.position.z > Motor.transform.position.z + 5), 2));

        // Once invincibility ends, within 9 s, the wheel keeps a shield and stays indestructible
        // for no more than 4.1 s.
        Assert.True(Until(() => !Motor.invincible.isInvincible, 9));
        Assert.True(Motor.isIndestructible);
        Assert.True(Motor.shield.activeSelf);
        Run("wait 4.1");
        Assert.False(Motor.isIndestructible);
    }

    [Fact]
    public void Job10_DeathAndRevive_RevivesForGrowingCrownsOrByAnAd()
    {
        Launch();
        Play(2);
        Assert.True(Until(() => UI.keepRunningUI.activeSelf));
        // The first revive costs 1 crown, which is taken, and leaves the wheel indestructible
        // right after the run restarts.
        Assert.Equal("1", UI.keepRunningCostText.text);
        var crowns = Data.crowns;
        Run("click ReviveCrowns", "wait 0.1");
        Assert.Equal(crowns - 1, Data.crowns);
        Assert.True(GameManager.instance.isGameStarted);
        Assert.True(Motor.isIndestructible);

        Assert.True(Until(() => UI.keepRunningUI.activeSelf));
        // The second death asks 3 crowns; reviving with the rewarded video shows the ad instead,
        // leaves the crowns unchanged and counts a second revive.
        Assert.Equal("3", UI.keepRunningCostText.text);
        crowns = Data.crowns;
        Run("click ReviveVideo", "wait 0.1");
        Assert.Contains("[Ads] showing rewarded YOUR_KEEP_RUNNING_AD_UNIT_ID", Output);
        Assert.True(GameManager.instance.isGameStarted);
        Assert.Equal(crowns, Data.crowns);
        Assert.Equal(2, Motor.reviveTimes);
    }

    [Fact]
    public void Job11_Victory_TheBonfireEndsTheLevelWithStarsAndSaves()
    {
        Launch();
        // PlayThroughTutorials answers the five tutorial stops of level 1 with the inputs they ask
        // for.
        PlayThroughTutorials();
        // Held against the right wall up to the first trigger, the wheel is steered in toward the bonfire.
        Assert.True(Until(() => Motor.transform.position.z > 340, 40));
        // The drag is held only until moveToTarget is set, so the wheel is still at the right
        // side, past x = 8.5, when the pull toward the bonfire takes over and brings it to between
        // 3 and 7.
        Run("drag 0.5");
        Assert.True(Until(() => Motor.moveToTarget != null));
        Run("release");
        Assert.True(Motor.transform.position.x > 8.5f);
        Assert.True(Until(() => UI.victoryUI.activeSelf, 40));
        Assert.InRange(Motor.transform.position.x, 3, 7);
        Assert.True(Named("Fireworks").Length == 1);
        Assert.True(Motor.isFreezed);
        Assert.True(MusicsManager.instance.victoryMusic.isPlaying);
        // Stars follow the final score: 300 or more gives 3, 150 or more 2, anything else 1; a
        // score of 200 would show two.
        var stars = GameManager.instance.score >= 300 ? 3 : GameManager.instance.score >= 150 ? 2 : 1;
        Assert.Equal(stars, UI.victoryStars.Count(s => s.activeSelf));
        Assert.Equal(GameManager.instance.score.ToString(), UI.victoryScoreText.text);

        // After a short wait the relaunch reads back the stars of level 1 and a single victory
        // from the save.
        Run("wait 0.1");
        Launch();
        Assert.Equal(stars, Data.gameLevelsStars[0]);
        Assert.Equal(1, Data.matchVictorys);
        Assert.Empty(exceptions);
    }

    [Fact]
    public void Job12_Pause_ResumesGoesBackToTheMenuAndQuits()
    {
        Launch();
        Play(2);
        // One second into level 2 the game is paused; the z read a second later is unchanged after
        // another second, and the audio listener is paused too.
        Run("wait 1", "click Pause", "wait 1");
        var z = Motor.transform.position.z;
        Run("wait 1");
        Assert.Equal(z, Motor.transform.position.z);
        Assert.True(PauseMenu.gameIsPaused);
        Assert.True(AudioListener.pause);

        Run("click Resume", "wait 0.5");
        Assert.True(Motor.transform.position.z > z);
        // Losing focus pauses the game, and each Escape press and release toggles the pause.
        Run("focus off");
        Assert.True(PauseMenu.gameIsPaused);
        Run("key Escape down", "key Escape up");
        Assert.False(PauseMenu.gameIsPaused);
        Run("key Escape down", "key Escape up");
        Assert.True(PauseMenu.gameIsPaused);

        Run("click PauseMainMenu", "wait 1");
        Assert.True(UI.mainMenuUI.activeSelf);
        Assert.False(GameManager.instance.isGameStarted);
        // From a new run of level 1, Pause then Quit sets Application.quitRequested.
        Run("click Play", "wait 0.5", "click Level1", "click Pause", "click Quit");
        Assert.True(Application.quitRequested);
    }

    [Fact]
    public void Job13_Sound_MutesAreKeptAndMusicFollowsTheGame()
    {
        Launch();
        Assert.True(MusicsManager.instance.menuMusic.isPlaying);
        // Both toggles are flipped on the options screen; the sound effects volume drops to -80
        // dB, the mixer's muted level.
        Run("click Options", "wait 0.5", "click SoundFX", "click Music");
        AudioManager.instance.audioMixer.GetFloat("soundFXVolume", out var fx);
        Assert.Equal(-80, fx);

        // After relaunch both mute flags come back true and the music volume is at -80 dB as well.
        Launch();
        Assert.True(AudioManager.instance.soundFXMute);
        Assert.True(AudioManager.instance.musicBGMute);
        AudioManager.instance.audioMixer.GetFloat("musicBGVolume", out var music);
        Assert.Equal(-80, music);
        Play(2);
        // Starting a level switches from the menu music to the start music.
        Assert.True(MusicsManager.instance.startMusic.isPlaying);
        Assert.False(MusicsManager.instance.menuMusic.isPlaying);
    }

    [Fact]
    public void Job14_Wheels_PreviewUnlockWithCrownsOrAdsAndFallBackToTheOwnedOne()
    {
        Launch();
        // Previewing the next wheel puts it on the motor and shows its unlock price of 30 crowns;
        // closing the screen without unlocking puts the owned wheel, index 0, back.
        Run("click Wheels", "wait 1", "click WheelNext");
        Assert.Equal("Spiky", UI.wheelNameText.text);
        Assert.Equal("SpikyWheel(Clone)", Motor.wheel.name);
        Assert.True(UI.wheelUnlockUI.activeSelf);
        Assert.Equal("30", UI.wheelUnlockCostCrownsText.text);
        Run("click WheelsClose");
        Assert.Equal(0, Data.selectedWheelIndex);
        Assert.Equal("ClassicWheel(Clone)", Motor.wheel.name);

        Run("click Wheels", "wait 1", "click WheelNext");
        // Three rewarded ads unlock wheel 1, the count of watched ads is kept per wheel, and the
        // unlock animation plays.
        for (int i = 0; i < 3; i++) Run("click UnlockAds", "wait 0.1");
        Assert.True(Data.wheelsDeblocked[1]);
        Assert.Equal(3, Data.watchedAdsWheelsDeblock[1]);
        Assert.True(UI.unlockWheelAnimationUI.activeSelf);

        // With the starting 50 crowns, unlocking wheel 2 opens the shop; with 100 crowns it
        // unlocks and leaves 10, so it cost 90, and the server file records the
        // UnlockWheelWithCroun call.
        Run("click WheelNext", "click UnlockCrowns");
        Assert.True(Purchase.instance.purchaseMenuUI.activeSelf);
        Data.crowns = 100;
        Run("click ShopClose", "click UnlockCrowns");
        Assert.True(Data.wheelsDeblocked[2]);
        Assert.Equal(10, Data.crowns);
        Assert.Contains("UnlockWheelWithCroun", Server);
    }

    [Fact]
    public void Job15_Upgrades_BuyFeatureLevelsWithGemsOrCrowns()
    {
        Launch();
        // Upgrade.2 and Upgrade.4 raise features 1 and 3 of wheel 0 to level 1, so Upgrade.N buys
        // feature N − 1; together they cost 200 gems (1500 to 1300) and 5 crowns (50 to 45).
        Run("click Wheels", "wait 1", "click Upgrade.2", "click Upgrade.4");
        Assert.Equal(1300, Data.gems);
        Assert.Equal(45, Data.crowns);
        Assert.Equal(1, PlayerLevels.instance.GetPlayerFeatureLevel(0, 1));
        Assert.Equal(1, PlayerLevels.instance.GetPlayerFeatureLevel(0, 3));
        var speed = UI.wheelsButtonsContentUI.GetComponentsInChildren<PlayerFeatureButton>()[1];
        // The next speed level is priced 400 gems, and the armour upgrade shows a second armour
        // piece.
        Assert.Equal("400", speed.costGemsText.text);
        Assert.Equal(new[] { true, true, false, false, false }, Motor.wheel.armorsGO.Select(a => a.activeSelf));

        // With only 100 gems, buying Upgrade.1 opens the shop and leaves feature 0 at level 0.
        Data.gems = 100;
        Run("click Upgrade.1");
        Assert.True(Purchase.instance.purchaseMenuUI.activeSelf);
        Assert.Equal(0, PlayerLevels.instance.GetPlayerFeatureLevel(0, 0));
    }

    [Fact]
    public void Job16_Tutorials_HoldTheWheelUntilTheInputAndCanBeSilenced()
    {
        Launch();
        // Google sign-in is started first so the achievement at the end can be reported.
        GooglePlayGamesManager.StartLogin();
        Run("click Play", "wait 0.5", "click Level1");
        Assert.True(Until(() => Motor.isFreezed));
        Assert.True(Tutorials.instance.tutorialsUI[1].activeSelf);
        // The first tutorial freezes the wheel; the opposite drag is ignored and z stays the same.
        var z = Motor.transform.position.z;
        Run("wait 1", "drag -0.6", "release", "wait 0.2");
        Assert.Equal(z, Motor.transform.position.z);
        // DontShowAgain saves 1 under DontShowTutorials and hides the tutorial; the drag it asked
        // for then lets the wheel move on, and the achievement is printed within 10 s.
        Run("click DontShowAgain");
        Assert.Equal(1, PlayerPrefs.GetInt("DontShowTutorials"));
        Assert.False(Tutorials.instance.tutorialsUI[1].activeSelf);
        Run("drag 0.6", "release", "wait 0.5");
        Assert.True(Motor.transform.position.z > z);
        Assert.True(Until(() => Output.Contains("[Play Games] achievement " + GPGSIds.achievement_tried_something_new), 10));
    }

    [Fact]
    public void Job17_TapCodes_RunTheirActions()
    {
        Launch();
        // Tap code 1-2-3-4 adds 1500 to both currencies: 1500 to 3000 gems and 50 to 1550 crowns.
        Run("click Tap1", "click Tap2", "click Tap3", "click Tap4", "click TapCheck");
        Assert.Equal(3000, Data.gems);
        Assert.Equal(1550, Data.crowns);

        // After a pause, 4-3-2-1 creates new player data, so gems return to the 1500 of a fresh
        // save.
        Run("wait 3", "click Tap4", "click Tap3", "click Tap2", "click Tap1", "click TapCheck");
        Assert.Equal(1500, Data.gems);
        Assert.Contains("(TapCode) CreateNewPlayerData = true", Output);

        // 4-4-4-4 shows an interstitial, 1-2-1-2 logs in to Facebook, 2-2-2-2 logs out of it,
        // 3-3-3-3 signs out of Google Play Games, and 1-1-1-1 clears DontShowTutorials and quits.
        Run("click Tap4", "click Tap4", "click Tap4", "click Tap4", "click TapCheck", "wait 0.1");
        Assert.Contains("[Ads] showing interstitial", Output);
        Run("click Tap1", "click Tap2", "click Tap1", "click Tap2", "click TapCheck", "wait 0.1");
        Assert.Contains("(TapCode) + facebook login = True", Output);
        Run("click Tap2", "click Tap2", "click Tap2", "click Tap2", "click TapCheck");
        Assert.Contains("[Facebook] logged out", Output);
        GooglePlayGamesManager.StartLogin();
        Run("wait 0.1", "click Tap3", "click Tap3", "click Tap3", "click Tap3", "click TapCheck");
        Assert.False(GooglePlayGamesManager.IsLogged());
        Run("click Tap1", "click Tap1", "click Tap1", "click Tap1", "click TapCheck");
        Assert.Equal(0, PlayerPrefs.GetInt("DontShowTutorials"));
        Assert.True(Application.quitRequested);
    }

    [Fact]
    public void Job18_Ads_BannerAtLaunchInterstitialOnEverySecondReturn()
    {
        Launch();
        Assert.Contains("[Ads] banner YOUR_BANNER_AD_UNIT_ID loaded", Output);
        // Each round dies on level 2 and returns to the map; the interstitial shows only on the
        // second return, so the count is 0 and then 1.
        for (int run = 1; run <= 2; run++)
        {
            Play(2);
            Assert.True(Until(() => UI.deathUI.activeSelf));
            Run("click DeathMenu", "wait 1");
            Assert.True(UI.gameLevelUI.activeSelf);
            Assert.Equal(run == 2 ? 1 : 0, Count(Output, "[Ads] showing interstitial"));
        }
    }

    [Fact]
    public void Job19_Shop_UnpaidPurchasesAreRefusedPaidOnesGrantTheirPack()
    {
        Launch();
        // Until IAPButton.PayForTest(true) is called, purchases are cancelled and the gems stay at
        // 1500.
        Run("click Shop", "click gems.pack1");
        Assert.Equal("Purshase Canceled!", Purchase.instance.feedbackText.text);
        Assert.True(Purchase.instance.feedbackUINegative.activeSelf);
        Assert.Equal(1500, Data.gems);

        IAPButton.PayForTest(true);
        Run("click FeedbackClose", "click crowns.pack2");
        // A paid crowns.pack2 adds 50 crowns, 50 to 100, and shows the positive feedback and the
        // reward screen.
        Assert.Equal(100, Data.crowns);
        Assert.Equal("You have successfully purchased 50 Crowns", Purchase.instance.feedbackText.text);
        Assert.True(Purchase.instance.feedbackUIPositive.activeSelf);
        Assert.True(UI.RewardUI.activeSelf);
        Run("click FeedbackClose", "click ShopClose");
        Assert.False(Purchase.instance.purchaseMenuUI.activeSelf);
    }

    [Fact]
    public void Job20_OnlineAccount_LogsInWithTheDeviceAndShowsTheProfile()
    {
        // A three-byte file serves as the avatar image; GOOGLE_PLAYER lists the Google player's
        // fields separated by semicolons, ending with that file's URI.
        var avatar = Path.Combine(folder, "avatar.png");
        Directory.CreateDirectory(folder);
        File.WriteAllBytes(avatar, new byte[] { 1, 2, 3 });
        Environment("GOOGLE_PLAYER", "g-7;Robin;robin@example.com;" + new System.Uri(avatar));
        Launch();
        var id = PlayfabManager.instance.playFabId;
        // The device login writes the device id into the server file.
        Assert.Contains("\"phone-1\"", Server);
        Run("click Account", "wait 0.5", "click ConnectGoogle", "wait 0.5");
        GameManager.instance.score = 120;
        GameManager.instance.CheckHightScore();
        Run("wait 0.1");

        Launch();
        // The relaunch on the same device logs in to the same PlayFab account and gets back the
        // display name, the avatar bytes and the high score of 120.
        Assert.Equal(id, PlayfabManager.instance.playFabId);
        Assert.Equal("Robin", UI.playerDisplayNames[0].text);
        Assert.Equal(new byte[] { 1, 2, 3 }, ((Texture2D)UI.avatarsRawImage[0].texture).data);
        Assert.True(UI.avatarsRawImage[0].gameObject.activeSelf);
        Assert.Equal("120", UI.hightScoreTexts[2].text);
        // Opening the Account screen also writes a PlayFab event naming the window.
        Assert.Contains("[PlayFab] WritePlayerEvent EventOpenWindow {\"WindowName\":\"Account\",\"Info\":\"\"}: answered", Output);
    }

    [Fact]
    public void Job21_CloudSave_EachSaveIsSentAndLoadingReadsItBack()
    {
        Launch();
        Data.gems = 4321;
        SaveSystem.instance.SavePlayer();
        Run("wait 0.1");
        // CloudData parses the server file, takes the first account's _playerData string and
        // parses that as JSON, where the saved 4321 gems appear.
        Assert.Equal(4321, (int)CloudData()["gems"]);

        // Saved again while offline: the next launch loads that, then the cloud copy.
        PlayfabManager.instance.playFabId = null;
        // The local value of 100 is later replaced by the cloud's 4321.
        Data.gems = 100;
        SaveSystem.instance.SavePlayer();
        Launch();
        Assert.Equal(4321, Data.gems);
    }

    [Fact]
    public void Job22_Leaderboard_ShowsRankNameOrIdScoreAndAvatar()
    {
        Launch("phone-1");
        // Two devices make two accounts in one server file: phone-1 scores 500 with no display
        // name, and phone-2 links Facebook and scores 300.
        var first = PlayfabManager.instance.playFabId;
        GameManager.instance.score = 500;
        GameManager.instance.CheckHightScore();
        Run("wait 0.1");
        Launch("phone-2");
        Run("click Account", "wait 0.5", "click ConnectFacebook", "wait 0.5", "click AccountClose", "wait 1");
        GameManager.instance.score = 300;
        GameManager.instance.CheckHightScore();
        Run("wait 1.5", "click HighScoreClose", "click Leaderboard", "wait 0.2");

        var rows = UI.leaderboardsContentUI.GetComponentsInChildren<LeaderboardPlayerButton>();
        // Rows are ranked by score; the first shows its PlayFab id for want of a name, and the
        // second's avatar, which cannot be fetched, stays hidden.
        Assert.Equal(new[] { "1", "2" }, rows.Select(r => r.positionText.text));
        Assert.Equal(new[] { first, "Alex" }, rows.Select(r => r.playerNameText.text));
        Assert.Equal(new[] { "500", "300" }, rows.Select(r => r.scoreText.text));
        Assert.Contains("[Error] Cannot resolve destination host", Output);
        Assert.False(rows[1].avatarsRawImage.gameObject.activeSelf);
    }

    [Fact]
    public void Job23_AccountScreen_LinksFacebookAndGoogleRewardingAndSendingTheProfile()
    {
        Launch();
        Run("click Account", "wait 0.5");
        // Both invitations show before linking; linking Facebook pays 15 crowns (50 to 65), hides
        // its invitation and copies id, name, email and picture address into the account.
        Assert.True(UI.accountInviteToLoginFacebook.activeSelf);
        Assert.True(UI.accountInviteToLoginGoogle.activeSelf);
        Run("click ConnectFacebook", "wait 0.5");
        Assert.Equal(65, Data.crowns);
        Assert.False(UI.accountInviteToLoginFacebook.activeSelf);
        Assert.True(UI.accountInviteToLoginText.activeSelf);
        var account = (JObject)JObject.Parse(Server)["accounts"].First.First;
        Assert.Equal("1000001", (string)account["facebookId"]);
        Assert.Equal("Alex", (string)account["displayName"]);
        Assert.Equal("alex.martin@example.com", (string)account["email"]);
        Assert.StartsWith("http://graph.facebook.com/1000001/picture", (string)account["avatarUrl"]);

        // Linking Google pays another 15 (65 to 80), removes the remaining invitation text and
        // stores the Google id.
        Run("click ConnectGoogle", "wait 0.5");
        Assert.Equal(80, Data.crowns);
        Assert.False(UI.accountInviteToLoginText.activeSelf);
        Assert.Equal("g-2001", (string)JObject.Parse(Server)["accounts"].First.First["googleId"]);
    }

    [Fact]
    public void Job24_Facebook_SharesRequestsInvitesListsFriendsAndLogsOut()
    {
        // FACEBOOK_FRIENDS names the friends the login returns, separated by semicolons; each is
        // printed as a friend playing.
        Environment("FACEBOOK_FRIENDS", "Ann;Bob");
        Launch();
        Run("click Account", "wait 0.5", "click ConnectFacebook", "wait 0.5");
        // Share, request, invite and friends each print their call to the output.
        Run("click FacebookShare", "click FacebookRequest", "click FacebookInvite", "click FacebookFriends", "wait 0.1");
        Assert.Contains("[Facebook] share https://example.com/wheel-game \"Rolling and smashing\"", Output);
        Assert.Contains("[Facebook] game request \"Hey! Come and play this awesome game!\"", Output);
        Assert.Contains("[Facebook] app invite https://play.google.com/store/apps/details?id=", Output);
        Assert.Contains("Friend playing: Ann", Output);
        Assert.Contains("Friend playing: Bob", Output);
        FacebookManager.instance.Logout();
        Assert.False(FacebookManager.instance.IsLogged());
    }

    [Fact]
    public void Job25_GooglePlayGames_AchievementsLeaderboardsScoresAndSignOut()
    {
        Launch();
        // Opening achievements signs in to Google Play Games and lists them; a high score of 250
        // then appears in the leaderboard listing.
        Run("click Achievements", "wait 0.1");
        Assert.True(GooglePlayGamesManager.IsLogged());
        Assert.Contains("[Play Games] achievements: YOUR_ACHIEVEMENT_ID 100%", Output);
        GameManager.instance.score = 250;
        GameManager.instance.CheckHightScore();
        Run("wait 1.5", "click HighScoreClose", "click GoogleLeaderboard");
        Assert.Contains("[Play Games] leaderboards: YOUR_LEADERBOARD_ID 250", Output);
        // Logout clears the authenticated flag.
        GooglePlayGamesManager.instance.Logout();
        Assert.False(GooglePlayGamesManager.authenticated);
    }

    [Fact]
    public void Job26_Boulder_RollsJumpsCrouchesAndSteersByTilt()
    {
        Launch();
        // The Boulder scene's player is a rigidbody: it rests at y = 0.5 and rolls forward at 5 in
        // z.
        Run("scene Boulder", "wait 1");
        var boulder = GameObject.FindWithTag("Player").transform;
        Assert.Equal(0.5f, boulder.position.y, 1);
        Assert.Equal(5, boulder.GetComponent<Rigidbody>().velocity.z, 1);
        // An upward swipe lifts it above y = 1 within 0.2 s.
        Run("swipe up", "wait 0.2");
        Assert.True(boulder.position.y > 1);
        // After landing, a downward swipe halves its scale at once; 1.6 s later the scale is back
        // to 1 and it is on the ground.
        Run("wait 2", "swipe down");
        Assert.Equal(0.5f, boulder.localScale.x);
        Run("wait 1.6");
        Assert.Equal(1, boulder.localScale.x);
        Assert.Equal(0.5f, boulder.position.y, 1);
        // Tilting the device by 0.5 for a second steers it beyond x = 1.
        Run("tilt 0.5", "wait 1");
        Assert.True(boulder.position.x > 1);
    }

    [Fact]
    public void Job27_CommonScreens_RewardMessageLoadingScrollingAndHidden()
    {
        // ADS_FAIL makes ads unavailable, which the unlock-by-ad button below reports in the
        // message box.
        Environment("ADS_FAIL", "1");
        Launch();
        // After boot the loading screen is hidden and no object named EditorNote remains.
        Assert.False(UI.loadingUI.activeSelf);
        Assert.False(Named("EditorNote").Any());
        // The water's UV slider moves the texture offset by 0.05 in x over half a second, so 0.1 a
        // second.
        var water = Object.FindObjectsOfType<SlideUvs>().Single().GetComponent<Renderer>().material;
        var offset = water.mainTextureOffset.x;
        Run("wait 0.5");
        Assert.Equal(offset + 0.05f, water.mainTextureOffset.x, 3);

        Run("click Wheels", "wait 1", "click WheelNext", "click UnlockAds");
        Assert.Equal("Ads no availible, Please try later!", UI.messageBoxMessageText.text);
        Run("click MessageClose", "click WheelsClose", "wait 1");
        Assert.False(UI.messageBoxUI.activeSelf);

        // Tap code 1-2-3-4 opens the reward screen with + 1500 crowns, one floating gem text and
        // 15 crown texts; 3 s later the screen and the texts are gone.
        Run("click Tap1", "click Tap2", "click Tap3", "click Tap4", "click TapCheck", "wait 1");
        Assert.True(UI.RewardUI.activeSelf);
        Assert.Equal("+ 1500", UI.rewardCrownsUI.GetComponentInChildren<TextMeshProUGUI>().text);
        Assert.Single(Named("GemText(Clone)"));
        Assert.Equal(15, Named("CrownText(Clone)").Length);
        Run("wait 3");
        Assert.False(UI.RewardUI.activeSelf);
        Assert.Empty(Named("GemText(Clone)"));
    }

}
