/*
 * Water version of the abyss check: on a fall it sets AbyssPositionZ to 94 below this object's
 * world y and calls TriggerFall with true.
 */
using UnityEngine;

public class WaterCollision : AbyssCollision
{
    public override void TriggerFall()
    {
        (World.vessel as StandardVessel).AbyssPositionZ = transform.position.y - 94;
        World.vessel.TriggerFall(true);
    }
}
