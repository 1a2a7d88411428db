/*
 * Keeps one persistent PlayFab client session for the game: on startup it logs in with the
 * device's unique identifier and creates an account if none exists. It then loads the player's
 * profile, account info and cloud save through concurrent asynchronous calls. The playFabId
 * captured at login acts as the shared logged-in flag, and the request methods return early while
 * it is empty or null, so calls made before login completes or after a failure are dropped.
 * Linking Facebook or Google rewards a first-time link, copies name, avatar and email to the
 * profile, and refreshes account info. Cloud Script functions carry save data and high scores, and
 * player events record UI and gameplay actions.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using PlayFab;
using PlayFab.ClientModels;


public class PlayfabManager : MonoBehaviour
{
	/// <summary>
	/// Singleton reference set by the first Awake; other scripts reach the session through it.
	/// </summary>
	public static PlayfabManager instance;

	/// <summary>
	/// Set only by a successful login and cleared by a failed one; while it is empty or null, the
	/// request methods below return without calling PlayFab.
	/// </summary>
	public string playFabId;
	public PlayerProfileModel playerProfile;
	/// <summary>
	/// Filled by GetAccountInfo; the link callbacks read its FacebookInfo and GoogleInfo to decide
	/// whether to grant the first-link reward.
	/// </summary>
	public UserAccountInfo acountInfo;
	public List<PlayerLeaderboardEntry> playerLeaderboards;

	/// <summary>
	/// True from the start of a login until the account-info callback after success, or until the
	/// failure callback.
	/// </summary>
	public bool isLogining;

	private void Awake()
	{
		// A duplicate manager destroys its whole GameObject and returns before DontDestroyOnLoad
		// and StartLogin, so only the first instance survives scene loads and logs in.
		if (instance == null)
		{
			instance = this;
		}
		else if (instance != this)
		{
			Destroy(gameObject);
            return;
		}
		DontDestroyOnLoad(this);

		// Writes a title id only when none is configured, so a title id already set in PlayFab
		// settings takes precedence.
		if (string.IsNullOrEmpty(PlayFabSettings.TitleId))
		{
			PlayFabSettings.TitleId = "YOUR_TITLE_ID";
		}
		StartLogin();
	}

    public void StartLogin()
    {
        string identifier = ReturnMobileID();

        isLogining = true;
        // CreateAccount makes the first login on a device register a new account keyed by this
        // identifier, so later logins from the same device reach the same player.
        LoginWithAndroidDeviceIDRequest request = new LoginWithAndroidDeviceIDRequest { AndroidDeviceId = identifier, CreateAccount = true };

        PlayFabClientAPI.LoginWithAndroidDeviceID(request, OnLoginSuccess, OnLoginFailure);
    }

    void OnLoginSuccess(LoginResult result)
    {
        // Stored before the follow-up requests because GetPlayerProfile, GetAccountInfo and
        // GetPlayerData all read playFabId and return early while it is null.
        playFabId = result.PlayFabId;

        GetPlayerProfile();
        // The three requests run concurrently and their callbacks may arrive in any order;
        // isLogining is cleared only when account info arrives, and only when that call succeeded
        // are Facebook or Google logins started for accounts that already carry those links.
        GetAccountInfo(null, (resultAccount) =>
        {
            isLogining = false;
            if (resultAccount && acountInfo.FacebookInfo != null && acountInfo.FacebookInfo.FacebookId != null)
            {
                FacebookManager.instance.StartLogin();
            }
            if (resultAccount && acountInfo.GoogleInfo != null && acountInfo.GoogleInfo.GoogleId != null)
            {
                GooglePlayGamesManager.StartLogin();
            }
        });
        GetPlayerData();

        Debug.Log("(PlayfabManager) + OnLoginAndroidDeviceSuccess = " + result.PlayFabId);
    }

	void OnLoginFailure(PlayFabError error)
	{
        // Clearing playFabId makes IsLogged false and turns the guarded request methods into
        // no-ops until StartLogin succeeds.
        isLogining = false;
		playFabId = null;
		playerProfile = null;
		Debug.Log("(PlayfabManager) - OnLoginMobileFailure = " + error.ErrorMessage + " ReturnMobileID = " + ReturnMobileID());
	}

	public bool IsLogged()
	{
        if (string.IsNullOrEmpty(playFabId))
        {
            return false;
        }
        
        return true;
    }

	string ReturnMobileID()
    {
        return SystemInfo.deviceUniqueIdentifier;
    }

    /// <summary>
    /// Links a Facebook access token to the logged-in account. FBUserDetails must contain the keys
    /// first_name, avatarUrl and email, since the dictionary indexer is used for each.
    /// </summary>
    public void LinkFacebook(string accessTocken, Dictionary<string, object> FBUserDetails)
    {
        if (string.IsNullOrEmpty(playFabId))
        {
            return;
        }

        LinkFacebookAccountRequest request = new LinkFacebookAccountRequest { AccessToken = accessTocken };
        PlayFabClientAPI.LinkFacebookAccount(request, (result) =>
        {
            // When the profile has not loaded, nothing below runs, not even the reward, although
            // the link call itself has already succeeded.
            if (playerProfile != null)
            {
                // This check reads acountInfo as fetched before this link, so a player whose
                // account had no Facebook id receives 15 crowns; the save also pushes the new
                // total to the cloud. acountInfo is re-fetched at the end and the account UI
                // redrawn.
                if (acountInfo.FacebookInfo == null || acountInfo.FacebookInfo.FacebookId == null)
                {
                    // Earn 15 Crown
                    UIManger.instance.AddCrown(15);
                    SaveSystem.instance.SavePlayer();
                    UIManger.instance.ShowReward(ResourceType.Crowns, 15);
                }

                // The display name is filled in only when the profile has none, so an existing
                // name is kept; avatar and email are sent whenever the details carry non-empty
                // values.
                if (string.IsNullOrEmpty(playerProfile.DisplayName) && !string.IsNullOrEmpty(FBUserDetails["first_name"].ToString()))
                {
                    UpdateDisplayName((string)FBUserDetails["first_name"]);
                }
                if (!string.IsNullOrEmpty((string)FBUserDetails["avatarUrl"]))
                {
                    UpdateAvatarUrl((string)FBUserDetails["avatarUrl"]);
                }
                if (!string.IsNullOrEmpty((string)FBUserDetails["email"]))
                {
                    UpdateEmail((string)FBUserDetails["email"]);
                }

                GetAccountInfo(null, (resultAccount) =>
                {
                    UIManger.instance.RefreshAccountUI();
                });
            }
            else
            {
                Debug.Log("<color=red>(PlayfabManager) playerProfile == null </color>");
            }
        }, (error) =>
        {
            Debug.Log("<color=red>(PlayfabManager) Error Link facebook : " + error.ErrorMessage + "</color>");
        });
    }

    /// <summary>
    /// Same flow as LinkFacebook, but the token is sent as a Google server auth code and details
    /// must contain the keys userName, email and avatarUrl.
    /// </summary>
    public void LinkGoogle(string accessTocken, Dictionary<string, object> details)
    {
        Debug.Log("(PlayfabManager) LinkGoogle");
        if (!string.IsNullOrEmpty(playFabId))
        {
            LinkGoogleAccountRequest request = new LinkGoogleAccountRequest { ServerAuthCode = accessTocken };
            PlayFabClientAPI.LinkGoogleAccount(request, (result) =>
            {
                Debug.Log("(PlayfabManager) Link Google with success ");
                if (playerProfile != null)
				{
                    if (acountInfo.GoogleInfo == null || acountInfo.GoogleInfo.GoogleId == null)
                    {
                        // Earn 15 Crown
                        UIManger.instance.AddCrown(15);
                        SaveSystem.instance.SavePlayer();
                        UIManger.instance.ShowReward(ResourceType.Crowns, 15);
                    }
                    if (string.IsNullOrEmpty(playerProfile.DisplayName) && !string.IsNullOrEmpty(details["userName"].ToString()))
                    {
                        UpdateDisplayName((string)details["userName"]);
                    }
                    if (!string.IsNullOrEmpty((string)details["email"]))
                    {
                        UpdateEmail((string)details["email"]);
                    }
                    if (!string.IsNullOrEmpty((string)details["avatarUrl"]))
                    {
                        UpdateAvatarUrl((string)details["avatarUrl"]);
                    }
                    GetAccountInfo(null, (resultAccount) =>
                    {
                        UIManger.instance.RefreshAccountUI();
                    });
                }
                else
                {
                    Debug.Log("<color=red>(PlayfabManager) playerProfile == null </color>");
                }
            }, (error) =>
            {
                Debug.Log("<color=red>(PlayfabManager) Error Link Google : " + error.ErrorMessage + "</color>");
            });
        }
    }

    /// <summary>
    /// Sets the title-level display name; the result is only logged and playerProfile is not
    /// re-fetched here, so its DisplayName keeps the old value until the next GetPlayerProfile.
    /// </summary>
    private void UpdateDisplayName(string displayName)
    {
        if (string.IsNullOrEmpty(playFabId))
        {
            return;
        }

        UpdateUserTitleDisplayNameRequest request = new UpdateUserTitleDisplayNameRequest { DisplayName = displayName }; ;
        PlayFabClientAPI.UpdateUserTitleDisplayName(request, (result) =>
        {
            Debug.Log("The player's display name is now: " + result.DisplayName);
        }, (error) =>
        {
            Debug.Log("<color=red>" + error.GenerateErrorReport() + "</color>");
        });
    }

    private void UpdateAvatarUrl(string avatarUrl)
    {
        if (string.IsNullOrEmpty(playFabId))
        {
            return;
        }

        UpdateAvatarUrlRequest request = new UpdateAvatarUrlRequest { ImageUrl = avatarUrl };
        PlayFabClientAPI.UpdateAvatarUrl(request, (result) =>
        {
            Debug.Log("The player's Avatar updated ");
        }, (error) =>
        {
            Debug.Log("<color=red>" + error.GenerateErrorReport() + "</color>");
        });
    }

    private void UpdateEmail(string email)
    {
        if (string.IsNullOrEmpty(playFabId))
        {
            return;
        }

        AddOrUpdateContactEmailRequest request = new AddOrUpdateContactEmailRequest { EmailAddress = email };
        PlayFabClientAPI.AddOrUpdateContactEmail(request, (result) =>
        {
            Debug.Log("The player's Email updated ");
        }, (error) =>
        {
            Debug.Log("<color=red>" + error.GenerateErrorReport() + "</color>");
        });
    }

    /// <summary>
    /// Sends the score to the updatePlayerStats Cloud Script function and only logs the
    /// messageValue field of the returned object; when FunctionResult is not a JSON object an empty
    /// one is used, so value comes back null instead of the call throwing.
    /// </summary>
    public void UpdateHiScore(int hightScore)
    {
        if (string.IsNullOrEmpty(playFabId))
        {
            return;
        }
 
        ExecuteCloudScriptRequest request = new ExecuteCloudScriptRequest
        {
            FunctionName = "updatePlayerStats",
            FunctionParameter = new { Value = hightScore },
            GeneratePlayStreamEvent = true,
        };

        PlayFabClientAPI.ExecuteCloudScript(request, (result) =>
        {
            (result.FunctionResult as PlayFab.Json.JsonObject ?? new PlayFab.Json.JsonObject()).TryGetValue("messageValue", out object value);
            Debug.Log("The player's Stats updated : " + value);
        }, (error) =>
        {
            Debug.Log("<color=red>" + error.GenerateErrorReport() + "</color>");
        });
    }

	/// <summary>
	/// Fetches the cloud save through the getPlayerData Cloud Script function and, when it parses
	/// and passes the check below, replaces PlayerLevels.instance.playerData, overwriting whatever
	/// LoadPlayerData put there earlier.
	/// </summary>
	public void GetPlayerData()
	{
        if (string.IsNullOrEmpty(playFabId))
        {
            return;
        }
		ExecuteCloudScriptRequest request = new ExecuteCloudScriptRequest
        {
            FunctionName = "getPlayerData",
            FunctionParameter = new { },
            GeneratePlayStreamEvent = true,
        };

        PlayFabClientAPI.ExecuteCloudScript(request, (cloudResult) =>
        {
            PlayFab.Json.JsonObject jsonResult = cloudResult.FunctionResult as PlayFab.Json.JsonObject ?? new PlayFab.Json.JsonObject();
			jsonResult.TryGetValue("success", out object success);

			// Get cloud player
            jsonResult.TryGetValue("result", out object result);
            if (result != null)
			{
                // The result is unwrapped through nested JSON strings: the result text, then its
                // Data field, then the _playerData entry, then that entry's Value, which holds the
                // serialized PlayerData; each level is a string, so every step deserializes again.
                PlayFab.Json.JsonObject dict = PlayFab.Json.JsonWrapper.DeserializeObject<PlayFab.Json.JsonObject>(((PlayFab.Json.JsonObject)PlayFab.Json.JsonWrapper.DeserializeObject(((PlayFab.Json.JsonObject)PlayFab.Json.JsonWrapper.DeserializeObject(((PlayFab.Json.JsonObject)PlayFab.Json.JsonWrapper.DeserializeObject(result.ToString()))["Data"].ToString()))["_playerData"].ToString()))["Value"].ToString());
                PlayFab.Json.JsonObject[] levelFeaturesList = PlayFab.Json.JsonWrapper.DeserializeObject<PlayFab.Json.JsonObject[]>(dict["levelFeatures"].ToString());
                PlayerData playerData = PlayFab.Json.JsonWrapper.DeserializeObject<PlayerData>(dict.ToString());

                // levelFeatures is rebuilt as zeros sized by the templates, because the cloud form
                // is a list of key/value entries rather than the nested dictionary; the loop below
                // fills it in by position.
                playerData = SaveSystem.instance.ResetPlayerDataLevelFeatures(playerData);

                // Outer entry i becomes player type i and its inner entry j becomes feature j.
                // Example: with 2 player templates and 3 features, six Value strings are parsed,
                // and levelFeatures[1][2] comes from the third inner entry of the second outer
                // entry. The cloud lists must hold at least that many entries.
                for (int i = 0; i < SaveSystem.instance.playerTemplates.Length; i++)
                {
                    PlayFab.Json.JsonObject[] levelFeaturesDictionary = PlayFab.Json.JsonWrapper.DeserializeObject<PlayFab.Json.JsonObject[]>(((PlayFab.Json.JsonObject)levelFeaturesList[i])["Value"].ToString());
                    for (int j = 0; j < SaveSystem.instance.playerFeaturesTemplate.Length; j++)
                    {
                        playerData.levelFeatures[i][j] = int.Parse(((PlayFab.Json.JsonObject)levelFeaturesDictionary[j])["Value"].ToString());
                    }
                }
				// The cloud copy is applied only when both collections are present and a
				// PlayerLevels instance exists; otherwise the local data stays in use.
				if (playerData.levelFeatures == null || playerData.gameLevelsStars == null)
				{
					Debug.Log("<b><color=red>(PlayfabManager) Error: Cloud playerData format incorect !</color></b>");
				}
				else if (PlayerLevels.instance != null)
				{
					PlayerLevels.instance.playerData = playerData;
				}
			}
        }, (error) =>
        {
            Debug.Log("<color=red>" + error.GenerateErrorReport() + "</color>");
        });
	}

	/// <summary>
	/// Serializes the whole PlayerData to a JSON string and passes it as the data parameter of the
	/// updatePlayerData Cloud Script function; the returned success and result values are read but
	/// not acted on.
	/// </summary>
	public void UpdatePlayerData(PlayerData playerData)
	{
        if (string.IsNullOrEmpty(playFabId))
        {
            return;
        }

        string dataString = PlayFab.Json.JsonWrapper.SerializeObject(playerData);

		ExecuteCloudScriptRequest request = new ExecuteCloudScriptRequest
        {
            FunctionName = "updatePlayerData",
            FunctionParameter = new { data = dataString },
            GeneratePlayStreamEvent = true,
        };

        PlayFabClientAPI.ExecuteCloudScript(request, (cloudResult) =>
        {
            PlayFab.Json.JsonObject jsonResult = cloudResult.FunctionResult as PlayFab.Json.JsonObject ?? new PlayFab.Json.JsonObject();
			jsonResult.TryGetValue("success", out object success);
            jsonResult.TryGetValue("result", out object result);
        }, (error) =>
        {
            Debug.Log("<color=red>" + error.GenerateErrorReport() + "</color>");
        });
	}

    /// <summary>
    /// Defaults to the logged-in id and requests nothing when neither is set. The constraints ask
    /// for name, avatar, statistics, locations, linked accounts, creation and last-login times;
    /// success replaces playerProfile and redraws the profile UI when a UI manager exists.
    /// </summary>
    void GetPlayerProfile(string _playFabId = null)
    {
        if (_playFabId == null)
        {
            _playFabId = playFabId;
        }
        if (_playFabId == null)
        {
            return;
        }

        PlayFabClientAPI.GetPlayerProfile(new GetPlayerProfileRequest()
        {
            PlayFabId = _playFabId,
            ProfileConstraints = new PlayerProfileViewConstraints()
            {
                ShowDisplayName = true,
                ShowAvatarUrl = true,
                ShowStatistics = true,
                ShowLocations = true,
                ShowLinkedAccounts = true,
                ShowCreated = true,
                ShowLastLogin = true,
            }
        }, (result) =>
        {
            playerProfile = result.PlayerProfile;
            if (UIManger.instance != null)
            {
                UIManger.instance.RefreshPlayerProfile();
            }
        }, (error) =>
        {
            playerProfile = null;
            Debug.Log("<color=red>" + error.GenerateErrorReport() + "</color>");
        });
    }

    /// <summary>
    /// Stores the account info and reports the outcome through callback; when no id is available it
    /// returns without invoking callback at all, so a caller waiting on it gets no answer.
    /// </summary>
    public void GetAccountInfo(string _playFabId = null, Action<bool> callback = null)
    {
        if (_playFabId == null)
        {
            _playFabId = playFabId;
        }
        if (_playFabId == null)
        {
            return;
        }

        PlayFabClientAPI.GetAccountInfo(new GetAccountInfoRequest()
        {
            PlayFabId = _playFabId,
        }, (result) =>
        {
            acountInfo = result.AccountInfo;
            if (callback != null)
            {
                callback(true);
            }
        }, (error) =>
        {
            playerProfile = null;
            Debug.Log("<color=red>" + error.GenerateErrorReport() + "</color>");
            if (callback != null)
            {
                callback(false);
            }
        });
    }

    /// <summary>
    /// Requires playerProfile to be loaded, since its Statistics list is read without a null check.
    /// Returns 0 when no statistic matches; if several share the name, the last one wins because
    /// the loop does not stop at a match.
    /// </summary>
    public int GetPlayerStatsFromProfile(string statName)
    {
        int result = 0;

        for (int i = 0; i < playerProfile.Statistics.Count; i++)
        {
            if (playerProfile.Statistics[i].Name == statName)
            {
                result = playerProfile.Statistics[i].Value;
            }
        }

        return result;
    }

    /// <summary>
    /// _playFabId only gates the call and is not put in the request, which asks for up to 15
    /// entries of the Hight Score statistic from position 0, with name, avatar and statistics for
    /// each entry.
    /// </summary>
    public void GetLeaderboard(string _playFabId = null, Action<bool> callback = null)
    {
        if (_playFabId == null)
        {
            _playFabId = playFabId;
        }
        if (_playFabId == null)
        {
            return;
        }

        GetLeaderboardRequest request = new GetLeaderboardRequest()
        {
            MaxResultsCount = 15,
            StatisticName = "Hight Score",
            StartPosition = 0,
            ProfileConstraints = new PlayerProfileViewConstraints()
            {
                ShowDisplayName = true,
                ShowAvatarUrl = true,
                ShowStatistics = true,
            }
        };

        PlayFabClientAPI.GetLeaderboard(request, (cloudResult) =>
        {
            playerLeaderboards = cloudResult.Leaderboard;
            if (callback != null)
            {
                callback(true);
            }
        }, (error) =>
        {
            playerProfile = null;
            Debug.Log("<color=red>" + error.GenerateErrorReport() + "</color>");
            if (callback != null)
            {
                callback(false);
            }
        });
    }

    /// <summary>
    /// Writes a player event named EventOpenWindow with the window name and the optional info
    /// string; skipped when not logged in, and failures are only logged.
    /// </summary>
    public void EventOpenWindow(string windowName, string info = "")
    {
        if (string.IsNullOrEmpty(playFabId))
        {
            return;
        }

        WriteClientPlayerEventRequest request = new WriteClientPlayerEventRequest()
        {
            Body = new Dictionary<string, object>
            {
                {"WindowName", windowName },
                {"Info", info},
            },
            EventName = "EventOpenWindow"
        };

        PlayFabClientAPI.WritePlayerEvent(request, (result) =>
        {
            Debug.Log("(PlayfabManager) EventOpenWindow(\"" + windowName + "\", \"" + info + "\") Success");
        }, (error) =>
        {
            Debug.Log("<color=red>(PlayfabManager) EventOpenWindow(\"" + windowName + "\", \"" + info + "\") " + error.GenerateErrorReport() + "</color>");
        });
    }

	/// <summary>
	/// Same pattern as EventOpenWindow, with the action name and level, which defaults to "1", in
	/// the body.
	/// </summary>
	public void EventPlaying(string actionName, string level = "1")
    {
        if (string.IsNullOrEmpty(playFabId))
        {
            return;
        }

        WriteClientPlayerEventRequest request = new WriteClientPlayerEventRequest()
        {
            Body = new Dictionary<string, object>
            {
                {"ActionName", actionName },
                {"level", level },
            },
            EventName = "EventPlaying"
        };

        PlayFabClientAPI.WritePlayerEvent(request, (result) =>
        {
            Debug.Log("(PlayfabManager) EventPlaying(\"" + actionName + "\", \"" + level + "\") Success");
        }, (error) =>
        {
            Debug.Log("<color=red>(PlayfabManager) EventPlaying(\"" + actionName + "\", \"" + level + "\") " + error.GenerateErrorReport() + "</color>");
        });
    }
    /// <summary>
    /// Records the action, wheel index and amount; the log lines include only the action name and
    /// wheel index.
    /// </summary>
    public void EventUnlockedWheel(string actionName, string wheelIndex, string amount)
    {
        if (string.IsNullOrEmpty(playFabId))
        {
            return;
        }

        WriteClientPlayerEventRequest request = new WriteClientPlayerEventRequest()
        {
            Body = new Dictionary<string, object>
            {
                {"ActionName", actionName },
                {"wheelIndex", wheelIndex },
                {"amount", amount },
            },
            EventName = "EventUnlockedWheel"
        };

        PlayFabClientAPI.WritePlayerEvent(request, (result) =>
        {
            Debug.Log("(PlayfabManager) EventUnlockedWheel(\"" + actionName + "\", \"" + wheelIndex + "\") Success");
        }, (error) =>
        {
            Debug.Log("<color=red>(PlayfabManager) EventUnlockedWheel(\"" + actionName + "\", \"" + wheelIndex + "\") " + error.GenerateErrorReport() + "</color>");
        });
    }
}
