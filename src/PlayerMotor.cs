/*
 * Moves the player wheel with a CharacterController on each physics step while GameManager reports
 * the game as started. The wheel moves forward at a speed that grows over time, steers from tilt,
 * swipe or the horizontal axis, and can jump or crouch under gravity. Feature levels from
 * PlayerLevels scale steering (feature 1) and jump force (feature 2), and set how many armor
 * pieces are shown (feature 3). Collisions are sorted by tag: destructibles break and add their
 * score to Invincible, while other obstacles crash the player unless invincible or indestructible.
 * Freeze and Unfreeze flip GameManager.isGameStarted, which halts this motor. Control type and
 * sensitivity persist in PlayerPrefs.
 */
using UnityEngine;

public class PlayerMotor : MonoBehaviour 
{

	[Header("Fields")]
	public GameObject shield = null;
	public GameObject blobShadow = null;

	[Header("Comps")]
	public Invincible invincible;
	public Wheel wheel;
	public bool freezeControl;
	public Transform moveToTarget = null;
	
	private CharacterController controller;
	[HideInInspector] public bool isIndestructible = false;
	public int reviveTimes = 0;


	private float rotationAngle;
	/// <summary>
	/// The wheel's visual tilt is clamped to a quarter of this, ±11.25°, but sideways motion uses
	/// the unclamped angle.
	/// </summary>
	private float maxRotationAngle = 45f;
	private float dutchAngle;
	private float maxDutchAngle = 40f;

	private bool jumping = false;
	private float jumpForce = 12;
	private float gravity = 16;
	private float verticalVelocity;
	
	public float speed;
	private float speedOriginal = 17;
	/// <summary>
	/// A rise of 0.1 every 0.65 s adds about 9.2 units/s per minute of play.
	/// </summary>
	private float speedIncreaseTime = 0.65F;
	private float speedIncreaseAmount = 0.1F;
	private float speedIncreaseLastTick;

	private AudioSource audio = null;
	public AudioClip jumpSound;
	public AudioClip endJumpSound;
	public AudioClip resizeInSound;
	public AudioClip resizeOutSound;

	private bool crouch = false;
	private Vector3 crouch_scale = new Vector3(.6f, .6f, .6f);
	private float maxCrouchTime = 2.7f;

	public GameObject movementParticles;

	public ControlType  controlType = ControlType.Swipe;
	/// <summary>
	/// Kept within 1.5 to 3; sensivility / 2 is the factor applied to steering angles.
	/// </summary>
	private float sensivility = 2f;
	private float minSensivility = 1.5f;
	private float maxSensivility = 3f;
	public float Sensivility {
		get { return sensivility; } }
	public float SpeedOriginal { get => speedOriginal;}
	/// <summary>
	/// For example, speed 25.5 gives 25.5 / 17 = 1.5.
	/// </summary>
	public float speedModifier {
  get { return speed / SpeedOriginal; }
	}

	public bool isFreezed = false;

	private void Awake() {
		controller = GetComponent<CharacterController>();
		audio = GetComponent<AudioSource>();
		wheel = GetComponentInChildren<Wheel>();
		movementParticles.SetActive(false);
		shield.SetActive(false);
		controlType = (ControlType)PlayerPrefs.GetInt("controlType");
		// GetFloat returns 0 for a missing key, so an unset value becomes the default 2 and is
		// written back.
		ChangeSensivility(PlayerPrefs.GetFloat("sensivility")==0f?2f : PlayerPrefs.GetFloat("sensivility"));
		ResetIndestructible();
	}

	public void InitPlayer() {
		LoadSkin(PlayerLevels.instance.playerData.selectedWheelIndex);
		invincible.StopInvecible();
	}

