/*
 * Moves a projectile forward at a speed scaled by the player's speed modifier and breaks the first
 * Destructible it enters.
 */
using UnityEngine;

public class Bullet : MonoBehaviour
{
    private Vector3 explotionOffset = new Vector3(0, -1, 0);
    private float speed = 80.0f;

    void Start()
    {
        // Speed is 80 × 1.2 × modifier, read once at spawn; a modifier of 1 gives 96 units per
        // second.
        speed *= GameManager.instance.playerMotor.speedModifier + (GameManager.instance.playerMotor.speedModifier / 5);
    }

    // Update is called once per frame
    void Update()
    {
        transform.Translate(Vector3.forward * speed * Time.deltaTime);
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Destructible") || other.CompareTag("Obstacle"))
        {
            var d = other.GetComponent<Destructible>();

            // The bullet is destroyed only when the hit object has a Destructible; it passes
            // through tagged objects that lack one.
            if (d != null) {
                d.DestroyObject(transform.position + explotionOffset, 1, transform.position);
                Destroy(this.gameObject);
            }                            
        }     
    }
}
