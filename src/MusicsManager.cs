/*
 * Plays one of four background tracks at a time. Every change stops all four sources and then
 * starts the requested one, and menu music starts in Start. The death and victory tracks are
 * rewound to zero before each play. The singleton is set in Start, not Awake.
 */
using UnityEngine;

public class MusicsManager : MonoBehaviour
{
  [HeaderAttribute("Musics")]
  public AudioSource startMusic;
  public AudioSource menuMusic;
  public AudioSource deathMusic;
  public AudioSource victoryMusic;
  public static MusicsManager instance;

  void Start()
  {
    if (instance == null){
      instance = this;
    }else{
      Destroy(this);
    }
    ChangeMusic(MusiqueType.menuMusic);
  }

  public void ChangeMusic(MusiqueType mt){
    startMusic.Stop();
    menuMusic.Stop();
    deathMusic.Stop();
    victoryMusic.Stop();

    if(mt == MusiqueType.menuMusic){
      menuMusic.Play();
    }else if(mt == MusiqueType.startMusic){
      startMusic.Play();
    }else if(mt == MusiqueType.deathMusic){
      deathMusic.time = 0;
      deathMusic.Play();
    }else if(mt == MusiqueType.victoryMusic){
      victoryMusic.time = 0;
      victoryMusic.Play();
    }


  }
}
