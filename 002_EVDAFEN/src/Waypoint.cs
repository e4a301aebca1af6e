using UnityEngine;

/// <summary>
/// An arrow at the screen's edge pointing at an enemy off screen.
/// </summary>
public class Waypoint : Entity
{
	protected override void Awake()
	{
		base.Awake();
		alwaysAlive = true;
		freezable = false;
	}

	public void SetAlpha(float pAlpha)
	{
		tk2dBaseSprite sprite = GetComponentInChildren<tk2dBaseSprite>();
		if (sprite != null)
		{
			Color color = sprite.color;
			color.a = pAlpha;
			sprite.color = color;
		}
	}
}
