/*
 * Moves a projectile by velocity each physics step and destroys it beyond 50 units from the
 * origin. Its first touch on a collider whose tag contains targetTag sends OnHit with damage.
 */
using System;
using UnityEngine;

public class BulletLogic : MonoBehaviour
{
    public int damage;
    public string targetTag;
    public Vector3 velocity;

    bool alive = true;

    private void OnTriggerEnter(Collider other)
    {
        if (alive && other.tag.Contains(targetTag))
        {
            // Destroy takes effect at frame end, so this flag stops a second hit within the same
            // frame.
            alive = false;
            other.BroadcastMessage("OnHit", damage);
            Destroy(gameObject);
        }
    }

    void FixedUpdate()
    {
        transform.position += velocity * Time.fixedDeltaTime;
        if (transform.position.magnitude > 50.0f)
        {
            Destroy(gameObject);
        }
    }
}
