/*
 * Drives one tutorial step from a trigger collider. Entering it can show or hide a tutorial panel,
 * and for steps 1 to 5 it freezes the player and stamps the time; the collider is then removed so
 * it fires only once. Update waits half a second, then watches for the step's input, and on it
 * unfreezes the player, performs the matching move, hides panel number tutorialIndex and marks the
 * step done.
 */
using UnityEngine;

// Tutorial index 7 is for achievement

public class TutorialActions : MonoBehaviour
{
    public int tutorialIndex = 0;
    /// <summary>
    /// Set when the step completes, after which neither the trigger nor Update acts for it again.
    /// </summary>
    public bool _isActioned = false;

    /// <summary>
    /// Set on entry for steps 1 to 5; Update checks nothing before it is true.
    /// </summary>
    public bool _isTrigged = false;
    private float triggerStartTime;

    [Header("Tutorial trigger")]

    private bool _showTutorialUIOntrigger = false;
    public bool showTutorialUIOntrigger = false;
    public int showTutorialUIOntriggerIndex = 0;

    private bool _hideTutorialUIOntrigger = false;
    public bool hideTutorialUIOntrigger = false;
    public int hideTutorialUIOntriggerIndex = 0;

    /// <summary>
    /// Seconds after entry during which input is ignored; a button still held after that counts,
    /// since GetButton reports held state.
    /// </summary>
    private float waitingBeforeAction = 0.5f;

    private void OnTriggerEnter(Collider other)
    {
        // After "don't show again", the steps 1 to 5 neither show their panel nor pause the player.
        if (PlayerPrefs.GetInt("DontShowTutorials") == 1 && tutorialIndex >= 1 && tutorialIndex <= 5) return;

        if(showTutorialUIOntrigger && !_showTutorialUIOntrigger)
        {
            // ShowTutorialUI hides every other panel first, so only this one is visible.
            Tutorials.instance.ShowTutorialUI(showTutorialUIOntriggerIndex);
            _showTutorialUIOntrigger = true;
        }

        if (hideTutorialUIOntrigger && !_hideTutorialUIOntrigger)
        {
            Tutorials.instance.HideTutorialUI(hideTutorialUIOntriggerIndex);
            _hideTutorialUIOntrigger = true;
        }

        /*
         * Move Tutorial (left, right, stay.)
         */
        if (tutorialIndex == 1 && _isActioned == false)
        {
            triggerStartTime = Time.time;
            _isTrigged = true;
            GameManager.instance.playerMotor.Freeze();
        }

        if (tutorialIndex == 2 && _isActioned == false)
        {
            Debug.Log("Trigger : Tutorial index : 2 - " + gameObject.name);
            triggerStartTime = Time.time;
            _isTrigged = true;
            GameManager.instance.playerMotor.Freeze();
        }

        /*
         * Jump
         */
        if (tutorialIndex == 3 && _isActioned == false)
        {
            triggerStartTime = Time.time;
            _isTrigged = true;
            GameManager.instance.playerMotor.Freeze();
        }


        /*
         * Crouch
         */
        if (tutorialIndex == 4 && _isActioned == false)
        {
            triggerStartTime = Time.time;
            _isTrigged = true;
            GameManager.instance.playerMotor.Freeze();
        }

        /*
         * Power Ups
         */
        if (tutorialIndex == 5 && _isActioned == false)
        {
            triggerStartTime = Time.time;
            _isTrigged = true;
            GameManager.instance.playerMotor.Freeze();
        }

        // Unlock Achievment : tried something new
        if (tutorialIndex == 7 && _isActioned == false)
        {
            _isActioned = true;
            GooglePlayGamesManager.UnlockAchievement(GPGSIds.achievement_tried_something_new);
        }

        // Removes the first Collider on this object, so no further trigger events reach this
        // script; a step already armed carries on in Update.
        Destroy(this.gameObject.GetComponent<Collider>());
    }

    void Update()
    {
        /*
         * Move Tutorial (left, right, stay.)
         */
        if (tutorialIndex == 1 && _isTrigged && _isActioned == false)
        {
            if (Time.time - triggerStartTime > waitingBeforeAction)
            {
                // DragLeftRight measures drag against half the screen width: on a 1080-pixel-wide
                // screen, 0.3 means more than 162 pixels to the right.
                if (Swipe.instance.DragLeftRight > 0.3f || Input.GetAxis("Horizontal") > 0.3f)
                {
                    GameManager.instance.playerMotor.Unfreeze();
                    Tutorials.instance.HideTutorialUI(1);
                    _isActioned = true;
                }
            }
        }

        if (tutorialIndex == 2 && _isTrigged && _isActioned == false)
        {
            if (Time.time - triggerStartTime > waitingBeforeAction)
            {
                // Step 2 mirrors step 1 with a leftward drag or a negative axis.
                if (Swipe.instance.DragLeftRight < -0.3f || Input.GetAxis("Horizontal") < -0.3f)
                {
                    GameManager.instance.playerMotor.Unfreeze();
                    Tutorials.instance.HideTutorialUI(2);
                    _isActioned = true;
                }
            }
        }

        /*
         * Jump
         */
        if (tutorialIndex == 3 && _isTrigged && _isActioned == false)
        {
            if (Time.time - triggerStartTime > waitingBeforeAction)
            {
                if (Swipe.instance.SwipeUP || Input.GetButton("Jump"))
                {
                    GameManager.instance.playerMotor.Unfreeze();
                    GameManager.instance.playerMotor.jump();
                    Tutorials.instance.HideTutorialUI(3);
                    _isActioned = true;
                }
            }
        }


        /*
         * Crouch
         */
        if (tutorialIndex == 4 && _isTrigged && _isActioned == false)
        {
            if (Time.time - triggerStartTime > waitingBeforeAction)
            {
                if (Swipe.instance.SwipeDown || Input.GetButton("Crouch"))
                {
                    GameManager.instance.playerMotor.Unfreeze();
                    GameManager.instance.playerMotor.Crouch();
                    Tutorials.instance.HideTutorialUI(4);
                    _isActioned = true;
                }
            }
        }

        /*
         * Power Ups
         */
        if (tutorialIndex == 5 && _isTrigged && _isActioned == false)
        {
            if (Time.time - triggerStartTime > waitingBeforeAction)
            {
                // Any tap, or either button, completes the power-up step, which then grants
                // invincibility.
                if (Swipe.instance.Tap || Input.GetButton("Crouch") || Input.GetButton("Jump"))
                {
                    GameManager.instance.playerMotor.Unfreeze();
                    GameManager.instance.playerMotor.invincible.SetInvincible();
                    Tutorials.instance.HideTutorialUI(5);
                    _isActioned = true;
                }
            }
        }
    }
}
