using UnityEngine;

/// <summary>
/// A shot an enemy of the Starfighter mode fires: it flies straight at its speed (units per 30 Hz
/// frame) and goes back to the ObjectPool once off screen. It has no health, so bullets do not stop
/// it; the Starfighter takes the hit and destroys it.
/// </summary>
public class ShooterEnemyBulletEntity : Enemy
{
	public float speed = 6f;

	private Vector3 direction;

	protected override void Awake()
	{
		base.Awake();
		freezable = false;
	}

	public void Fire(Vector3 pPosition, float pAngle)
	{
		transform.position = pPosition;
		direction = new Vector3(Mathf.Cos(pAngle), 0f, Mathf.Sin(pAngle));
	}

	public override void Update()
	{
		if (IsPooled)
		{
			return;
		}
		base.Update();
		transform.position += direction * (speed * Time.deltaTime * 30f);
		if (World.cameraFollow != null && !World.EntityWithinScreen(this))
		{
			RemoveFromWorld();
		}
	}

	public override void RemoveFromWorld()
	{
		ObjectPool.instance.PoolObject(this);
	}
}
