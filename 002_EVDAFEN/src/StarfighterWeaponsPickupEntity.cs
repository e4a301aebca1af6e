/*
 * Animates a weapons pickup that drifts toward -z at 0.4 of the active camera's speed while its
 * sprite cycles frames and its twirl layer spins. Init resets the animation after the pickup is
 * taken from the pool.
 */
using UnityEngine;

public class StarfighterWeaponsPickupEntity : Entity
{
    public tk2dSprite TwirlSprite;
    public tk2dSprite Sprite;

    float angle = 0;
    float spriteFrame = 0;

	void Update()
	{
		if(IsPooled)
			return;
		// Angle and frame advance per Update call, not per second.
		angle += 0.03f;
		spriteFrame += 0.5f;
		// Resetting only above 15 shows frames 0–14 for two calls each and frame 15 for one call.
		if(spriteFrame > 15)
		{
			spriteFrame = 0;
		}
        Vector3 move = Vector3.zero;

        StarfighterCamera camera = (StarfighterCamera)World.CameraManager.FindHighestPriorityCamera();
        // Without an active camera the pickup neither moves nor animates.
        if (camera == null)
            return;
        move.z -= camera.Speed * 0.4f * Time.deltaTime * 30;
		transform.position = transform.position + move;
		Sprite.spriteId = Sprite.GetSpriteIdByName("starfighterweapons_pickup/" + (int)spriteFrame);
        TwirlSprite.transform.localRotation = Quaternion.Euler(0, 0, angle * Mathf.Rad2Deg);
	}

	public void Init(Vector3 p)
    {
        transform.position = p;
        TwirlSprite.color = new Color(1, 1, 1, 0.5f);
        TwirlSprite.transform.localScale = new Vector3(0.75f, 1, 0.75f);
        angle = 0;
        spriteFrame = 0;
    }

	public override void RemoveFromWorld()
	{
		ObjectPool.instance.PoolObject(this);
	}
}
