/*
 * A base-AI enemy that counts hits from the start and has its melee collider on at once. When its
 * melee touches a Player-tagged object while not dying, it damages that object and broadcasts
 * OnDie on itself.
 */
using UnityEngine;

public class OwlLogic : BasicEnemyAI
{
    float dyingTime = 0.25f;
    float actAnimTime = 0.25f;
    float targetDieY = -1.5f;

    protected override void Start()
    {
        base.Start();

        GetComponent<HealthHandler>().Spawned();
        meleeCollider.enabled = true;
    }

    public override void OnObjectHitMelee(GameObject go)
    {
        if(go.tag.Contains("Player") && !isDying)
        {
            go.BroadcastMessage("OnHit", damage);
            BroadcastMessage("OnDie");
            SoundManager.instance.PlayOneShot(meleeHitSound, 0.5f);
        }
    }
}
