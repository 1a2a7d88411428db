/*
 * Options panel that toggles sound and music mute through AudioManager and sets the player's
 * control type and sensitivity through GameManager's PlayerMotor. Each change is applied first,
 * then RefreshUI recolors the icons from the current state using Global's true and false colors.
 */
using UnityEngine;
using UnityEngine.UI;

public class OptionMenu : MonoBehaviour
{
  public Image soundFXImage;
  public Image musicBGImage;
  public Image ctTiltImage;
  public Image ctSwipeImage;
  public Slider sensivilitySlider;

    void OnEnable(){
      RefreshUI();
      sensivilitySlider.value = GameManager.instance.playerMotor.Sensivility;
    }

    public void OnClickSoundFXMute(){
      AudioManager.instance.setMute(AudioType.soundFX, !AudioManager.instance.soundFXMute);
      RefreshUI();
    }

    public void OnClickMusicBGMute(){
      AudioManager.instance.setMute(AudioType.musicBG, !AudioManager.instance.musicBGMute);
      RefreshUI();
    }

    /// <summary>
    /// ctID is cast straight to ControlType, so the button's integer must match the enum's values.
    /// </summary>
    public void OnClickControlType(int ctID){
      GameManager.instance.playerMotor.ChangeControlType((ControlType)ctID);
      RefreshUI();
    }

    public void OnChangeSensivility(float sens){
      GameManager.instance.playerMotor.ChangeSensivility(sens);
    }

    public void RefreshUI(){

      if(!AudioManager.instance.soundFXMute){
        soundFXImage.color = Global.instance.trueColor;
      }else{
        soundFXImage.color = Global.instance.falseColor;
      }

      if(!AudioManager.instance.musicBGMute){
        musicBGImage.color = Global.instance.trueColor;
      }else{
        musicBGImage.color = Global.instance.falseColor;
      }

      // A control type other than Tilt or Swipe leaves both icons with their previous colors.
      if(GameManager.instance.playerMotor.controlType == ControlType.Tilt){
        ctTiltImage.color = Global.instance.trueColor;
        ctSwipeImage.color = Global.instance.falseColor;
      }else if(GameManager.instance.playerMotor.controlType == ControlType.Swipe){
        ctTiltImage.color = Global.instance.falseColor;
        ctSwipeImage.color = Global.instance.trueColor;
      }
    }
}
