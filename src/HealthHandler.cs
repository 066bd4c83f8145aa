/*
 * Tracks hit points for its object and reports them as a fraction through OnNewHpPercent, and
 * reports death through OnDie. Spawned must run first. If a HpBarPos child exists, an hp bar is
 * placed under it and receives the object's own broadcasts; otherwise the scene's PlayerHp object
 * is linked and messaged directly. Hits that arrive before Spawned, while invincible, or after
 * death are ignored.
 */
using System;
using UnityEngine;

public class HealthHandler : MonoBehaviour
{
    public GameObject hpBarObject;
    public int maxHp;
    public AudioClip deathSound;

    int actHp;
    GameObject hpBarInstance;
    bool sendToObject;
    bool invincible;
    
    bool initialzied;

    // Use this for initialization
    void Start ()
    {
        actHp = maxHp;
        if (sendToObject)
        {
            // check canvas render mode
            Canvas canvas = hpBarInstance.GetComponent<Canvas>();
            // Only a camera canvas gets its worldCamera pointed at the current main camera.
            if(canvas.renderMode == RenderMode.ScreenSpaceCamera)
            {
                if (canvas.worldCamera != Camera.main)
                {
                    canvas.worldCamera = Camera.main;
                }
            }

            // This initial push happens only when Spawned ran before Start.
            hpBarInstance.BroadcastMessage("OnNewHpPercent", (float)actHp / maxHp, SendMessageOptions.DontRequireReceiver);
        }
    }

    public void Spawned()
    {
        if (initialzied)
            return;

        // spawn health object
        Transform pos=transform.Find("HpBarPos");

        if(pos != null)
        {
            Instantiate(hpBarObject, pos);
        }
        else
        {
            // no pos object found - should be player  - find health bar object
            hpBarInstance = GameObject.Find("PlayerHp");
            sendToObject = true;
        }

        initialzied=true;
    }

    public void SetInvincible(bool value)
    {
        invincible = value;
    }

    public void OnHeal()
    {
        // Refilling first lets the zero-damage hit pass the death guard and broadcast a full bar,
        // unless invincible is set.
        actHp = maxHp;
        OnHit(0);
    }

    public void OnHit(int damage)
    {

        if (!initialzied)
            return;

        if (invincible)
            return;

        if (actHp <= 0)
            return;

        // Damage may push actHp below zero: with maxHp 10, actHp 3 and damage 5, the bar gets -0.2
        // and death follows.
        actHp -= damage;
        float sendParam = (float)actHp / maxHp;
        BroadcastMessage("OnNewHpPercent", sendParam, SendMessageOptions.DontRequireReceiver);
        if (sendToObject)
        {
            hpBarInstance.BroadcastMessage("OnNewHpPercent", sendParam, SendMessageOptions.DontRequireReceiver);
        }

        if (actHp <= 0)
        {
            // death
            Instantiate(Resources.Load("DeathFx"), transform.position, Quaternion.identity);
            BroadcastMessage("OnDie", SendMessageOptions.DontRequireReceiver);
            if (sendToObject)
            {
                hpBarInstance.BroadcastMessage("OnDie", SendMessageOptions.DontRequireReceiver);
            }

            // The sound starts after a random delay of 0 to 0.1 seconds.
            Invoke("PlayDeathSound", UnityEngine.Random.Range(0f, 0.1f));
        }
    }

    void PlayDeathSound()
    {
        SoundManager.instance.PlayOneShot(deathSound, 1.0f);
    }
}
