/*
 * Chooses which of five Cinemachine virtual cameras is live and adds a timed shake and a Dutch
 * tilt to the follow camera. A virtual camera goes live by having the highest priority, so
 * ChangeCameraState drops all five to 1 and raises one to 10. Start registers the singleton,
 * switches to the top-down follow camera and takes the noise stage from the follow camera, so
 * shaking affects only that camera.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Cinemachine;

public enum CameraState
{
    LookAt,
    Follow,
    FollowFromTop,
    FollowCrouch,
    FollowProfile,
}


public class CameraController : MonoBehaviour
{
    public static CameraController instance;

    public CinemachineVirtualCamera cmFollow;
    public CinemachineVirtualCamera cmLookAt;
    public CinemachineVirtualCamera cmFollowFromTop;
    public CinemachineVirtualCamera cmFollowCrouch;
    public CinemachineVirtualCamera cmFollowProfile;

    public CinemachineBasicMultiChannelPerlin cameraNoise;

    public CameraState cameraState;

    float shakeAmplitude = 1.2f;
    float sakeFrequency = 1.0f;

    IEnumerator coShake;

    void Start()
    {
        if (instance == null)
        {
            instance = this;
        } else if (instance != this)
        {
            // A duplicate removes only this component and still runs the rest of Start.
            Destroy(this);
        }

        ChangeCameraState(CameraState.FollowFromTop);

        // Must be set before stop_shake runs below; it is null unless the follow camera has a
        // basic multi-channel Perlin noise stage.
        cameraNoise = cmFollow.GetCinemachineComponent<CinemachineBasicMultiChannelPerlin>();

        stop_shake();
    }

    /// <summary>
    /// Calling again during a shake stops the running coroutine, so the new duration counts from
    /// this call; for example, shake(0.2) followed 0.1 s later by shake(1) ends 1 s after the
    /// second call.
    /// </summary>
    public void shake(float duration)
    {
        if (coShake != null)
        {
            StopCoroutine(coShake);
        }

        coShake = ShakeCameraCo(duration);

        StartCoroutine(coShake);
    }

    public void stop_shake()
    {
        cameraNoise.m_AmplitudeGain = 0;
        cameraNoise.m_FrequencyGain = 0;
    }

    IEnumerator ShakeCameraCo(float duration)
    {
        cameraNoise.m_AmplitudeGain = shakeAmplitude;
        cameraNoise.m_FrequencyGain = sakeFrequency;
        yield return new WaitForSeconds(duration);

        stop_shake();
    }

    public void LerpDutch(float value)
    {
        // Moves the Dutch angle a fraction of Time.deltaTime × 0.7 of the way toward value on each
        // call, so it must be called every frame; going from 0 toward 10 with a 0.02 s frame, it
        // moves 0.14.
        cmFollow.m_Lens.Dutch = Mathf.Lerp(cmFollow.m_Lens.Dutch, value, Time.deltaTime * 0.7f);
    }

    public void ChangeCameraState(CameraState cs)
    {
        cameraState = cs;

        cmFollow.Priority = 1;
        cmLookAt.Priority = 1;
        cmFollowFromTop.Priority = 1;
        cmFollowCrouch.Priority = 1;
        cmFollowProfile.Priority = 1;

        switch (cameraState)
        {
            case CameraState.LookAt:
                cmLookAt.Priority = 10;
                break;
            case CameraState.Follow:
                cmFollow.Priority = 10;
                break;
            case CameraState.FollowFromTop:
                cmFollowFromTop.Priority = 10;
                break;
            case CameraState.FollowCrouch:
                cmFollowCrouch.Priority = 10;
                break;
            case CameraState.FollowProfile:
                cmFollowProfile.Priority = 10;
                break;
        }
    }
}
