/*
 * Reads the color parameter, sets the rigidbody's drag and picks the child sprite named after the
 * color, in both editor and runtime setup.
 */
using UnityEngine;

public class ElectroPuckEntity : Entity 
{
	public int color;
	
	public override void InitParametersInEditor()
	{
		base.InitParametersInEditor();
		this.InitParameters();
	}
	
	public override void InitParametersInRuntime()
	{
		base.InitParametersInRuntime();
		this.InitParameters();
	}
	
	protected void InitParameters()
	{
		color = this.GetParameterInt("color");
		
		
		rigidbody.drag = 2.5f;
		
		tk2dBaseSprite s = GetComponentInChildren<tk2dBaseSprite>();
		// For example, color 2 selects the sprite "electropuck/2".
		s.spriteId = s.GetSpriteIdByName("electropuck/" + color);
	}
}
