/*
 * Runs one play of a level. StartPlay puts the UI, music, tile generation, player and camera into
 * play mode. The run ends through VictoryLevel, or through OnDeath followed by either a revive
 * (KeepRunning, ValidateKeepRunning) or DefeatLevel. isGameStarted is the shared flag other
 * scripts, such as Invincible, read to know whether gameplay is live. Start sends the player to
 * the Loading scene when the SaveSystem singleton does not exist yet, since the save and progress
 * calls here rely on it.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameManager : MonoBehaviour{
  public static GameManager instance;
  public bool isGameStarted = false;

  /// <summary>
  /// Points for the current run, compared with the level objective and the saved high score.
  /// </summary>
  [HeaderAttribute("Scores Texts Fields")]
  public int score = 0;
  public int startingGems = 0;
  public int startingCrowns = 0;
  /// <summary>
  /// Zero-based index into TileManager.gameLevels; analytics events report it plus one.
  /// </summary>
  public int playGameLevel = 0;

  [HeaderAttribute("Fields")]
  public PlayerMotor playerMotor;
  public bool requestKeepRunning = false;

  /// <summary>
  /// Base revive price in crowns, multiplied by the number of revives in GetReviveCost.
  /// </summary>
  [HeaderAttribute("Params")]
  private float keepRunningCost = 1.5f;
  public float modifierAmount = 1.0f;

  void Awake(){
    if(instance == null){
        instance = this;
    }else if(instance != this){
        Destroy(this);
    }
  }

  void Start(){
    Screen.sleepTimeout = SleepTimeout.NeverSleep;
    if(SaveSystem.instance == null){
      Debug.LogWarning("Loading Scene not loaded yet!");
      SceneManager.LoadScene("Loading");
      return;
    }else{
      Debug.Log("Loading Scene loaded");
    }

    if(playerMotor == null){
      // Falls back to the object tagged Player when no motor was assigned in the Inspector.
      playerMotor = GameObject.FindWithTag("Player").GetComponent<PlayerMotor>();
    }

    UIManger.instance.HideGameUI();
  }

  public void StartPlay(int _gameLevel){
    // Repeated calls are ignored while a run is going, so a second press cannot restart the level.
    if(!isGameStarted){
      UIManger.instance.HideMainMenu();
      UIManger.instance.ShowGameUI();
      isGameStarted = true;
      playGameLevel = _gameLevel;
      TileManager.instance.InitGameLevel(playGameLevel);
      UIManger.instance.invincibleProgressFill.fillAmount = 0f;

      MusicsManager.instance.ChangeMusic(MusiqueType.startMusic);

      playerMotor.StartPlaying();

      StartCoroutine(startCameraSwaping());

      startingGems = PlayerLevels.instance.playerData.gems;
      startingCrowns = PlayerLevels.instance.playerData.crowns;

      PlayfabManager.instance.EventPlaying("StartPlay", (playGameLevel+1).ToString());
    }
  }

  IEnumerator startCameraSwaping(){
    float waitTime = 1.5f;
    // A faster player shortens each camera phase. With speedModifier 1.2 the wait is 1.5 - 0.2 =
    // 1.3 seconds, so the top and look-at views take 2.6 seconds before the follow view. A
    // modifier of 2.5 or more makes the wait zero or less.
    waitTime = waitTime - (playerMotor.speedModifier - 1);

    CameraController.instance.ChangeCameraState(CameraState.FollowFromTop);
    Debug.Log("Cam State = FollowFromTop | waitTime = "+waitTime);
    yield return new WaitForSeconds(waitTime);

    CameraController.instance.ChangeCameraState(CameraState.LookAt);
    Debug.Log("Cam State = LookAt");
    yield return new WaitForSeconds(waitTime);

    CameraController.instance.ChangeCameraState(CameraState.Follow);
    Debug.Log("Cam State = Follow");

  }

  public void VictoryLevel(){
    int objectifScore = TileManager.instance.gameLevels[playGameLevel].objectifScore;
    int lvlVictory = 1;
    // Stars come from the score ratio: the full objective gives 3, half of it gives 2, and less
    // gives 1. For example, an objective of 200 and a score of 130 give 0.65, which is 2 stars.
    float percent = ((float)score/(float)objectifScore);
    if(percent >= 1.00f){
      lvlVictory = 3;
    }else if(percent >= 0.50f){
      lvlVictory = 2;
    }

    playerMotor.Freeze();
    CameraController.instance.ChangeCameraState(CameraState.FollowCrouch);

    // Read before PlayerLevels.Victory is called, so it compares against the player level as it
    // stood before this win was recorded.
    Global.animateLevelUpGameLevelUI = (PlayerLevels.instance.GetPlayerGameLevel() == playGameLevel);
    Debug.Log("<b><color=blue>PlayerLevels.instance.GetPlayerGameLevel() = "+PlayerLevels.instance.GetPlayerGameLevel()+" playGameLevel = "+playGameLevel+"</color></b>");
    PlayerLevels.instance.Victory(playGameLevel, lvlVictory, score);
    PlayerLevels.instance.playerData.matchVictorys++;

    // Clearing the flag stops gameplay checks, such as the invincibility shooting in
    // Invincible.Update.
    isGameStarted = false;

    MusicsManager.instance.ChangeMusic(MusiqueType.victoryMusic);

    playerMotor.invincible.ShowLights(true);

    UIManger.instance.ShowVictoryUI(lvlVictory);
    SaveSystem.instance.SavePlayer(null);

    Global.countPlayedGameLevel++;
    PlayfabManager.instance.EventPlaying("Victory", (playGameLevel+1).ToString());

    Global.showGameLevelUIOnEnable = true;

    CheckHightScore();
  }

  /// <summary>
  /// Unlike VictoryLevel, this neither clears isGameStarted nor saves; OnDeath does both.
  /// </summary>
  public void DefeatLevel(){
    Global.countPlayedGameLevel++;

    PlayerLevels.instance.playerData.matchDefeats++;

    UIManger.instance.ShowDeathUI();
    PlayfabManager.instance.EventPlaying("Defeat", (instance.playGameLevel+1).ToString());

    Global.showGameLevelUIOnEnable = true;

    CheckHightScore();
  }

  /// <summary>
  /// No defeat is counted here. A revive through ValidateKeepRunning can therefore resume the same
  /// run with its score kept.
  /// </summary>
  public void OnDeath(){
    isGameStarted = false;

    MusicsManager.instance.ChangeMusic(MusiqueType.deathMusic);

    SaveSystem.instance.SavePlayer(null);
    Debug.Log("OnDeath");

    UIManger.instance.ShowKeepRunningUI();
  }

  void showHiscoreUI(){
    Debug.Log("(GameManager) showHiscoreUI() = "+score);
    UIManger.instance.SetHightScore(score);
    UIManger.instance.ShowHightScore(true);
  }

  public void hideHiscoreUI(){
    UIManger.instance.ShowHightScore(false);
  }

  /******************
    KEEP RUNNING
  ******************/
  public void KeepRunning(){
    // The flag stays true while the purchase menu is open when crowns fall short.
    // ValidateKeepRunning clears it once the revive is done.
    requestKeepRunning = true;

    // Paying with crowns goes straight to the revive. Otherwise the purchase menu opens and no
    // revive happens in this call.
    if(PlayerLevels.instance.playerData.crowns >= GetReviveCost()){
      UIManger.instance.SubstactCrown(GetReviveCost());
      ValidateKeepRunning();
    }else{
      Purchase.instance.ShowMenu(0);
    }
  }

  /// <summary>
  /// Charges nothing itself; KeepRunning deducts the crowns before calling it.
  /// </summary>
  public void ValidateKeepRunning(){
    requestKeepRunning = true;

    UIManger.instance.StopKeepRunningCoroutine();
  	UIManger.instance.HideKeepRunningUI();

    UIManger.instance.RefreshGameUI();

    playerMotor.Revive();
    AudioManager.instance.PlayReviveSound();

    MusicsManager.instance.ChangeMusic(MusiqueType.startMusic);

    // Restores the flag that OnDeath cleared, so gameplay checks run again.
    isGameStarted = true;
    requestKeepRunning = false;
  }

  public void KeepRunningViewVideo(){
    AdManager.instance.WatchVideoKeepRunning();
  }

  public int GetReviveCost(){
    // The cost grows with each revive, and the cast truncates. A reviveTimes of 0 gives (int)1.5 =
    // 1 crown, 1 gives 3, and 2 gives (int)4.5 = 4.
    return (int)Mathf.Abs(keepRunningCost * (playerMotor.reviveTimes+1));
  }

  public void CheckHightScore(){
    // Only a strictly higher score counts. A new record is saved, shown 1.2 seconds later through
    // Invoke (which calls showHiscoreUI by its name), and reported to the leaderboard and PlayFab.
    if(score > PlayerLevels.instance.playerData.hightScore){
      PlayerLevels.instance.playerData.hightScore = score;
      SaveSystem.instance.SavePlayer(null);
      Invoke("showHiscoreUI",1.2f);

      GooglePlayGamesManager.AddScoreToLeaderboards("YOUR_LEADERBOARD_ID",score);
      PlayfabManager.instance.UpdateHiScore(score);
    }
  }
}
