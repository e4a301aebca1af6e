using UnityEngine;

/// <summary>
/// What the Starfighter turns into over the boss at the end of its mode: a sprite the vessel fades
/// in (endMorphSpriteAlpha, from 0 to 1) while it counts frames (currFrame, 30 a second), and that
/// the vessel is slotted into once (endMorphSlottedIn).
/// </summary>
public class EndMorph : Entity
{
	public tk2dSprite sprite;
	public bool endMorphSlottedIn;
	public float endMorphSpriteAlpha;
	public float currFrame;

	protected override void Awake()
	{
		base.Awake();
		alwaysAlive = true;
		freezable = false;
	}

	/// <summary>
	/// Shows the sprite at the alpha reached.
	/// </summary>
	public void UpdateEndMorphBoss()
	{
		if (sprite == null)
		{
			sprite = GetComponentInChildren<tk2dSprite>();
		}
		if (sprite != null)
		{
			sprite.color = new Color(1f, 1f, 1f, Mathf.Clamp01(endMorphSpriteAlpha));
		}
	}
}