	void FixedUpdate() 
	{
		if (!GameManager.instance.isGameStarted) { return; }

		// Speed only grows while not paused, but the UI modifier is still updated on each tick.
		if (Time.time - speedIncreaseLastTick > speedIncreaseTime) {
			speedIncreaseLastTick = Time.time;
			if (!PauseMenu.gameIsPaused) {
				speed += speedIncreaseAmount;
			}
			UIManger.instance.UpdateModifier(speedModifier);
		}

		movementParticles.transform.position = transform.position;
		Vector3 verticalMove = Vector3.zero;

		if (!freezeControl) {
			// Accelerometer input rotation
			if (controlType == ControlType.Tilt) {
				// Tilt of 0.5 at sensitivity 2 gives a rotation of 0.5 × 1 × 45 = 22.5° and a
				// dutch angle of 20°.
				rotationAngle = Input.acceleration.x *(sensivility/2) * maxRotationAngle;
				dutchAngle		= Input.acceleration.x *(sensivility/2) * maxDutchAngle;
			}
			// Swipe rotation
			else if (controlType == ControlType.Swipe) {
				var dragValue = Swipe.instance.DragLeftRight * 2;
				rotationAngle = dragValue * (sensivility/2) * maxRotationAngle;
				dutchAngle = dragValue * (sensivility/2) * maxDutchAngle;
			}
			// Unity Editor override
			if (!Application.isMobilePlatform) {
				float axis = Input.GetAxis("Horizontal");
				rotationAngle = axis * (sensivility/2) * maxRotationAngle;
				dutchAngle = axis * (sensivility/2) * maxDutchAngle;
			}
		}
		else if (moveToTarget!=null) {
			dutchAngle = 0;
			rotationAngle = 0;
			//control pour le tuto
			Quaternion quatRotTargert = Quaternion.FromToRotation(Vector3.forward, moveToTarget.position - transform.position);
			Debug.Log("quaternion  =" + quatRotTargert);
			// For a level direction, FromToRotation turns only about y, whose y component is
			// sin(θ/2), so this recovers the yaw. A target 90° to the right gives y ≈ 0.707 and
			// asin 45°, doubled to 90°.
			rotationAngle = Mathf.Asin(quatRotTargert.y) * 2 * Mathf.Rad2Deg;
		} else {
			// apply no rotation
			dutchAngle = 0;
			rotationAngle = 0;
		}
		// Restrain wheel rotation so the player doesn't suddenly loose control
		float clampedAngle = Mathf.Clamp(rotationAngle, (maxRotationAngle/4)*-1, maxRotationAngle/4 ); 
		// Turn the wheel
		transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.Euler( 0, 0 , -clampedAngle * 1 ), Time.deltaTime * 4); 
		CameraController.instance.LerpDutch(dutchAngle);

		// Vértical movement (jumping and falling)
		if( IsGrounded() )
		{
			// A small downward velocity keeps the controller pressed onto the ground so IsGrounded
			// stays true.
			verticalVelocity = -0.1f;

			if (Swipe.instance.SwipeUP || Input.GetKey(KeyCode.UpArrow) || Input.GetButton("Jump"))
			{
				if(!freezeControl)
				{
					// Jumping cancels the pending crouch timeout and ends the crouch at once.
					CancelInvoke("TerminateCrouch");
					TerminateCrouch();
					jump();
				}
			}

			// Activate dust effect
			movementParticles.SetActive(true);
		}
		else
		{
			// Base fall acceleration is 16 × 1.3 = 20.8 units/s², or 62.4 when crouched, pulling a
			// crouched wheel down faster.
			float appliedGravity = crouch ? gravity * 3 : gravity;
			verticalVelocity -= appliedGravity * 1.3f * Time.deltaTime;
			movementParticles.SetActive(false);
		}
		if(Swipe.instance.SwipeDown || Input.GetKey(KeyCode.DownArrow) || Input.GetButton("Crouch"))
		{
			if(!crouch && !freezeControl) 
			{
				Crouch();
			}
		}
		// Holding the down arrow or swiping down restarts the 2.7 s timeout, so the crouch lasts
		// while held. The Crouch button alone only starts a crouch.
		if(Swipe.instance.SwipeDown || Input.GetKey(KeyCode.DownArrow))
		{
			if(crouch && !freezeControl) 
			{
				CancelInvoke("TerminateCrouch");
				Invoke("TerminateCrouch", maxCrouchTime);
			}
		}
		
