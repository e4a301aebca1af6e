using UnityEngine;

/// <summary>
/// The craft the player steers. Lives and orbs are shared by every vessel of the game; the level's
/// own vessel starts each level with StartLives. What a level counts (orbs taken, shields and
/// lives lost) is kept here for World to report at the end of the level.
/// </summary>
public class Vessel : Entity
{
	public const int StartLives = 3;

	private static int _livesLeft = StartLives;
	public static int _lifeOrbsCollected;
	protected static int _lifeOrbsCollectedOnThisLevel;
	protected static int _shieldsLostOnThisLevel;
	private static int _livesLostOnThisLevel;

	public GameObject Gfx;
	public GameObject GfxPuck;
	public GameObject GfxShield;
	public GameObject GfxEnergy;
	public AudioClip SfxExtraLife;
	public AudioClip SfxExplode;

	public int startShield = 60;
	public int shield;
	public int currentEnergy;
	protected bool _isFalling;
	protected Vector2 lastFilteredAccelerometerPosition;

	/// <summary>
	/// Every life taken away counts as a life lost on this level.
	/// </summary>
	public static int _lives
	{
		get { return _livesLeft; }
		set
		{
			if (value < _livesLeft)
			{
				_livesLostOnThisLevel += _livesLeft - value;
			}
			_livesLeft = value;
		}
	}

	public static int Lives { get { return _lives; } }

	public static int Orbs { get { return _lifeOrbsCollected; } }

	public int OrbsCollectedOnThisLevel { get { return _lifeOrbsCollectedOnThisLevel; } }

	public int ShieldsLostOnThisLevel { get { return _shieldsLostOnThisLevel; } }

	public int LivesLostOnThisLevel { get { return _livesLostOnThisLevel; } }

	public bool IsFalling { get { return _isFalling; } }

	public virtual bool IsInAir { get { return false; } }

	protected override void Awake()
	{
		base.Awake();
		alwaysAlive = true;
		freezable = false;
	}

	/// <summary>
	/// The vessel placed by the level, or the first one brought into play where the level places
	/// none (the Starfighter's), becomes World.vessel and starts the level's counts.
	/// </summary>
	public override bool PostInit()
	{
		if (base.PostInit())
		{
			return true;
		}
		if (isCreatedFromLevel || World.vessel == null)
		{
			World.vessel = this;
			_livesLeft = StartLives;
			_lifeOrbsCollectedOnThisLevel = 0;
			_shieldsLostOnThisLevel = 0;
			_livesLostOnThisLevel = 0;
		}
		return false;
	}

	/// <summary>
	/// The vessel stays in play when the kept-alive entities are turned off.
	/// </summary>
	public override void DisableAlwaysAliveAndKeepaliveEntities()
	{
	}

	public bool WantsSuperLifeOrbWithMaxLives(int pMaxLives)
	{
		return _lives < pMaxLives;
	}

	/// <summary>
	/// The reward for a watched video: three more lives.
	/// </summary>
	public void GainLives()
	{
		_lives += 3;
		World.hud.UpdateLives();
	}

	public virtual void Reset() { }
	public virtual void EndMorph() { }
	public virtual void DisableMovement() { }
	public virtual void UpdateVesselGfx() { }
	public virtual void ResetDrag() { }
	public virtual void ResetShield() { }
	public virtual void ReceiveDamage(int pDamage) { }
	public virtual void WaypointEnemy(Entity pEnemy) { }
	public virtual void TriggerFall(bool pCrashInWater) { }
	public virtual void TriggerSpike() { }
	public virtual void TriggerRecieveDamage() { }
	public virtual void TriggerDeathCollision() { }
	public virtual void TriggerExtraLife() { }
	public virtual void TriggerJump() { }
	public virtual void TriggerCheckpoint(Vector3 pCheckpoint) { }
	public virtual void TriggerVesselBullet(int pColor, bool pHasLightEntity) { }
	public virtual bool TriggerLifeOrb(Vector3 pPosition) { return false; }
	public virtual bool TriggerEnergy(int pEnergy) { return false; }
	public virtual bool TriggerGiveShield() { return false; }
	public virtual bool TriggerBulletCollision() { return false; }
}

/// <summary>
/// How the vessel looks; the Matrix skin has no shield.
/// </summary>
public enum VesselSkinType
{
	Normal,
	Matrix,
}
