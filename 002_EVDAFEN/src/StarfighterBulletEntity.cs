/*
 * Moves a pooled player bullet across the XZ plane each frame and returns it to the pool once it
 * leaves the screen. SetDirection must be called after the bullet is taken from the pool, because
 * it sets both the heading and the sprite rotation.
 */
using UnityEngine;

public class StarfighterBulletEntity : Entity
{
    Vector2 dir = new Vector2();
    public void SetDirection(Vector2 pDir)
    {
        dir = pDir;
        // The 2D y component is negated before it becomes the world z axis. For example, a vessel
        // direction of (0,-1) is stored as (0,1), so the bullet moves toward +z.
        dir.y = -dir.y;
        Vector3 dir3 = new Vector3(dir.x, 0, dir.y);
        transform.localRotation = Quaternion.Euler(0, -(EVDAFEN.Math.CreateRotationFromDirection(dir3) * Mathf.Rad2Deg) - 90, 0);
    }
    void Update()
    {
        if (IsPooled) return;
        Vector3 newPos = transform.position;
        // The step is 20 units per 1/30 s, which is 600 units a second scaled by the direction. At
        // deltaTime 1/30 and dir (0,1), z grows by 20.
        newPos.x += 20 * dir.x * Time.deltaTime * 30;
        newPos.z += 20 * dir.y * Time.deltaTime * 30;
        transform.position = newPos;
        if (!World.EntityWithinScreen(this))
        {
            ReturnToPool();
        }
    }
    public override void RemoveFromWorld()
    {
        ReturnToPool();
    }
    void ReturnToPool()
    {
        ObjectPool.instance.PoolObject(this);
    }
}
