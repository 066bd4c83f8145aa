using UnityEngine;

/// <summary>
/// The skull boss's splash shot: flies to endPos, where its Explosion child hits every target in range.
/// </summary>
public class SkullBulletLogic : MonoBehaviour
{
    public string targetTag;
    public int damage;
    public Vector3 startPos;
    public Vector3 endPos;
    public float range;
    public float speed;

    bool exploded;

    void FixedUpdate()
    {
        if (exploded)
        {
            // The explosion had one physics step to reach its targets.
            Destroy(gameObject);
            return;
        }

        Vector3 delta = endPos - transform.position;
        float step = speed * Time.fixedDeltaTime;
        if (delta.magnitude > step)
        {
            transform.position += delta.normalized * step;
            return;
        }

        transform.position = endPos;
        exploded = true;
        Transform explosion = transform.Find("Explosion");
        explosion.GetComponent<CapsuleCollider>().radius = range;
        explosion.gameObject.SetActive(true);
    }

    void ExplosionReached(GameObject go)
    {
        if (go.tag.Contains(targetTag))
        {
            go.BroadcastMessage("OnHit", damage);
        }
    }
}
