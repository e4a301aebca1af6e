/*
 * Eases its factor toward HandDistanceFactor, closing 25 × deltaTime of the gap each frame, and
 * places the hand that factor times 60 units along local -x.
 */
using UnityEngine;

public class MurtyArm : MurtyPart
{
	public float HandDistanceFactor;
	public float BladeFactor;
	public MurtyHand Hand;
	public tk2dSprite innerBody;
	float currentHandDistanceFactor;
	
	void Update ()
	{
		float diff = HandDistanceFactor - currentHandDistanceFactor;
		currentHandDistanceFactor += diff * 25f * Time.deltaTime;
		Vector2 ext = new Vector2();
		ext.x = currentHandDistanceFactor * 60;
		ext.y = 0;
		Hand.SetLocalPos(-ext);
	}

	public override void SetIsDead (bool dead)
	{
		base.SetIsDead (dead);
		Hand.isDead = dead;
	}
}
