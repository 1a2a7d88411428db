using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

/// <summary>The rules, branches and error paths that the jobs rest on; each names its job.</summary>
public class RuleTests : GameTest
{
    [Fact] // job 21: each wheel gets back its own feature levels from the cloud
    public void CloudSave_EachWheelReadsBackItsOwnFeatureLevels()
    {
        Launch();
        Data.levelFeatures[1][2] = 3;
        Data.levelFeatures[2][5] = 1;
        SaveSystem.instance.SavePlayer();
        Run("wait 0.1");
        PlayfabManager.instance.playFabId = null;
        SaveSystem.instance.SavePlayer(SaveSystem.instance.ResetPlayerDataLevelFeatures(Data));

        Launch();
        Assert.Equal(3, PlayerLevels.instance.GetPlayerFeatureLevel(1, 2));
        Assert.Equal(1, PlayerLevels.instance.GetPlayerFeatureLevel(2, 5));
        Assert.Equal(0, PlayerLevels.instance.GetPlayerFeatureLevel(0, 2));
    }

    [Fact] // job 21: the data sent is the data saved, on a first launch and after new player data
    public void CloudSave_SendsTheDataThatWasSaved()
    {
        Launch();
        Run("wait 0.1");
        Assert.Equal(3, ((JArray)CloudData()["levelFeatures"]).Count);
        Data.gems = 9;
        SaveSystem.instance.SavePlayer();
        Run("click Tap4", "click Tap3", "click Tap2", "click Tap1", "click TapCheck", "wait 0.1");
        Assert.Equal(1500, (int)CloudData()["gems"]);
        Assert.Empty(exceptions);
    }

    [Fact] // job 8: a timed pickup keeps its display interval, not the time stamp
    public void Pickups_ATimedPickupHidesWithinItsIntervalOfTheLastOne()
    {
        Launch();
        Play(2);
        Run("wait 0.1");
        Assert.Empty(Named("TimedGems"));
    }

    [Fact] // jobs 4 and 12: a run left from the pause menu does not leave the next one paused
    public void Pause_TheNextRunAfterLeavingFromThePauseSpeedsUp()
    {
        Launch();
        Play(2);
        Run("wait 1", "click Pause", "click PauseMainMenu", "wait 1");
        Play(2);
        var speed = Motor.speed;
        Run("wait 2");
        Assert.True(Motor.speed > speed);
        Run("key Escape down", "key Escape up");
        Assert.True(PauseMenu.gameIsPaused);
    }

    [Fact] // jobs 1 and 14: back at the menu, the selected wheel is on the player again
    public void Boot_EveryLoadOfTheMenuPutsTheSelectedWheelOn()
    {
        Launch();
        Data.wheelsDeblocked[1] = true;
        Run("click Wheels", "wait 1", "click WheelNext", "click WheelsClose");
        SaveSystem.instance.SavePlayer();
        Run("wait 0.1", "scene Main", "wait 0.5");
        Assert.Equal("SpikyWheel(Clone)", Motor.wheel.name);
        Assert.Single(Motor.GetComponentsInChildren<Wheel>());
    }

    [Fact] // job 10: the cost grows with revives, the shop opens when short, the time runs out
    public void DeathAndRevive_CostGrowsShopWhenShortDefeatWhenTimeRunsOut()
    {
        Launch();
        Play(2);
        Assert.Equal(new[] { 1, 3, 4, 6 }, Enumerable.Range(0, 4).Select(n => { Motor.reviveTimes = n; return GameManager.instance.GetReviveCost(); }));
        Motor.reviveTimes = 0;
        Assert.True(Until(() => UI.keepRunningUI.activeSelf));
        Data.crowns = 0;
        Run("click ReviveCrowns", "wait 0.5");
        Assert.True(Purchase.instance.purchaseMenuUI.activeSelf);
        Assert.False(GameManager.instance.isGameStarted);

        Assert.True(Until(() => UI.deathUI.activeSelf, 7));
        Assert.Equal(1, Data.matchDefeats);
        Assert.True(GameManager.instance.score > 0);
        Assert.Equal(GameManager.instance.score, Data.hightScore);
        Assert.Equal(GameManager.instance.score.ToString(), UI.deathScoreText.text);
    }

    [Fact] // job 11: stars from score over target
    public void Victory_StarsFromScoreOverTarget()
    {
        Launch();
        Run("click Play", "wait 0.5", "click Level1", "wait 0.1");
        foreach (var (score, stars) in new[] { (300, 3), (150, 2), (149, 1) })
        {
            GameManager.instance.score = score;
            GameManager.instance.VictoryLevel();
            Assert.Equal(stars, UI.victoryStars.Count(s => s.activeSelf));
            Assert.Equal(stars, Data.gameLevelsStars[0]);
        }
    }

