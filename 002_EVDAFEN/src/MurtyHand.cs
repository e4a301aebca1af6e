/*
 * Eases its blade factor toward BladeFactor, closing 10 × deltaTime of the gap each frame, and
 * uses it as the z scale of both blade and spike; its death state is also passed to both.
 */
using UnityEngine;

public class MurtyHand : MurtyPart
{
	public float ExtendedFactor;
	public bool ReversedDirection;
	public float BladeFactor;
	public tk2dSprite outerBody;
	public MurtyBlade blade;
	public MurtySpike spike;
	
	protected bool invertY;
	protected float currentBladeFactor;
	
	void Update()
	{
		currentBladeFactor += (BladeFactor-currentBladeFactor)*10f*Time.deltaTime;
		blade.transform.localScale = new Vector3(1, 1, currentBladeFactor);
		spike.transform.localScale = new Vector3(1, 1, currentBladeFactor);
	}
	
	void SetReversedDirection(bool r)
	{
		blade.ReversedDirection = r;
	}

	public override void SetIsDead (bool dead)
	{
		base.SetIsDead (dead);
		blade.isDead = dead;
		spike.isDead = dead;
	}
}
