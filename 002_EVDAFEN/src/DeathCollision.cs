/*
 * Calls the vessel's death trigger on every physics step in which this collider stays in contact
 * with a Player-tagged object.
 */
using UnityEngine;

public class DeathCollision : MonoBehaviour
{
    private void OnCollisionStay(Collision collisionInfo)
    {
        GameObject other_root = collisionInfo.gameObject;
        if (!other_root.CompareTag("Player"))
        {
            return;
        }

        World.vessel.TriggerDeathCollision();
    }
}
