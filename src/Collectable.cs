/*
 * A pickup that adds one gem or crown when the player touches it and then removes itself. A static
 * time shared by all pickups throttles display, hiding any pickup spawned too soon after the last
 * one shown.
 */
using UnityEngine;

public class Collectable : MonoBehaviour
{
    Animator animator;
    new AudioSource audio;

    public float displayTimeInterval = 0;
    public static float lastDisplayTime;

    public ResourceType resourceType;

    public GameObject FloatingText;

    private bool collected;
    private Vector3 targetPos;

    void Start()
    {
        if (displayTimeInterval != 0)
        {
            // Zero means nothing has been shown yet, so the first pickup starts the clock and
            // passes the check below.
            if (lastDisplayTime == 0)
            {
                lastDisplayTime = Time.time;
            }

            // The required gap is the base interval adjusted by PlayerLevels for the player's
            // spawn-challenge feature level.
            var challengeInterval = PlayerLevels.instance.CalcFeatureIncraseBylevel(displayTimeInterval, PlayerLevels.instance.GetPlayerFeatureLevel(-1, FeatureLevelCodes.CollectableSpawnChallenge));

            // When it is too soon, the pickup is hidden and the last shown time is left unchanged.
            if (Time.time - lastDisplayTime < challengeInterval)
            {
                this.gameObject.SetActive(false);
                return;
            }

            lastDisplayTime = Time.time;
        }

        animator = GetComponent<Animator>();
        audio = GetComponent<AudioSource>();

        if (resourceType == ResourceType.Gems)
        {
            targetPos = UIManger.instance.gemsTexts[0].transform.position;
        } else
        {
            targetPos = UIManger.instance.crownsTexts[0].transform.position;
        }                
    }

    void OnTriggerEnter(Collider other)
    {
        // The collected flag keeps a second trigger, arriving before the object is gone, from
        // adding the resource twice.
        if (other.tag == "Player" && !collected)
        {
            if (resourceType == ResourceType.Gems)
            {
                UIManger.instance.AddGem(1);
            } else if (resourceType == ResourceType.Crowns)
            {
                UIManger.instance.AddCrown(1);
            }

            UIManger.instance.CreateFloatingResourceText(resourceType, "+ 1");
            
            collected = true;

            audio.Play();
            Destroy(this.gameObject);
        }
    }
}