    [Fact] // job 3: a level past the player's level does not start, even if its button is pressed
    public void LevelMap_ALockedLevelRefusesToStart()
    {
        Launch();
        Run("click Play", "wait 0.5");
        UI.buttonGameLevels[2].OnClickButtonGameLevel();
        Assert.False(GameManager.instance.isGameStarted);
        Data.gameLevelsStars[0] = 2;
        Data.gameLevelsStars[1] = 1;
        UI.RefreshGameLevelUI();
        Assert.True(UI.buttonGameLevels[2].button.interactable);
        Run("click Level3");
        Assert.Equal(2, GameManager.instance.playGameLevel);
    }

    [Fact] // job 3: once every level has stars, all stay open and the first win of the last one moves the avatar to it
    public void LevelMap_EveryLevelWonLeavesEveryLevelOpen()
    {
        Launch();
        Play(3);
        Run("wait 0.5");
        GameManager.instance.score = 900;
        GameManager.instance.VictoryLevel();
        Run("click VictoryContinue", "wait 6");
        Assert.Empty(exceptions);
        var levels = UI.buttonGameLevels;
        Assert.All(levels, level => Assert.False(level.locked.activeSelf));
        Assert.Equal(new[] { 1, 1, 3 }, levels.Select(level => level.victoryStars.Count(s => s.activeSelf)));
        Assert.Equal(levels[2].transform.position + new Vector3(0, 35), UI.playerAvatarPosition.position);
        Run("click Level2");
        Assert.Equal(1, GameManager.instance.playGameLevel);
    }

    [Fact] // job 15: the cost rises with the level and the top level ends the upgrades
    public void Upgrades_CostByLevelAndTheTopLevelCap()
    {
        Launch();
        Assert.Equal(new[] { 200, 400, 600, 800, 1000 }, Enumerable.Range(0, 5).Select(SaveSystem.instance.playerFeaturesTemplate[1].GetUpgradeCost));
        Data.gems = 10000;
        Data.levelFeatures[0][1] = 3;
        Run("click Wheels", "wait 1", "click Upgrade.2");
        Assert.Equal(9200, Data.gems);
        Assert.Equal(4, PlayerLevels.instance.GetPlayerFeatureLevel(0, 1));
        var speed = UI.wheelsButtonsContentUI.GetComponentsInChildren<PlayerFeatureButton>(true)[1];
        Assert.False(speed.buttonUpgrade.activeSelf);
        speed.OnClickUpgrade();
        Assert.Equal(9200, Data.gems);
    }

    [Fact] // job 15: feature levels change the pickup interval, the burst size and the invincible time
    public void Upgrades_LevelsChangePickupIntervalBurstAndInvincibleTime()
    {
        Launch();
        Data.levelFeatures[0][4] = 4;
        Data.levelFeatures[0][5] = 1;
        Data.levelFeatures[0][0] = 2;
        Run("wait 2");
        Play(2);
        Run("wait 0.1");
        Assert.Empty(Named("TimedGems"));

        Motor.invincible.SetInvincible();
        var start = Time.time;
        Run("wait 0.3");
        Assert.Equal(2, Named("Bullet(Clone)").Length);
        Assert.True(Until(() => !Motor.invincible.isInvincible, 14));
        Assert.InRange(Time.time - start, 11.9f, 12.2f);
    }

    [Fact] // job 16: silenced, no step shows or holds the wheel; tap code 1111 and a relaunch bring them back
    public void Tutorials_SilencedStepsNeitherShowNorHoldUntilTheResetCode()
    {
        Launch();
        PlayerPrefs.SetInt("DontShowTutorials", 1);
        Run("click Play", "wait 0.5", "click Level1");
        for (float z = 0; z < 200; z = Motor.transform.position.z)
        {
            Run("wait 0.5");
            Assert.True(Motor.transform.position.z > z);
            Assert.DoesNotContain(Tutorials.instance.tutorialsUI, panel => panel.activeSelf);
        }
        Run("click Pause", "click PauseMainMenu", "wait 3", "click Tap1", "click Tap1", "click Tap1", "click Tap1", "click TapCheck");
        Launch();
        Run("click Play", "wait 0.5", "click Level1");
        Assert.True(Until(() => Motor.isFreezed));
        Assert.True(Tutorials.instance.tutorialsUI[1].activeSelf);
    }

    [Fact] // job 17: a code runs only when length and order both match
    public void TapCodes_MatchOnlyOnTheWholeSequence()
    {
        Launch();
        Run("click Tap1", "click Tap2", "click Tap3", "click TapCheck");
        Run("click Tap2", "click Tap1", "click Tap3", "click Tap4", "click TapCheck");
        Run("click Tap1", "click Tap2", "click Tap3", "click Tap4", "click Tap4", "click TapCheck");
        Assert.Equal(1500, Data.gems);
        Assert.Empty(TapCode.instance.entredSecretCodesIds);
        Run("click Tap1", "click Tap2", "click Tap3", "click Tap4", "click TapCheck");
        Assert.Equal(3000, Data.gems);
    }