		// The player crouched
		if(crouch)
		{
			// Scale eases toward 0.6 at rate 10 per second, and the particles follow it.
			transform.localScale = movementParticles.transform.localScale = Vector3.Lerp(transform.localScale, crouch_scale, Time.deltaTime * 10);
		}
		else // The player is not crouched
		{
			transform.localScale = movementParticles.transform.localScale = Vector3.Lerp(transform.localScale, new Vector3(1,1,1), Time.deltaTime * 10);
		}
		// updating the blob shadow
		RaycastHit hit;
		var blobOffset = 0.15f;

		// The ray starts 1 unit above the wheel and reaches 100 down. With no hit, the shadow sits
		// at world height 0.15.
		if (Physics.Raycast(transform.position + Vector3.up, Vector3.down, out hit, 100f)) {
			blobShadow.transform.position = hit.point + Vector3.up *blobOffset;
		}
		else {
			var tmp1 = transform.position;
			tmp1.y = blobOffset;
			blobShadow.transform.position = tmp1;
		}

		// Move the wheel
		var speedFeatureLevel = PlayerLevels.instance.GetPlayerFeatureLevel(-1, 1);
		var speedPlayer = PlayerLevels.instance.CalcFeatureIncraseBylevel(1f, speedFeatureLevel);
		//roll angle
		verticalMove.x = rotationAngle *0.017453292f *(speed/1.5f) * speedPlayer;
		verticalMove.y = verticalVelocity;
		// A smaller scale moves faster: at scale 0.6 the forward speed is multiplied by 1.4.
		verticalMove.z = speed*(2-transform.localScale.x);
		controller.Move( verticalMove * Time.deltaTime);
	}

	public void Refresh() {
		for (int i = 0; i < wheel.armorsGO.Length; i++) {
			// Armor i shows when feature 3's level is at least i, so armor 0 is always shown and
			// level 2 shows armors 0 to 2.
			if (PlayerLevels.instance.GetPlayerFeatureLevel(-1, 3) >= i) {
				wheel.armorsGO[i].SetActive(true);
			} else {
				wheel.armorsGO[i].SetActive(false);
			}
		}
	}

	public void SetIndestructible() {
		isIndestructible = true;
		shield.SetActive(true);
		// Each call schedules its own reset 4 s later; Revive reaches this twice, once directly
		// and once through StartPlaying.
		Invoke ("ResetIndestructible",4.0f);
	}

	public void ResetIndestructible() {
		isIndestructible = false;
		shield.SetActive(false);
	}
	
	public void ChangeSensivility(float sens) {
		sensivility = Mathf.Clamp(sens, minSensivility, maxSensivility);
		PlayerPrefs.SetFloat("sensivility", sensivility);
	}
		
	public void ChangeControlType(ControlType ct) {
		controlType = ct;
		PlayerPrefs.SetInt("controlType", (int)ct);
	}

	public void Crouch() {
		crouch = true;
		// Play the reduce size sound
		audio.clip = resizeInSound;
		audio.Play();
		// Change camera state
		CameraController.instance.ChangeCameraState(CameraState.FollowCrouch);
		// The crouch ends on its own after maxCrouchTime unless it is rescheduled or cancelled.
		Invoke("TerminateCrouch", maxCrouchTime);
	}
	
	public void jump() {
		var jumpFoceFeatureLevel = PlayerLevels.instance.GetPlayerFeatureLevel(-1, 2);
		var jumpBonus =PlayerLevels.instance.CalcFeatureIncraseBylevel(1f, jumpFoceFeatureLevel);
		// Level 0 gives 12 + 1 = 13; level 4 gives 12 + 2 = 14.
		verticalVelocity = jumpForce + jumpBonus;
		wheel.animator.SetTrigger("Jump");
		jumping = true;
		audio.clip = jumpSound;
		audio.Play();
	}
	
	void TerminateCrouch() {
		audio.clip = resizeOutSound;
		audio.Play();
		CameraController.instance.ChangeCameraState(CameraState.Follow);
		crouch = false;
	}

	bool IsGrounded() {
		Ray groundRay = new Ray(
			new Vector3(
				controller.bounds.center.x,
				(controller.bounds.center.y  - controller.bounds.extents.x) + 0.2f, 
				controller.bounds.center.z
			) ,  Vector3.down);
		Debug.DrawRay(groundRay.origin, groundRay.direction, Color.blue);
		return Physics.Raycast(groundRay, 0.3F);
	}

	public void StartPlaying() {
		// The starting speed rises with the game level. At level 3 it is 17 + 5.67 × 3 / 10 ≈
		// 18.7.
		speed = speedOriginal + speedOriginal/3 *GameManager.instance.playGameLevel/10;
		wheel.animator.SetTrigger("startPlaying");
		wheel.deathGO.SetActive(false);
		movementParticles.SetActive(true);
		SetIndestructible();
	}

	public void Crash() {
		GameManager.instance.OnDeath();
		wheel.animator.SetTrigger("Death");
		wheel.deathGO.SetActive(true);
		movementParticles.SetActive(false);
	}

	public void Revive() {
		reviveTimes++;
		SetIndestructible();
		StartPlaying();
	}

	void OnControllerColliderHit (ControllerColliderHit hit) {
		bool destructObsk = false;
		
		switch(hit.gameObject.tag) 
		{
		// The player can collide with these obstacles and still continue to move forward
		case "Destructible":
		    destructObsk = true;
			break;
		// Kills the player unless invincible or indestructible
		case "Obstacle":
			if (invincible.isInvincible) {
				destructObsk = true;
			}
			else if (isIndestructible) {
				// The obstacle's collider is disabled so the wheel passes through without
				// crashing.
				hit.gameObject.GetComponent<Collider>().enabled = false;
			}
			else if (GameManager.instance.isGameStarted) {
				Crash();
			}
			break;
		case "Ground":
			if (jumping) {
				jumping = false;
				// Play sound
				audio.clip = endJumpSound;
				audio.Play();
			}
			break;
		default:
			break;
    	}
		if (destructObsk) {
			var destructible = hit.gameObject.GetComponent<Destructible>();
			if (destructible != null) {
				destructible.DestroyObject(transform.position, 0, hit.point);
				invincible.AddInvincibleValue(destructible.score);
			} else {
				Debug.Log("destructible = null " +hit.gameObject.name);
			}
		}
	}

	public void Freeze() {
		Debug.Log("Freeze()");
		// Clearing isGameStarted stops FixedUpdate from moving the wheel and stops crashes.
		GameManager.instance.isGameStarted = false;
		wheel.animator.SetTrigger("Freeze");
		movementParticles.SetActive(false);
		isFreezed = true;
	}

	public void Unfreeze() {
		Debug.Log("Unfreeze()");
		GameManager.instance.isGameStarted = true;
		wheel.animator.SetTrigger("startPlaying");
		movementParticles.SetActive(true);
		isFreezed = false;
	}

	public void LoadSkin(int skinIndex) {
    // The selection is written first because Refresh reads armor levels for the selected wheel.
    // The new model is created after the loop, so it is not among the destroyed Wheels.
    PlayerLevels.instance.playerData.selectedWheelIndex = skinIndex;
    //## detruire l'ancien modele de la roue
    foreach (var item in this.GetComponentsInChildren<Wheel>()) {
      Destroy(item.gameObject);
    }
    //## instancier le nouveau
    var tmpWheeGO =  Instantiate(SaveSystem.instance.playerTemplates[skinIndex].ModelPrefab, this.transform);
    this.wheel = tmpWheeGO.GetComponent<Wheel>();
    Refresh();
  }
}
