/*
 * A bullet that passes through targets: each object whose tag contains targetTag gets OnHit once,
 * tracked in objectsHit, and hits never destroy the bullet.
 */
using System.Collections.Generic;
using UnityEngine;

public class PierceBulletLogic : BulletLogic2
{
    HashSet<GameObject> objectsHit = new HashSet<GameObject>();

    private void OnTriggerEnter(Collider other)
    {
        if (other.tag.Contains(targetTag) && !objectsHit.Contains(other.gameObject))
        {
            other.BroadcastMessage("OnHit", damage);
            objectsHit.Add(other.gameObject);
        }
    }
}
