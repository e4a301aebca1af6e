using UnityEngine;

/// <summary>
/// Something that fights the vessel and can be destroyed. Health starts at maxHealth (the
/// "maxHealth" parameter) unless the subclass sets it; an enemy at 0 health takes no damage. A hit
/// takes health, stuns the enemy for stunTime and makes it invincible for invincibleTimerMax; at
/// zero health it dies, and is removed from the world unless removeFromWorldOnDeath is off. A
/// collider tagged "Bullet" touching it is a hit of 1. An enemy that is given a state machine
/// (state) is run by a StateMachineBehaviour.
/// </summary>
public class Enemy : Entity
{
	public const float DefaultInvincibleTime = 0.5f;

	public int maxHealth;
	/// <summary>
	/// The ProjectileColor of the shots that hurt it (HomingTurretBullet hurts red ones only); the
	/// "color" parameter names it ("red", "blue", "green").
	/// </summary>
	public int color;
	/// <summary>
	/// The flag a subclass raises when it dies; the "dieFlag" parameter sets it.
	/// </summary>
	public int dieFlag;
	public bool removeFromWorldOnDeath = true;
	/// <summary>
	/// Shows a waypoint arrow on the vessel while the enemy is off screen.
	/// </summary>
	public bool enableWaypoints;
	public float stunTime;
	public float invincibleTimerMax = DefaultInvincibleTime;

	protected bool isDead;
	protected float stunTimer;
	protected float invincibleTimer;

	private int _health;
	private StateMachine _state;

	public int Health
	{
		get { return _health; }
		set
		{
			if (_health == value)
			{
				return;
			}
			_health = value;
			OnHealthChanged();
		}
	}

	public bool IsDead { get { return isDead; } }

	protected bool isStunned { get { return stunTimer > 0f; } }

	/// <summary>
	/// The vessel is in play and the enemy is within the screen.
	/// </summary>
	public bool IsAwareOfVessel
	{
		get { return World.vessel != null && World.cameraFollow != null && World.EntityWithinScreen(this); }
	}

	/// <summary>
	/// Setting a machine gives the enemy a StateMachineBehaviour that updates it every frame.
	/// </summary>
	public StateMachine state
	{
		get { return _state; }
		set
		{
			_state = value;
			if (_state != null)
			{
				StateMachineBehaviour runner = gameObject.GetOrAddComponent<StateMachineBehaviour>();
				runner.Host = this;
			}
		}
	}

	public override void InitParametersInEditor()
	{
		base.InitParametersInEditor();
		color = Constants.GetColorInt(GetParameterString("color"));
	}

	public override void InitParametersInRuntime()
	{
		base.InitParametersInRuntime();
		color = Constants.GetColorInt(GetParameterString("color"));
	}

	protected virtual void Start()
	{
		Health = maxHealth;
		isDead = false;
		stunTimer = 0f;
		invincibleTimer = 0f;
	}

	public virtual void Update()
	{
		if (stunTimer > 0f)
		{
			stunTimer -= Time.deltaTime;
		}
		if (invincibleTimer > 0f)
		{
			invincibleTimer -= Time.deltaTime;
		}
		if (enableWaypoints && !isDead && World.vessel != null && World.cameraFollow != null && !World.EntityWithinScreen(this))
		{
			World.vessel.WaypointEnemy(this);
		}
	}

	/// <summary>
	/// Ignored while dead, invincible or without health. The angle is the direction the hit came
	/// from, which the debris flies along.
	/// </summary>
	public virtual void ReceiveDamage(int damage, RotationAngle impactDirectionRadian)
	{
		if (isDead || invincibleTimer > 0f || Health <= 0)
		{
			return;
		}
		Health = Mathf.Max(Health - damage, 0);
		if (Health == 0)
		{
			Die(impactDirectionRadian);
		}
		else
		{
			OnDamage(impactDirectionRadian);
		}
	}

	private void Die(RotationAngle angle)
	{
		isDead = true;
		stunTimer = 0f;
		OnDie(angle);
		if (removeFromWorldOnDeath)
		{
			RemoveFromWorld();
		}
	}

	/// <summary>
	/// A hit that left health: stun, invincibility and a few pieces of debris.
	/// </summary>
	protected virtual void OnDamage(RotationAngle angle)
	{
		stunTimer = stunTime;
		invincibleTimer = invincibleTimerMax;
		SpawnDebrisParticles(angle);
	}

	protected virtual void OnDie(RotationAngle r)
	{
		SpawnDebrisParticles(r);
	}

	protected virtual void OnHealthChanged()
	{
	}

	/// <summary>
	/// A hit by a bullet: the hit comes from the bullet's side.
	/// </summary>
	protected virtual void OnBulletHit(Collider bullet)
	{
		ReceiveDamage(1, new RotationAngle(EVDAFEN.Math.AngleFromPositions(transform.position, bullet.transform.position)));
	}

	void OnTriggerEnter(Collider other)
	{
		if (other.CompareTag(Constants.TagBullet) && !IsPooled)
		{
			OnBulletHit(other);
		}
	}

	/// <summary>
	/// Debris thrown out around the direction of a hit.
	/// </summary>
	public void SpawnDebrisParticles(RotationAngle angle)
	{
		for (int i = 0; i < 5; i++)
		{
			SpawnDebrisParticle(1f, new RotationAngle(angle.Radians + (Random.value - 0.5f) * Mathf.PI / 2f));
		}
	}

	/// <summary>
	/// One piece of debris flying off in a random direction.
	/// </summary>
	public void SpawnDebrisParticle(float size)
	{
		SpawnDebrisParticle(size, RotationAngle.Random());
	}

	private void SpawnDebrisParticle(float size, RotationAngle direction)
	{
		Particle particle = ObjectPool.instance.GetObjectForType<Particle>();
		if (particle == null)
		{
			return;
		}
		Vector3 position = transform.position + direction.ToVector3() * (Random.value * 10f + 20f);
		particle.Play("_debris" + Random.Range(1, 4), position, size + Random.value * 0.5f, Random.value * 200f + 100f, true, direction);
	}
}
