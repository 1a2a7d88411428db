/*
 * Fills one leaderboard row from the entry at PlayerPosition in PlayfabManager.playerLeaderboards.
 * It uses the player id when there is no display name and downloads the avatar texture in a
 * coroutine. A row whose position lies past the end of the list destroys itself, so a fixed set of
 * rows shrinks to the number of entries loaded.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using TMPro;
using PlayFab.ClientModels;
using UnityEngine.Networking;

public class LeaderboardPlayerButton : MonoBehaviour
{
  [HeaderAttribute("Param")]
  public int PlayerPosition;

  [HeaderAttribute("Fields")]
  public TextMeshProUGUI positionText;
  public TextMeshProUGUI playerNameText;
  public TextMeshProUGUI scoreText;
  public RawImage avatarsRawImage;

  public void Refresh(){
    if(PlayfabManager.instance.playerLeaderboards.Count > PlayerPosition){
      string displayName = PlayfabManager.instance.playerLeaderboards[PlayerPosition].DisplayName;
      if(string.IsNullOrEmpty(displayName)){
        displayName = PlayfabManager.instance.playerLeaderboards[PlayerPosition].Profile.PlayerId;
      }

      // Positions are zero-based, so position 0 is shown as 1.
      positionText.text = (PlayfabManager.instance.playerLeaderboards[PlayerPosition].Position+1).ToString();
      playerNameText.text = displayName;
      scoreText.text = PlayfabManager.instance.playerLeaderboards[PlayerPosition].StatValue.ToString();
      SetAvatarsImage(PlayfabManager.instance.playerLeaderboards[PlayerPosition].Profile.AvatarUrl);
    }else{
      Destroy(gameObject);
    }
  }

  void SetAvatarsImage(string MediaUrl){
    if(!string.IsNullOrEmpty(MediaUrl)){
        StartCoroutine(DownloadAvatarsImage(MediaUrl));
    }
  }

  IEnumerator DownloadAvatarsImage(string MediaUrl){
    using UnityWebRequest request = UnityWebRequestTexture.GetTexture(MediaUrl);
    yield return request.SendWebRequest();
    // On a network or HTTP error the avatar image is hidden. An empty avatar URL starts no
    // download and leaves the image as it was.
    if (request.isNetworkError || request.isHttpError)
    {
      avatarsRawImage.gameObject.SetActive(false);
      Debug.LogError(request.error);
    }else{
      avatarsRawImage.texture = ((DownloadHandlerTexture)request.downloadHandler).texture as Texture;
      avatarsRawImage.gameObject.SetActive(true);
    }
  }
}
