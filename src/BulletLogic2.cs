/*
 * At start, turns the Gfx child about z toward velocity's horizontal direction, measured from
 * left.
 */
using UnityEngine;

public class BulletLogic2 : BulletLogic
{
    void Start()
    {
        Vector3 actDir = velocity;
        actDir.y = 0;
        float ang = Vector3.Angle(Vector3.left, actDir);
        if (actDir.z < 0)
        {
            ang = -ang;
        }
        transform.Find("Gfx").rotation = Quaternion.AngleAxis(ang, Vector3.forward);
    }
}
