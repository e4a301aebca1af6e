/*
 * Shows a coloured shot at its parent's origin: Init sets the colour, plays that colour's
 * animation and shows or hides the light, and Deactivate clears the colour and returns the shot to
 * the ObjectPool.
 */
using UnityEngine;

/// <summary>
/// The coloured shot the vessel carries, with or without its light.
/// </summary>
public class VesselBullet : Entity
{
	public LightEntity lightEntity;
	public int color;

	protected override void Awake()
	{
		base.Awake();
		alwaysAlive = true;
		freezable = false;
	}

	public void Init(int pColor, bool pHasLightEntity)
	{
		color = pColor;
		transform.localPosition = Vector3.zero;
		tk2dAnimatedSprite sprite = GetComponentInChildren<tk2dAnimatedSprite>();
		if (sprite != null)
		{
			sprite.Play("VesselBullet" + Constants.GetColorString(pColor));
		}
		if (lightEntity != null)
		{
			lightEntity.SetVisible(pHasLightEntity);
		}
	}

	public void Deactivate()
	{
		color = 0;
		ObjectPool.instance.PoolObject(this);
	}
}
