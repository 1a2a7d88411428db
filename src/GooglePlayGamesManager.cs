/*
 * Makes Google Play Games the backend of Unity's Social API and wraps sign-in, achievements and
 * leaderboards behind static methods. Start configures the platform to request email, the profile
 * scope and a server auth code, then activates it; the other calls depend on this having run. A
 * successful sign-in reports a sign-in achievement and passes the server auth code, with name,
 * email and avatar, to PlayfabManager for linking. The UI methods sign in first when needed and
 * cover the wait with the loading overlay.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;

using GooglePlayGames;
using GooglePlayGames.BasicApi;

using GooglePlayGames.BasicApi.Events;

public class GooglePlayGamesManager : MonoBehaviour{
  public static GooglePlayGamesManager instance;

  public static bool authenticated{
    get{ return Social.localUser.authenticated; }
  }

  // Awake is called the first time this script is enabled.
  void Awake(){
    if(instance == null){
      instance = this;
    }else if(instance != this){
      Destroy(this);
    }
  }

  void Start(){
    Debug.Log("(GooglePlayGamesManager) Start");
    PlayGamesClientConfiguration config = new PlayGamesClientConfiguration.Builder()
      .RequestEmail()
      .AddOauthScope("profile")
      .RequestServerAuthCode(false)
      .Build();

    PlayGamesPlatform.InitializeInstance(config);
    PlayGamesPlatform.DebugLogEnabled = true;
    PlayGamesPlatform.Activate();

    // Keeps this object across scene loads so the singleton stays reachable.
    DontDestroyOnLoad(this);
  }

  public static void StartLogin(System.Action<bool> callback = null){
    Debug.Log( "(GooglePlayGamesManager) start SignIn()");
    Social.localUser.Authenticate((bool success) => {
      Debug.Log("(GooglePlayGamesManager) SignIn : " + success);

      if (success) { /*Sign in Successful*/
        Social.ReportProgress("YOUR_ACHIEVEMENT_ID", 100.0f, (bool successLogin) => {
          Debug.Log("(GooglePlayGamesManager) Achievement Login success = "+successLogin);
        });

        Dictionary<string,object> userInfo = new Dictionary<string, object>();
        userInfo.Add("userName", Social.localUser.userName);
        // These casts rely on Social.localUser being the Play Games user, which the Activate call
        // in Start sets up.
        userInfo.Add("email", ((PlayGamesLocalUser)Social.localUser).Email);
        userInfo.Add("avatarUrl", ((PlayGamesLocalUser)Social.localUser).AvatarURL);

        // Linking starts without being awaited, so callback(true) fires as soon as sign-in
        // succeeds.
        PlayfabManager.instance.LinkGoogle(PlayGamesPlatform.Instance.GetServerAuthCode(), userInfo);
        if(callback != null)callback(true);
      }else{
        if(callback != null)callback(false);
      }
    });
  }

  public static bool IsLogged(){
    return Social.localUser.authenticated;
  }

  public void Logout(){
    PlayGamesPlatform.Instance.SignOut();
  }

  public static void UnlockAchievement(string id){
    Social.ReportProgress(id, 100.0f, (bool success) => {

    });
  }

  public static void IncrementAchievement(string id, int stepsToIncrement){
    PlayGamesPlatform.Instance.IncrementAchievement(id, stepsToIncrement, success => {

    });
  }

  public static void ShowAchievementsUI(){
    UIManger.instance.ShowLoadingUI();
    if(Social.localUser.authenticated){
      Social.ShowAchievementsUI();
      UIManger.instance.HideLoadingUI();
    }else{
      // The login result is ignored. The achievements screen is requested and the overlay hidden
      // even after a failed sign-in, so the overlay never stays on.
      StartLogin((bool result) => {
        Social.ShowAchievementsUI();
        UIManger.instance.HideLoadingUI();
      });
    }
  }

  /// <summary>
  /// The outcome of the report is only logged; failures are not retried.
  /// </summary>
  public static void AddScoreToLeaderboards(string leaderboardId, long score){
    Social.ReportScore(score, leaderboardId, success => {
        UnityEngine.Debug.Log("Reported score to leaderboard : " +success);
    });
  }

  public static void LeaderboardsUI(){
    UIManger.instance.ShowLoadingUI();
    if(Social.localUser.authenticated){
      Social.ShowLeaderboardUI();
      UIManger.instance.HideLoadingUI();
    }else{
      StartLogin((bool result) => {
        Social.ShowLeaderboardUI();
        UIManger.instance.HideLoadingUI();
      });
    }
  }
}
