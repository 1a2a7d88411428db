/*
 * Wraps the Facebook Unity SDK. It initialises the SDK once and logs the player in with read
 * permissions. On success it fetches the profile and hands it, with the access token, to
 * PlayfabManager for account linking. Other scripts reach it through the static instance set in
 * Awake. Share, request, invite and friends calls pass straight through to the SDK and need
 * initialisation to have finished first.
 */
using System.Collections.Generic;
using UnityEngine;


using Facebook;
using Facebook.Unity;
using Facebook.MiniJSON;

public class FacebookManager : MonoBehaviour{
  public static FacebookManager instance;

  /// <summary>
  /// FB.Init completes asynchronously. Its first callback activates the app and refreshes the
  /// token. Its second pauses or resumes the game clock whenever the SDK hides or shows the game.
  /// </summary>
  void Start(){
    Debug.Log("(FacebookManager) <b>Awake()</b>");
    if(!FB.IsInitialized) {
      FB.Init(()=>{
        if(FB.IsInitialized){
          FB.ActivateApp();
          Debug.Log("(FacebookManager) Facebook initialised");
          Refresh();
        }else{
          Debug.LogError("(FacebookManager) Facebook Couldn't initialise");
        }
      },
      isGameShown=>{
        if(!isGameShown){
          // A timeScale of zero freezes time-scaled movement and timed waits while a Facebook
          // dialog covers the game.
          Time.timeScale = 0;
        }else{
          Time.timeScale = 1;
        }
      });
    }else{
      FB.ActivateApp();
      Debug.Log("(FacebookManager) Facebook already initialised");
      Refresh();
    }
  }

  void Awake(){
    if(instance == null){
        instance = this;
    }else if(instance != this){
        Destroy(this);
    }
  }

  void Refresh(){
    FB.Mobile.RefreshCurrentAccessToken(result => {
      var token = result.AccessToken;
    });
  }

  public void StartLogin(System.Action<bool> callback = null){
    // Checks run in order: null, then error, then cancel, and each reports false. Only a non-empty
    // raw result fetches the profile and reports true. A result that matches none of these
    // branches never invokes the callback.
    FB.LogInWithReadPermissions(new List<string>(){"public_profile","email"}, result =>{
      if(result == null){
        if(callback != null)callback(false);
        return;
      }
      if(!string.IsNullOrEmpty(result.Error)){
        Debug.LogError("(FacebookManager) HandleLoginResult()=> Error :" + result.Error);
        if(callback != null)callback(false);
      }else if(result.Cancelled){
        Debug.Log("(FacebookManager) HandleLoginResult()=> Cancelled ");
        if(callback != null)callback(false);
      }else if(!string.IsNullOrEmpty(result.RawResult)){
        Debug.Log("(FacebookManager) HandleLoginResult()=> Success : " + result.RawResult);
        FetchFBProfile();
        if(callback != null)callback(true);
      }
    });
  }

  public void Logout(){
    FB.LogOut();
  }

  public bool IsLogged(){
    return FB.IsLoggedIn;
  }

  public void FacebookShare(string url, string title, string description){
    FB.ShareLink(new System.Uri(url),title,description);
  }

  public void FacebookGameRequest(){
    FB.AppRequest("Hey! Come and play this awesome game!");
  }

  public void FacebookInvite(){
    FB.Mobile.AppInvite(new System.Uri("https://play.google.com/store/apps/details?id=com.torsalia.smashwheel"));
  }

  public void GetfriendsPlayingThisGame(){
    string query = "/me/friends";
    FB.API(query, HttpMethod.GET, result => {
      // Expects the response JSON to hold a "data" array whose entries each carry a "name" key.
      var dictionary = (Dictionary<string, object>)Json.Deserialize(result.RawResult);
      var friendsList = (List<object>)dictionary["data"];

      Debug.Log("GetfriendsPlayingThisGame()");
      Debug.Log(friendsList);
      foreach (var dict in friendsList){
        Debug.Log("Friend playing: " + ((Dictionary<string,object>)dict)["name"]);
      }
    });
  }

  private void FetchFBProfile() {
    FB.API("/me?fields=first_name,last_name,email", HttpMethod.GET, FetchProfileCallback);
  }

  private void FetchProfileCallback(IGraphResult result){
    Dictionary<string,object> profile = (Dictionary<string, object>)result.ResultDictionary;
    // Adds an "avatarUrl" entry built from the profile id, the same key the Google sign-in path
    // sends to PlayfabManager.
    profile.Add("avatarUrl", "http://graph.facebook.com/" + profile["id"] + "/picture?type=square&height=128&width=128");
    PlayfabManager.instance.LinkFacebook(Facebook.Unity.AccessToken.CurrentAccessToken.TokenString, profile);
  }
}
