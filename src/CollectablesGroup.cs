/*
 * Runs the same interval throttle as Collectable, with its own static time and no level scaling,
 * then hides a random tail of its pickups.
 */
using UnityEngine;

public class CollectablesGroup : MonoBehaviour
{
    public Collectable[] collectables;

    public float displayTimeInterval = 0;
    public static float lastDisplayTime;

    void Start()
    {
        if (displayTimeInterval != 0)
        {
            if (lastDisplayTime == 0)
            {
                lastDisplayTime = Time.time;
            }

            if (Time.time - lastDisplayTime < displayTimeInterval && displayTimeInterval != 0)
            {
                this.gameObject.SetActive(false);
                return;
            }

            lastDisplayTime = Time.time;
        }

        int collectablesLength = collectables.Length;

        // The int Random.Range excludes its maximum, so the start index runs from 4 to length − 1
        // and at least four pickups stay visible; with 10 entries and a start of 7, entries 7 to 9
        // are hidden.
        for (int i = Random.Range(4, collectablesLength); i < collectablesLength; i++)
        {           
            collectables[i].gameObject.SetActive(false);
        }
    }
}
