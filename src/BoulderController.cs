/*
 * Drives a rolling player body with physics. Every physics step it pushes forward, steers by
 * device tilt, jumps or crouches on swipes from the Swipe component, caps forward speed and moves
 * the target object to its position. Ground contact, set by colliding with objects tagged Ground,
 * is required for both jumping and crouching.
 */
using UnityEngine;

public class BoulderController : MonoBehaviour
{
    public GameObject target;

    private float force = 50.0f;
    private float sensivility = 1.9f;
    private float jumpSpeed = 75.0f;
    private Swipe swipe;
    Vector3 crouch_scale = new Vector3(0.5f, 0.5f, 0.5f);

    [SerializeField]
    private float max_crouch_time = 1.5f;
    
    private Vector3 max_velocity = new Vector3(5, 5, 5);

    private Rigidbody rigidbody;

    [SerializeField]
    private bool onGround = false;
    [SerializeField]
    private Vector3 movement;
    [SerializeField]
    private Vector3 velocity;    
    private bool crouch = false;    

    [SerializeField]
    private float crouch_time;
    [SerializeField]
    private Vector2 swipeDelta;

    private void Start()
    {
        rigidbody = GetComponent<Rigidbody>();
        swipe = GetComponent<Swipe>();
    }

    private void FixedUpdate()
    {        
        var h = Input.GetAxis("Horizontal");

        var curSensivility = sensivility;
        var curForce = force;

        Vector3 gyroAccelerometr = default(Vector3);

        if (SystemInfo.supportsAccelerometer)
        {   
            // Tilt force is acceleration times 95 (1.9 × 50), rotated 90° about X, then times 1.9.
            // The rotation leaves x unchanged, so the sideways force is 180.5 × acceleration.x;
            // for example, a tilt of 0.2 gives 36.1.
            gyroAccelerometr = Input.acceleration * (sensivility * force);
            gyroAccelerometr = Quaternion.Euler(90, 0, 0) * gyroAccelerometr * sensivility;
        }

        // Only the tilt's x is used; the forward push is always the constant force of 50, with no
        // vertical part.
        movement = new Vector3(gyroAccelerometr.x, 0.0f, force);

        Vector3 jump = Vector3.zero;

        rigidbody.AddForce(movement, ForceMode.Force);

        // onGround is cleared at once, so a held swipe cannot jump again until the body touches
        // Ground.
        if (swipe.SwipeUP && onGround)
        {
            jump = Vector3.up * jumpSpeed;
            rigidbody.AddForce(jump, ForceMode.Impulse);

            onGround = false;
        }

        // Crouching shrinks both this body and the target to half scale; it needs ground contact
        // and cannot restart while a crouch is active.
        if (swipe.SwipeDown && !crouch && onGround)
        {
            transform.localScale = target.transform.localScale = crouch_scale;            
            crouch = true;
        }

        if (crouch)
        {
            // Once the accumulated time passes max_crouch_time (1.5 s by default), scale returns
            // to 1 and the timer resets.
            crouch_time += Time.deltaTime;

            if (crouch_time > max_crouch_time)
            {
                crouch_time = 0;                
                transform.localScale = target.transform.localScale = new Vector3(1, 1, 1);
                crouch = false;
            }
        }

        /////////////VELOCITY//////////////
        if (rigidbody.velocity.z > max_velocity.z)
        {
            // Only forward speed is capped, at 5; sideways and vertical speed are not limited.
            rigidbody.velocity = new Vector3(rigidbody.velocity.x, rigidbody.velocity.y, max_velocity.z);
        }

        velocity = rigidbody.velocity;

        //////////////////////////////TARGET//////////////
        target.transform.position = transform.position;
    }

    private void OnCollisionEnter(Collision collision)
    {
        if (collision.transform.tag == "Ground")
        {
            onGround = true;
        }
    }
}
