using UnityEngine;

/// <summary>
/// The boss that ends the Starfighter mode: the level's one boss (Instance), which the
/// Starfighter's bullets wear down and ramming it does not hurt. Beaten, it ends the mode (OnDie)
/// and leaves the morph the Starfighter fades in over it (CreateEndMorph).
/// </summary>
public class ShooterBoss : Enemy
{
	public static ShooterBoss Instance { get; private set; }

	/// <summary>
	/// What CreateEndMorph makes; without it, a plain EndMorph.
	/// </summary>
	public EndMorph EndMorphPrefab;

	protected override void Awake()
	{
		base.Awake();
		Instance = this;
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		if (Instance == this)
		{
			Instance = null;
		}
	}

	/// <summary>
	/// Beaten, the boss raises its dieFlag and is no longer touched; the vessel morphs over it
	/// (Vessel.EndMorph), and a magnet slot laid at the boss pulls the vessel in and raises the
	/// slotted-in flag (97).
	/// </summary>
	protected override void OnDie(RotationAngle r)
	{
		base.OnDie(r);
		collider.enabled = false;
		World.TriggerFlag(dieFlag);
		World.vessel.EndMorph();
		GameObject slot = LevelEP2Runtime.Instatiate("Assets/Prefabs/Entities/MagnetVesselSlotEntity.prefab");
		slot.transform.parent = transform.parent;
		slot.GetComponent<MagnetVesselSlotEntity>().InitWithWorldEndSequence(transform.position);
	}

	/// <summary>
	/// The end morph at the given position, in the boss's layer, fully transparent.
	/// </summary>
	public EndMorph CreateEndMorph(Vector3 pPosition)
	{
		EndMorph morph = EndMorphPrefab != null
			? (EndMorph)Instantiate(EndMorphPrefab)
			: new GameObject("EndMorph").AddComponent<EndMorph>();
		morph.transform.parent = transform.parent;
		morph.transform.position = pPosition;
		morph.endMorphSpriteAlpha = 0f;
		morph.UpdateEndMorphBoss();
		return morph;
	}
}
