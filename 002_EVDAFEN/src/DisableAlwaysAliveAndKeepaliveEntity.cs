/*
 * When the player enters its trigger, it tells the world to disable always-alive and keepalive
 * entities.
 */
using UnityEngine;

public class DisableAlwaysAliveAndKeepaliveEntity : Entity
{
    protected override void Awake()
    {
        keepalive = true;
    }

    void OnTriggerEnter(Collider collider)
    {
        if (collider.CompareTag("Player"))
        {
            World.DisableAlwaysAliveAndKeepaliveEntities();
        }
    }

}
