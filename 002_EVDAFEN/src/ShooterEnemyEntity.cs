using UnityEngine;

/// <summary>
/// An enemy of the Starfighter mode, sent in by a wave and handed out by the ObjectPool. Init puts
/// it at its start heading along its angle (radians, 0 along +x and π/2 along +z); the wave's
/// enemies come in one after another, EntryDelay frames (30 a second) apart by their index. Each
/// descends onto the play plane (currDecent, its scale, grows from 0 to 1 over DescentFrames), then
/// flies along its heading at speed, turning by turnSpeed, both per 30 Hz frame; on screen, it fires
/// a ShooterEnemyBulletEntity at the ship every reloadTime seconds (none at 0). PostInit gives it
/// its full health; bullets use themselves up on it, and when the Starfighter is hit (flag
/// FLAG_STARFIGHTER_DAMAGE_ALL_ENEMIES) every enemy takes a hit. Dead, or gone from the screen it
/// flew on, it leaves the world.
/// </summary>
public class ShooterEnemyEntity : Enemy
{
	public const float EntryDelay = 10f;
	public const float DescentFrames = 15f;

	public float speed = 4f;
	public float turnSpeed;
	public float reloadTime;

	protected float angle;
	protected float currDecent;
	protected int index;
	protected float frame;
	protected bool hasRunPostInit;
	private float reloadFrame;

	private bool hasBeenOnScreen;
	private FlagConditionChanged damageAllEnemies;

	protected override void Awake()
	{
		base.Awake();
		freezable = false;
		damageAllEnemies = new FlagConditionChanged(Constants.FLAG_STARFIGHTER_DAMAGE_ALL_ENEMIES);
		damageAllEnemies.Callback += OnDamageAllEnemies;
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		if (damageAllEnemies != null)
		{
			damageAllEnemies.Callback -= OnDamageAllEnemies;
			damageAllEnemies.Dispose();
			damageAllEnemies = null;
		}
	}

	public virtual void Init(Vector3 p, float angle, int pIndex)
	{
		transform.position = p;
		this.angle = angle;
		index = pIndex;
		frame = -pIndex * EntryDelay;
		currDecent = 0f;
		transform.localScale = new Vector3(0f, 1f, 0f);
		reloadFrame = 0f;
		hasBeenOnScreen = false;
		isDead = false;
		stunTimer = 0f;
		invincibleTimer = 0f;
	}

	/// <summary>
	/// Runs once after Init: the enemy gets its full health.
	/// </summary>
	public override bool PostInit()
	{
		if (hasRunPostInit)
		{
			return true;
		}
		hasRunPostInit = true;
		base.PostInit();
		isDead = false;
		Health = maxHealth;
		return false;
	}

	public override void Update()
	{
		if (IsPooled)
		{
			return;
		}
		base.Update();
		if (isDead)
		{
			return;
		}
		frame += Time.deltaTime * 30f;
		if (frame < 0f)
		{
			return;
		}
		currDecent = Mathf.Min(1f, frame / DescentFrames);
		angle += turnSpeed * Time.deltaTime * 30f;
		transform.position += new Vector3(Mathf.Cos(angle), 0f, Mathf.Sin(angle)) * (speed * Time.deltaTime * 30f);

		bool onScreen = World.cameraFollow != null && World.EntityWithinScreen(this);
		if (onScreen)
		{
			hasBeenOnScreen = true;
			UpdateFire();
		}
		else if (hasBeenOnScreen)
		{
			RemoveFromWorld();
		}
	}

	private void UpdateFire()
	{
		if (reloadTime <= 0f || World.vessel == null)
		{
			return;
		}
		reloadFrame += Time.deltaTime * 30f;
		if (reloadFrame < reloadTime * 30f)
		{
			return;
		}
		reloadFrame = 0f;
		ShooterEnemyBulletEntity shot = ObjectPool.instance.GetObjectForType<ShooterEnemyBulletEntity>();
		shot.transform.parent = transform.parent;
		shot.Fire(transform.position, EVDAFEN.Math.AngleFromPositions(World.vessel.transform.position, transform.position));
		shot.PostInit();
	}

	protected override void OnBulletHit(Collider bullet)
	{
		if (frame < 0f)
		{
			return;
		}
		base.OnBulletHit(bullet);
		Entity shot = bullet.GetComponent<Entity>();
		if (shot != null && !(shot is Vessel))
		{
			shot.RemoveFromWorld();
		}
	}

	protected override void OnDie(RotationAngle r)
	{
		base.OnDie(r);
		ObjectPool.instance.GetObjectForType<Particle>().Play("_explosion", transform.position, 1.5f);
	}

	private void OnDamageAllEnemies()
	{
		if (!IsPooled && !isDead && frame >= 0f)
		{
			ReceiveDamage(1, new RotationAngle(0f));
		}
	}
}
