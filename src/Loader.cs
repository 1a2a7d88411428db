/*
 * Loads the Main scene in the background and shows its progress on a fill bar and percentage text.
 * Activation is held back until loading reaches 90 percent; after a half-second pause the scene is
 * allowed to switch in.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TMPro;

public class Loader : MonoBehaviour
{
  public Image loadingFill;
  public TextMeshProUGUI loadingText;

  void Start()
  {
    StartCoroutine(load_main_game());
    Screen.sleepTimeout = SleepTimeout.NeverSleep;
  }

  void Update()
  {

  }

  IEnumerator load_main_game(){
      Application.backgroundLoadingPriority = ThreadPriority.High;

      yield return new WaitForSeconds(0.5f);

      AsyncOperation async_load = SceneManager.LoadSceneAsync("Main");
      async_load.allowSceneActivation = false;

      float currentProgress = 0;
      while (!async_load.isDone){
        currentProgress = async_load.progress;
        loadingFill.fillAmount = currentProgress;
        loadingText.text = Mathf.Round(currentProgress*100.0f).ToString()+" %";

        // While activation is disallowed, Unity stops progress at 0.9 and isDone stays false. This
        // branch is what lets the loop finish.
        if(async_load.progress >= 0.9f){
          loadingFill.fillAmount = 1f;
          loadingText.text = "Starting game ...";
          yield return new WaitForSeconds(0.5f);
          async_load.allowSceneActivation = true;
        }
        yield return null;
      }
  }
}
