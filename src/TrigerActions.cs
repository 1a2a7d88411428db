/*
 * Acts once, on the first collider of any kind that enters its trigger: a bonefire trigger takes
 * control from the player and steers it toward the bonefire, and a finish trigger parents the
 * player to the bonefire, spins it and declares victory.
 */
using UnityEngine;

public class TrigerActions : MonoBehaviour
{
    private bool triggred = false;

    [Header("Bonefire")]
    public bool goToBonefire = false;

    public Bonefire bonefire;

    [Header("Finish Game Level")]
    public bool finsishGameLevel = false;
    private bool startRotatePlayer =false;

    private void OnTriggerEnter(Collider other)
    {
        // With both flags set, both blocks run on the same entry before triggred blocks later
        // ones.
        if (triggred)
            return;

        if (goToBonefire)
        {
            GameManager.instance.playerMotor.freezeControl = true;
            GameManager.instance.playerMotor.moveToTarget = bonefire.transform;
            GameManager.instance.playerMotor.invincible.isInvincible = false;
            GameManager.instance.playerMotor.invincible.ChangeVisual();
            triggred = true;
        }

        if (finsishGameLevel)
        {
            bonefire.Fireworks(true);
            GameManager.instance.playerMotor.moveToTarget = null;
            GameManager.instance.playerMotor.transform.SetParent(bonefire.transform);
            startRotatePlayer = true;
            GameManager.instance.VictoryLevel();
            triggred = true;
        }
    }

    void FixedUpdate()
    {
        if (startRotatePlayer)
        {
            // Turns -0.61 degrees about local z per physics step, carrying the parented player; at
            // a 0.02 s step that is about 30.5 degrees per second.
            bonefire.transform.Rotate(0f, 0f, -0.61f, Space.Self);
        }
    }
}
