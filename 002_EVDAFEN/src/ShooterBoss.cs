using UnityEngine;

/// <summary>
/// The boss that ends the Starfighter mode. Only what others ask of it is here: the level's one
/// boss (Instance) and the morph it leaves for the Starfighter at the end (CreateEndMorph); its
/// fight belongs to the Starfighter mode. The Starfighter ramming it does not hurt it.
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
