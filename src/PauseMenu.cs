/*
 * Pauses and resumes gameplay from the Escape key, from the app losing focus or being
 * backgrounded, but only while GameManager reports the game as started. Pause shows the menu,
 * saves the player, freezes the player motor and pauses all audio. Resume undoes these steps
 * except the save. Because PlayerMotor.Freeze clears isGameStarted, further focus or pause events
 * while the menu is open do not run Pause again. The static gameIsPaused flag is read elsewhere,
 * for example to stop speed increases.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class PauseMenu : MonoBehaviour {
  public static bool gameIsPaused = false;
  public GameObject pauseMenuUI;
  public static PauseMenu instance = null;

  private void Awake() {
    if (instance == null) {
      instance = this;
    } else if (instance != this) {
      // Only this component is removed, not its GameObject; the flag resets below still run for
      // the duplicate.
      Destroy(this);
    }

    // AudioListener.pause and gameIsPaused are global and survive scene loads, so they are cleared
    // whenever this menu wakes.
    AudioListener.pause = false;
    gameIsPaused = false;
  }

  void OnApplicationPause(bool pauseStatus) {
    if (pauseStatus && GameManager.instance.isGameStarted) {
      Pause();
    }
  }

  void OnApplicationFocus(bool focusStatus) {
    if (!focusStatus && GameManager.instance.isGameStarted) {
      Pause();
    }
  }

  // Update is called once per frame
  void Update() {
    if (Input.GetKeyDown(KeyCode.Escape)) {
      if (gameIsPaused) {
        Resume();
      } else {
        if (!gameIsPaused && GameManager.instance.isGameStarted) {
          Pause();
        }
      }
    }
  }

  public void Pause() {
    pauseMenuUI.SetActive(true);
    SaveSystem.instance.SavePlayer();
    GameManager.instance.playerMotor.Freeze();
    gameIsPaused = true;
    AudioListener.pause = true;
    // Resume and returnToMainMenu restore this volume only when soundFXMute is not set.
    AudioManager.instance.setVolume(AudioType.soundFX, true);
  }

  public void Resume() {
    pauseMenuUI.SetActive(false);
    GameManager.instance.playerMotor.Unfreeze();
    gameIsPaused = false;
    AudioListener.pause = false;

    if (!AudioManager.instance.soundFXMute) {
      AudioManager.instance.setVolume(AudioType.soundFX, false);
    }
  }

  public void returnToMainMenu() {
    SceneManager.LoadScene("Main");
    // timeScale is global and outlives the scene load, so it is reset to normal speed here.
    Time.timeScale = 1f;

    if (!AudioManager.instance.soundFXMute) {
      AudioManager.instance.setVolume(AudioType.soundFX, false);
    }
  }

  public void Quit() {
    Debug.Log("Application.Quit();");
    Application.Quit();
  }
}
