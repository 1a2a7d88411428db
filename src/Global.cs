/*
 * Holds game-wide state: static counters and flags that GameManager sets after each level, plus
 * shared UI colors and a floating text prefab reached through the persistent instance.
 */
using UnityEngine;

public class Global : MonoBehaviour
{
    public static Global instance;
    public static int countPlayedGameLevel;
    public static bool showGameLevelUIOnEnable;
    public static bool animateLevelUpGameLevelUI;

    public GameObject floatingTextPrefab;

    [HeaderAttribute("Colors true/false")]
    public Color trueColor;
    public Color falseColor;
    [HeaderAttribute("Colors white")]
    public Color white100;
    public Color white50;
    public Color white25;

    static Global(){

    }

    void Start()
    {
      if (instance == null)
      {
        instance = this;
      }
      else if (instance != this)
      {
        // A duplicate destroys its whole GameObject, while the first one survives scene loads.
        Destroy(gameObject);
      }

      DontDestroyOnLoad(gameObject);
    }
}
