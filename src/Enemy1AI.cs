/*
 * Extends the base enemy AI with a trail. Each time the enemy has moved more than gooTrailDistance
 * since the last drop, it spawns a goo prefab there.
 */
using UnityEngine;

public class Enemy1AI : BasicEnemyAI
{
    public float gooTrailDistance;
    public GameObject goo;

    Vector3 lastGooPosition;

    protected override void Start()
    {
        base.Start();
        lastGooPosition = transform.position;
    }

    protected override void FixedUpdate()
    {
        base.FixedUpdate();

        // spawn goo?
        if ((transform.position - lastGooPosition).magnitude > gooTrailDistance)
        {
            lastGooPosition = transform.position;
            Vector3 pos = lastGooPosition;
            // Goo sits just above the ground, whatever the enemy's height.
            pos.y = 0.1f;
            Instantiate(goo, pos, Quaternion.identity);
        }
    }
}
