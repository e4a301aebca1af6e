using UnityEngine;

/// <summary>
/// Brings the vessel into play where it was put: after the spawn effect the vessel spawns with its
/// skin and can move, and the spawn's flag is triggered.
/// </summary>
public abstract class VesselSpawnEntity : Entity
{
	public const float Duration = 1f;

	protected VesselSkinType _skinType;
	protected bool _respawn;
	private int _flag;
	private float _time;
	private bool _spawning;

	public void Init(Vector3 pPosition, bool pRespawn, int pFlag, int pScrollInLength, int pScrollTime)
	{
		transform.position = pPosition;
		_respawn = pRespawn;
		_flag = pFlag;
	}

	public void SetSkinType(VesselSkinType pSkinType)
	{
		_skinType = pSkinType;
	}

	public override bool PostInit()
	{
		if (base.PostInit())
		{
			return true;
		}
		_time = 0f;
		_spawning = true;
		return false;
	}

	/// <summary>
	/// pProgress runs from 0 to 1 over the spawn.
	/// </summary>
	protected virtual void Animate(float pProgress)
	{
	}

	protected abstract void ReturnToPool();

	void Update()
	{
		if (!_spawning)
		{
			return;
		}
		_time += Time.deltaTime;
		Animate(Mathf.Clamp01(_time / Duration));
		if (_time < Duration)
		{
			return;
		}
		_spawning = false;
		StandardVessel vessel = World.vessel as StandardVessel;
		if (vessel != null)
		{
			vessel.Spawn(_skinType);
			if (!_respawn)
			{
				vessel.DropFromSky();
			}
			vessel.EnableMovement();
		}
		World.TriggerFlag(_flag);
		ReturnToPool();
	}
}

public class VesselNormalSpawnEntity : VesselSpawnEntity
{
	protected override void ReturnToPool()
	{
		ObjectPool.instance.PoolObject(this);
	}
}

/// <summary>
/// The Matrix spawn: the vessel's sprite grows, turns and fades in.
/// </summary>
public class VesselMatrixSpawnEntity : VesselSpawnEntity
{
	public GameObject GfxSprite;
	private VesselMatrixSpawnEntityAnimation _animation;

	protected override void Animate(float pProgress)
	{
		if (GfxSprite == null)
		{
			return;
		}
		if (_animation == null)
		{
			_animation = new VesselMatrixSpawnEntityAnimation(0f, 1f, 180f, 0f, 0f, 1f, GfxSprite);
		}
		_animation.Update(pProgress);
	}

	protected override void ReturnToPool()
	{
		ObjectPool.instance.PoolObject(this);
	}
}

/// <summary>
/// Takes the vessel out of play: it is hidden at once, and the done flag is triggered when the
/// effect ends.
/// </summary>
public abstract class VesselDespawnEntity : Entity
{
	public const float Duration = 1f;

	private float _time;
	private bool _despawning;

	public override bool PostInit()
	{
		if (base.PostInit())
		{
			return true;
		}
		StandardVessel vessel = World.vessel as StandardVessel;
		if (vessel != null)
		{
			vessel.Despawn();
		}
		_time = 0f;
		_despawning = true;
		return false;
	}

	protected abstract void ReturnToPool();

	void Update()
	{
		if (!_despawning)
		{
			return;
		}
		_time += Time.deltaTime;
		if (_time < Duration)
		{
			return;
		}
		_despawning = false;
		World.TriggerFlag(GetParameterInt("doneFlag"));
		ReturnToPool();
	}
}

public class VesselMatrixDespawnEntity : VesselDespawnEntity
{
	public void Init(Vector3 pPosition, int pDoneFlag)
	{
		transform.position = pPosition;
		SetParameter("doneFlag", pDoneFlag.ToString());
	}

	protected override void ReturnToPool()
	{
		ObjectPool.instance.PoolObject(this);
	}
}

public class VesselFadeoutDespawnEntity : VesselDespawnEntity
{
	protected override void ReturnToPool()
	{
		ObjectPool.instance.PoolObject(this);
	}
}
