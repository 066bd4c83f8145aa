/*
 * Forwards each trigger entry up the hierarchy as OnObjectHitMelee with the entering object.
 */
using UnityEngine;

public class MeleeHitMessanger : MonoBehaviour
{
    private void OnTriggerEnter(Collider other)
    {
        SendMessageUpwards("OnObjectHitMelee", other.gameObject);
    }
}