    [Fact] // job 19: a paid but unknown product gives nothing
    public void Shop_AnUnknownProductGivesNothing()
    {
        Launch();
        IAPButton.PayForTest(true);
        Purchase.instance.OPurshaseCompleted(new Product { definition = new ProductDefinition { id = "gems.pack9" } });
        Assert.Equal("Sorry this product is not defined", Purchase.instance.feedbackText.text);
        Assert.True(Purchase.instance.feedbackUINegative.activeSelf);
        Assert.Equal(1500, Data.gems);
    }

    [Fact] // job 23: only the first link of an account rewards
    public void Account_OnlyTheFirstLinkRewards()
    {
        Launch();
        Run("click Account", "wait 0.5", "click ConnectFacebook", "wait 0.5");
        Assert.Equal(65, Data.crowns);
        FacebookManager.instance.Logout();
        Run("click Tap1", "click Tap2", "click Tap1", "click Tap2", "click TapCheck", "wait 0.5");
        Assert.True(FacebookManager.instance.IsLogged());
        Assert.Equal(65, Data.crowns);
    }

    [Fact] // job 20: a failed login answers through the error path and nothing reaches the server
    public void OnlineAccount_AFailedLoginLeavesThePlayerOffline()
    {
        Launch("");
        Assert.Contains("OnLoginMobileFailure = InvalidParams: AndroidDeviceId is required", Output);
        Assert.True(string.IsNullOrEmpty(PlayfabManager.instance.playFabId));
        Assert.False(System.IO.File.Exists(System.IO.Path.Combine(folder, "server.json")));
    }

    [Fact] // jobs 5 and 7: a low obstacle is jumped, a high one crouched under
    public void Obstacles_JumpOverTheLowOneCrouchUnderTheHighOne()
    {
        Launch();
        Play(2);
        Assert.True(Until(() => Motor.transform.position.z > 208));
        Run("swipe up");
        Assert.True(Until(() => Motor.transform.position.z > 290));
        Run("swipe down");
        Assert.True(Until(() => Motor.transform.position.z > 310, 3));
        Assert.True(GameManager.instance.isGameStarted);
        Assert.Equal(0, Motor.reviveTimes);
    }

    [Fact] // job 7: shielded the wheel passes through, invincible it smashes
    public void Obstacles_ShieldPassesThroughInvincibleSmashes()
    {
        Launch();
        Play(2);
        Assert.True(Until(() => Motor.transform.position.z > 210));
        Motor.SetIndestructible();
        Assert.True(Until(() => Motor.transform.position.z > 225, 2));
        var low = Named("LowObstacle").Single();
        Assert.False(low.GetComponent<Collider>().enabled);
        Assert.False(low.GetComponent<Destructible>().destroyedVersion.activeSelf);

        Assert.True(Until(() => Motor.transform.position.z > 298, 5));
        Motor.invincible.isInvincible = true;
        Assert.True(Until(() => Motor.transform.position.z > 305, 2));
        Assert.True(GameManager.instance.isGameStarted);
        Assert.True(Named("HighObstacle").Single().GetComponent<Destructible>().destroyedVersion.activeSelf);
    }

    [Fact] // job 5: the options pick tilt or keys and the sensitivity, kept in PlayerPrefs
    public void Controls_TiltOrKeysAndTheSensitivityOption()
    {
        Launch();
        Run("click Options", "wait 0.5", "click Tilt", "click Sensitivity 9");
        Assert.Equal(3f, Motor.Sensivility);
        Assert.Equal(1, PlayerPrefs.GetInt("controlType"));
        Run("click OptionsClose", "wait 1");
        Play(2);
        Run("tilt 0.2", "wait 0.5");
        Assert.True(Motor.transform.position.x > 0.5f);

        Launch(phone: false);
        Assert.Equal(3f, Motor.Sensivility);
        Play(2);
        Run("tilt 0.2", "wait 0.5");
        Assert.Equal(0, Motor.transform.position.x, 2);
        Run("key LeftArrow down", "wait 0.2", "key LeftArrow up");
        Assert.True(Motor.transform.position.x < -1);
    }

    [Fact] // job 8: the achievement fires when a run's gems reach exactly 50
    public void Pickups_TheFiftyGemAchievementNeedsExactlyFifty()
    {
        Launch();
        Run("click Achievements", "wait 0.1");
        Play(2);
        const string report = "[Play Games] achievement YOUR_ACHIEVEMENT_ID";
        var before = Count(Output, report);
        UI.AddGem(49);
        UI.AddGem(1);
        UI.AddGem(1);
        Assert.Equal(before + 1, Count(Output, report));
        UI.SubstactGem(51);
        UI.AddGem(60);
        Assert.Equal(before + 1, Count(Output, report));
    }
}
