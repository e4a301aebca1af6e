/*
 * A spinning hazard: the animated layer rotates about the up axis every frame, three times faster
 * for any non-zero type. Its collider and sprite set are configured from parameters.
 */
using EVDAFEN;
using UnityEngine;
public class TheMerdinatorEntity : AnimatedEntity
{
	public tk2dSprite Base;
	public tk2dSprite AnimatedGfx;
	private float rotationSpeed;

	protected override tk2dSprite Sprite
	{
		get
		{
			return AnimatedGfx;
		}
	}

	private void Start()
	{
		// rotationSpeed is in radians per second: 108° for type 0, or 324° otherwise.
		rotationSpeed = 108f * Mathf.Deg2Rad * ((GetParameterInt("type") != 0) ? 3f : 1f);
	}

	public override void Update()
	{
		base.Update();
		AnimatedGfx.transform.RotateAround(Vector3.up, rotationSpeed * Time.deltaTime);
	}

	public override void InitParametersInEditor()
	{
		// The size and damage parameters are set before the base init reads them.
		SetParameter("width", "60");
		SetParameter("height", "60");
		SetParameter("givesDamage", "1");
		shapeType = typeof(CapsuleCollider);
		base.InitParametersInEditor();
		if (GetParameterInt("type") == 0)
		{
			Base.spriteId = Base.GetSpriteIdByName("themerdinator/1");
			AnimatedGfx.spriteId = AnimatedGfx.GetSpriteIdByName("themerdinator/0");
		}
		else
		{
			Base.spriteId = Base.GetSpriteIdByName("themerdinator_desert/1");
			AnimatedGfx.spriteId = AnimatedGfx.GetSpriteIdByName("themerdinator_desert/0");
		}
	}

	public override void InitParametersInRuntime()
	{
		// Runtime setup repeats the editor setup, so the collider and sprites come from the
		// parameters.
		InitParametersInEditor();
	}
}
