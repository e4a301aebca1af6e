/*
 * Spawns or respawns the player starfighter at this entity's position when a configured flag
 * condition fires, and registers the vessel and bullet prefabs with the object pool.
 */
using UnityEngine;

public class StarfighterVesselRespawnEntity : Entity
{

	private FlagCondition activateEvent;

	protected override void Awake()
	{
		base.Awake();
		alwaysAlive = true;
	}

	void Start()
	{
		// The flag and count come from entity parameters. The subscription is undone in OnDestroy.
		activateEvent = new FlagCondition(GetParameterInt("activateEventFlag"), GetParameterInt("activateEventCount"));
		activateEvent.Callback += new System.Action(OnActivateEvent);
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		if (activateEvent != null)
		{
			activateEvent.Callback -= new System.Action(OnActivateEvent);
			activateEvent.Dispose();
			activateEvent = null;
		}
	}

	void OnActivateEvent()
	{
		// An existing starfighter vessel is reused. Only when there is none is one taken from the
		// pool, initialized and registered as the world vessel.
		StarfighterVesselEntity spawnVessel = World.vessel as StarfighterVesselEntity;
		if (spawnVessel == null)
		{
			spawnVessel = ObjectPool.instance.GetObjectForType<StarfighterVesselEntity>();
			spawnVessel.PostInit();
			World.vessel = spawnVessel;
		}
		spawnVessel.IsLookingForShield = true;
		spawnVessel.transform.parent = transform.parent;
		spawnVessel.Spawn(transform.position);
	}

	public override void InitParametersInEditor()
	{
		base.InitParametersInEditor();
		// Registers one vessel and 14 pooled bullets.
		ObjectPool.AddAsset<StarfighterVesselEntity>("Assets/Prefabs/Entities/StarfighterVesselEntity.prefab", 1);
		ObjectPool.AddAsset<StarfighterBulletEntity>("Assets/Prefabs/Entities/StarfighterBulletEntity.prefab", 14);
	}

	public override void InitParametersInRuntime()
	{
		base.InitParametersInRuntime();
	}
}
