/*
 * Forwards each trigger entry up the hierarchy as ExplosionReached with the entering object.
 */
using UnityEngine;

public class ExplosionMessenger : MonoBehaviour
{
    private void OnTriggerEnter(Collider other)
    {
        SendMessageUpwards("ExplosionReached", other.gameObject);
    }
}
