/*
 * An object that swaps to a pre-broken version and scatters its pieces when hit, adding score and
 * a camera shake. Static fields shared by every instance track a streak of destructions. Once a
 * streak is long enough, a multiplier is shown, and a delayed CalcPerfectScrore pays the streak
 * score times that multiplier and then resets the streak.
 */
using UnityEngine;
using TMPro;

public class Destructible : MonoBehaviour
{
    public GameObject originalVersion;
    public GameObject destroyedVersion;
    public Rigidbody[] rigidbodies;
    public GameObject[] impactPrefabs;

    public int score = 1;
    public float destroyShakeDuration = 0.2f;

    //Perfect hit score
    public static float lastDestroyTime;
    /// <summary>
    /// Streak totals: the number of destructions and the score collected since the last payout.
    /// </summary>
    public static int nbDestroyed;
    public static int multiplicatorPerfect;
    public static int scorePerfect;
    static Destructible lastDestroyed;

    public Vector3 scoreOffset;

    bool isDestroyed;

    [Header("Conditions to show")]
    public float minPlayerSpeedModifier;
    public int showFromLevel;

    private void Start()
    {
        // The object is hidden at start when the player's speed modifier or the current level is
        // below this object's thresholds.
        if (GameManager.instance.playerMotor.speedModifier < minPlayerSpeedModifier)
        {
            this.gameObject.SetActive(false);
            return;
        }

        if (GameManager.instance.playGameLevel < showFromLevel)
        {
            this.gameObject.SetActive(false);
            return;
        }

        originalVersion.SetActive(true);
        destroyedVersion.SetActive(false);
    }

    public void DestroyObject(Vector3 explosionPos, int impactIndex, Vector3 impactPos)
    {
        // Repeat hits are ignored, so score and streak count once per object.
        if (isDestroyed) return;

        // impactIndex must be a valid index into impactPrefabs; Bullet passes 1.
        if (impactPrefabs[impactIndex] != null)
        {
            Destroy(Instantiate(impactPrefabs[impactIndex], impactPos, transform.rotation), 2f);
        }

        destroyedVersion.SetActive(true);
        originalVersion.SetActive(false);

        var length = rigidbodies.Length;

        for (int i = 0; i < length; i++)
        {
            rigidbodies[i].AddExplosionForce(100f, explosionPos, 10f);
        }

        UIManger.instance.CreateFloatingScoreText("+ " + score);
        UIManger.instance.AddScore(score);

        if (destroyShakeDuration > 0f)
        {
            CameraController.instance.shake(destroyShakeDuration);
        }

        Destroy(destroyedVersion, 3.0f);
        Destroy(gameObject, 3.0f);

        // Removing the Rigidbody and Collider at once means the object stops blocking and cannot
        // be triggered again, while its pieces remain for 3 s.
        Destroy(gameObject.GetComponent<Rigidbody>());
        Destroy(gameObject.GetComponent<Collider>());

        nbDestroyed++;
        scorePerfect += score;

        // Integer division: the multiplier is 1 from 6 to 9 destructions and is never shown,
        // becomes 2 at 10 and 3 at 15. With a score of 1 each, the text at 10 destructions reads x
        // 2.0 = 20.
        if (nbDestroyed > 5)
        {
            var multiplicatorPerfectCur = Mathf.Abs(nbDestroyed / 5);

            if (multiplicatorPerfectCur > multiplicatorPerfect && multiplicatorPerfectCur > 1)
            {
                multiplicatorPerfect = multiplicatorPerfectCur;

                // Switching the panel off and then on restarts its activation even when it is
                // already visible.
                UIManger.instance.perfectUI.SetActive(false);
                UIManger.instance.perfectUI.SetActive(true);
                
                UIManger.instance.perfectAmountText.text = "<size=15>x</size> " + multiplicatorPerfect.ToString("0.0") + " = " + (scorePerfect * multiplicatorPerfect);
            }            

            lastDestroyTime = Time.time;


            // Each new destruction restarts the 1.8 s timer, so the bonus is paid only after a
            // pause of that length. The Invoke runs on the last object destroyed, which leaves its
            // tile so that it lives its 3 s even when the tile behind is deleted.
            if (lastDestroyed != null && lastDestroyed.IsInvoking("CalcPerfectScrore"))
            {
                lastDestroyed.CancelInvoke("CalcPerfectScrore");
            }

            lastDestroyed = this;
            transform.SetParent(null);
            Invoke("CalcPerfectScrore", 1.8f);
        }

        var diapazonTime = Time.time - lastDestroyTime;

        isDestroyed = true;
    }

    /// <summary>
    /// Pays the streak score times the multiplier (for example, 12 points at 2 gives 24), then
    /// clears the count and the multiplier; scorePerfect is only reset when it was above 0.
    /// </summary>
    private void CalcPerfectScrore()
    {
        if (scorePerfect > 0)
        {
            var scorePerfectTemp = scorePerfect * multiplicatorPerfect;

            UIManger.instance.AddScore(scorePerfectTemp);            
            UIManger.instance.CreateFloatingScoreText("+ " + scorePerfectTemp);

            scorePerfect = 0;
        }        

        nbDestroyed = 0;
        multiplicatorPerfect = 0;
    }

}
