/*
 * Runs the player's invincible power-up. Pickups fill a meter, and when it reaches its maximum a
 * timed invincible phase starts. During the phase, while the game is running, Update fires bursts
 * of bullets that alternate between the wheel's fire points, each with a short muzzle flash. Phase
 * length and burst size grow with feature levels from PlayerLevels, and the remaining time drives
 * the UI progress fill. When the phase ends the meter resets and PlayerMotor.SetIndestructible is
 * called.
 */
using System.Collections;
using UnityEngine;

public class Invincible : MonoBehaviour
{
  [HeaderAttribute("Fields")]
    public bool isInvincible;
    PlayerMotor PlayerMotor;

    /// <summary>
    /// Bursts per second: at 3.2, a burst starts every 0.3125 seconds.
    /// </summary>
    [HeaderAttribute("Atributes")]
    float fireRate = 3.2f;
    float invincibleMaxTime = 8f;
    /// <summary>
    /// Meter capacity before the GameManager modifier is applied; Start lowers it to 400 in the
    /// editor.
    /// </summary>
    float startInvincibleMaxValue = 500f;

    IEnumerator[] muzzleFlashCoroutine = new IEnumerator[2];
    IEnumerator invincibleCoroutine;

    float fireCountDown = 0;
    int firePointIndex = 0;
    float invincibleTime;
    public float invincibleMaxValue;
    public float invincibleValue;

    public System.Collections.Generic.List<Vector3> bulletRotations;

    void Start(){
      PlayerMotor = GetComponent<PlayerMotor>();
      ChangeVisual();

      if(Application.isEditor){
        startInvincibleMaxValue = 400f;
      }

      invincibleMaxValue = startInvincibleMaxValue;
    }

    void Update (){
      if(isInvincible && GameManager.instance.isGameStarted){
        // The countdown only advances while invincible and in play, so stopping the run also stops
        // the firing rhythm.
        if (fireCountDown <= 0){
          Shoot();
          fireCountDown = 1 / fireRate;
        }

        fireCountDown -= Time.deltaTime;
      }
    }

    void Shoot(){
      StartCoroutine(ShootBullet(firePointIndex));
      muzzleFlashCoroutine[firePointIndex] = MuzzleFlash(firePointIndex);
      StopCoroutine(muzzleFlashCoroutine[firePointIndex]);
      StartCoroutine(muzzleFlashCoroutine[firePointIndex]);

      // The index cycles through the wheel's fire points. muzzleFlashCoroutine has two slots, so
      // it holds up only while the wheel has at most two fire points.
      firePointIndex ++;
      if(firePointIndex > PlayerMotor.wheel.firePoints.Length-1){
        firePointIndex = 0;
      }
    }

    IEnumerator ShootBullet(int _firePointIndex){
      float bulletTimeOut = 2f;
      // A burst has one bullet more than the feature level, 0.12 s apart. Level 2 gives 3 bullets
      // over 0.36 s, which is longer than the gap between bursts, so bursts can overlap.
      // bulletRotations needs at least as many entries as the largest burst.
      int maxCaddance = PlayerLevels.instance.GetPlayerFeatureLevel(-1, 5)+1;
      for(int i = 0; i < maxCaddance; i++){
        yield return new WaitForSeconds(0.12f);
        GameObject bullet = Instantiate(PlayerMotor.wheel.bulletPrefab, PlayerMotor.wheel.firePoints[_firePointIndex].position, transform.rotation);

        bullet.transform.Rotate(bulletRotations[i]);
        Destroy(bullet, bulletTimeOut);
      }
    }

    IEnumerator MuzzleFlash(int pointIndex){
      float scale = Random.Range(0.7f,1.2f);
      PlayerMotor.wheel.firePoints[pointIndex].localScale = new Vector3(scale,scale,scale);
      PlayerMotor.wheel.firePoints[pointIndex].gameObject.SetActive(true);
      yield return new WaitForSeconds(0.15f);
      PlayerMotor.wheel.firePoints[pointIndex].gameObject.SetActive(false);
    }

    public void SetInvincible(){
      invincibleCoroutine = StartInvincible();
      StartCoroutine(invincibleCoroutine);
    }

    IEnumerator StartInvincible(){
      float invincibleTime = Time.time;
      isInvincible = true;
      ChangeVisual();

      float newInvincibleMaxTime = PlayerLevels.instance.CalcFeatureIncraseBylevel(invincibleMaxTime, PlayerLevels.instance.GetPlayerFeatureLevel(-1, 0));

      // The fill shrinks from 1 to 0 over the phase. In an 8 s phase, after 2 s it shows 1 - 2/8 =
      // 0.75.
      while(((Time.time - invincibleTime) < newInvincibleMaxTime)){
        UIManger.instance.invincibleProgressFill.fillAmount = 1f - ((Time.time - invincibleTime) / newInvincibleMaxTime);
        yield return null;
      }

      // AddInvincibleValue ignores pickups for the whole phase, and the meter only resets here
      // once the phase is over.
      StopInvecible();
      invincibleValue= 0;
      PlayerMotor.SetIndestructible();
    }

    public void StopInvecible(){
      isInvincible = false;
      ChangeVisual();
    }

    public void ChangeVisual(){
      UIManger.instance.invincibleUIAnimator.SetBool("IsInvincible",isInvincible);
      if(isInvincible){
        ShowLights(true);
        PlayerMotor.wheel.invencibleGO.SetActive(true);
      }else{
        ShowLights(false);
        PlayerMotor.wheel.invencibleGO.SetActive(false);
      }
    }

    public void ShowLights(bool isOn){

      if(isOn){
        // sharedMaterial changes the material shared by every renderer that uses it, not a copy
        // for this wheel.
        PlayerMotor.wheel.meshRenderer.sharedMaterial.SetColor("_EmissionColor", Color.white);
      }else{
        PlayerMotor.wheel.meshRenderer.sharedMaterial.SetColor("_EmissionColor", Color.black);
      }
    }

    public void AddInvincibleValue(float value){
      if(!isInvincible){
        invincibleValue += value ;
        // The maximum is recomputed on every pickup. For example, 500 × 1.5 = 750. Clamping means
        // that reaching the maximum exactly is what triggers the phase.
        invincibleMaxValue = startInvincibleMaxValue * GameManager.instance.modifierAmount;
        invincibleValue = Mathf.Clamp(invincibleValue,0,invincibleMaxValue);
        if(invincibleValue >= invincibleMaxValue){
          SetInvincible();
        }
      }
    }
}
