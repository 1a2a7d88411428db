/*
 * Keeps the music and sound-effect mute settings, applies them to an AudioMixer and saves them in
 * PlayerPrefs. Start loads both saved flags and passes them through setMute, which sets the mixer
 * volume and writes the flags back. The remaining methods play one-off sounds.
 */
using UnityEngine;
using UnityEngine.Audio;

public class AudioManager : MonoBehaviour
{
    public static AudioManager instance;

    public AudioMixer audioMixer;
    public bool soundFXMute;
    public bool musicBGMute;

    public GameObject clickSoundPrefab;
    public AudioSource reviveAudio;

    void Start()
    {
        // A duplicate removes only this component, not its GameObject.
        if (instance == null)
        {
            instance = this;
        } else if (instance != this)
        {
            Destroy(this);
        }

        // A missing key reads as 0, so both channels start unmuted on first launch.
        soundFXMute = PlayerPrefs.GetInt("soundFXMute") == 0 ? false : true;
        musicBGMute = PlayerPrefs.GetInt("musicBGMute") == 0 ? false : true;

        setMute(AudioType.musicBG, musicBGMute);
        setMute(AudioType.soundFX, soundFXMute);
    }

    void Update()
    {
        
    }

    public void setVolume(AudioType audioType, bool mute)
    {
        // Muted maps to -80 dB and unmuted to 0 dB, written to the exposed mixer parameter named
        // in each case.
        float volume = mute ? -80 : 0;

        switch (audioType)
        {
            case AudioType.soundFX:
                
                audioMixer.SetFloat("soundFXVolume", volume);

                break;
            case AudioType.musicBG:
                
                audioMixer.SetFloat("musicBGVolume", volume);

                break;          
      
        }
    }

    /// <summary>
    /// Call this rather than setVolume, so the field and the saved preference stay in step with the
    /// mixer.
    /// </summary>
    public void setMute(AudioType audioType, bool mute)
    {
        setVolume(audioType, mute);

        switch (audioType)
        {
            case AudioType.soundFX:               

                soundFXMute = mute;

                PlayerPrefs.SetInt("soundFXMute", mute ? 1 : 0);
                break;
            case AudioType.musicBG:

                musicBGMute = mute;

                PlayerPrefs.SetInt("musicBGMute", mute ? 1 : 0);
                break;          
            
        }
    }

    public void CreateClickSound()
    {
        // Each click spawns its own sound object and removes it after one second.
        Destroy(Instantiate(clickSoundPrefab), 1);
    }

    public void PlayReviveSound()
    {
        reviveAudio.Play();
    }
}
