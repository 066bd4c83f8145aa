/*
 * Runs a goo puddle's life. It grows from zero to targetScale over appearTime, stays for
 * aliveTime, then shrinks over dyingTime and is destroyed. Touching a target-tagged collider deals
 * damage only while the puddle is fully grown and not dying, and such a touch also starts the
 * shrink early.
 */
using System;
using UnityEngine;

public class GooLogic : MonoBehaviour
{
    public string targetTag = "Player";
    public int damage;

    public float aliveTime=2.0f;
    public float appearTime = 0.25f;
    public float dyingTime = 0.25f;
    public float targetScale = 0.25f;

    bool isAppearing = true;
    float actAnimTime = 0.0f;

    bool isDying = false;

    private void OnTriggerEnter(Collider other)
    {
        if (!isAppearing && !isDying && other.tag.Contains(targetTag))
        {
            other.BroadcastMessage("OnHit", damage);
            Die();
        }
    }

    void Die()
    {
        if (!isDying)
        {
            isDying = true;
        }
    }

    void FixedUpdate()
    {
        if (isDying)
        {
            actAnimTime -= Time.fixedDeltaTime;
            // Scale falls linearly with the countdown: with dyingTime 0.25 and targetScale 0.25,
            // after 0.1 s actAnimTime is 0.15, so the scale is 0.15.
            float val = Mathf.Max(0, (actAnimTime / dyingTime) * targetScale);
            transform.localScale = new Vector3(val, val, val);
            if (actAnimTime <= 0)
            {
                Destroy(gameObject);
            }
            return;
        }

        if (isAppearing)
        {
            // appear animation
            actAnimTime+=Time.fixedDeltaTime;
            float val = Mathf.Min(targetScale,(actAnimTime / appearTime) * targetScale);
            transform.localScale = new Vector3(val, val, val);
            if (actAnimTime >= appearTime)
            {
                // actAnimTime is reused as the dying countdown, so it starts full.
                actAnimTime = dyingTime;
                isAppearing = false;
            }
            return;
        }

        // ok its appeared - now waiting..
        aliveTime -= Time.fixedDeltaTime;
        if (aliveTime <= 0.0f)
        {
            // now kill it
            Die();
        }
    }
}
