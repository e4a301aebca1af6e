/*
 * Defines the states of the Murty enemy; each returns its successor from UpdateWithDt and applies
 * its setup to the shared MurtyHellicasterEntity in its constructor. Standby waits until the
 * entity is aware of the vessel. PrepareFrenzy stops the spin and waits for it to slow to 0.1
 * before Warning. Warning shows a warning for 60 frames, then Frenzy reverses the spin, plays the
 * entry sound, sets target speed 1 and after 300 frames moves to MurtyDeactivating. Frenzy and
 * PrepareFrenzy switch to dying as soon as the entity is dead.
 */
using prime31;
using UnityEngine;

public class MurtyFrenzy:MurtyState
{
	bool playedEntry = false;
	bool setTargetSpeed = false;

	public MurtyFrenzy(MurtyHellicasterEntity pMurty):base(pMurty)
	{		
		murty.spinVelocityFactor = 1f;
		murty.wantsToGoFrenzy = false;

		// Arms
		murty.armFactor = 1f;		
		murty.reversedSpin = !murty.reversedSpin;
	}
		
	public override StateMachineState UpdateWithDt (float dt)
	{
		if (murty.IsDead)
		{
			return new MurtyDying(murty);
		} 
		
		if (frame >= 5f && !playedEntry)
		{
			playedEntry = true;
			EVDAFEN.Audio.Play ("murty entrysound", murty.SfxEntry, murty.transform.position);
		}
		
		if (frame >= 30f && !setTargetSpeed)
		{
			setTargetSpeed = true;
			murty.targetSpeed = 1f;
		}
		
		if (frame >= 300f)
		{
			return new MurtyDeactivating(murty);
		} 
		
		frame += dt*30f;
		return this;
	}
	
	
}

public class MurtyPrepareFrenzy:MurtyState
{	
	public MurtyPrepareFrenzy(MurtyHellicasterEntity pMurty):base(pMurty)
	{
		murty.spinVelocityFactor = 0f;
	}
		
	public override StateMachineState UpdateWithDt (float dt)
	{		
		if (murty.IsDead)
		{
			return new MurtyDying(murty);
		} 
		
		if (murty.spinVelocity <= 0.1f)
			return new MurtyWarning(murty);
			
		return this;
	}
}


public class MurtyStandby:MurtyState
{

	public MurtyStandby(MurtyHellicasterEntity pMurty):base(pMurty)
	{
		murty.targetSpeed = 0;
		murty.speed = 0;
	}
	
	public override void Exit()
	{
		murty.eyeFactor = 1f;	
	}
		
	public override StateMachineState UpdateWithDt (float dt)
	{
		if (murty.IsAwareOfVessel)
			return new MurtyActivating(murty);
			
		return this;
	}
}

public class MurtyState : EnemyState
{	
	protected MurtyHellicasterEntity murty;
	/// <summary>
	/// Per-state counter in frames at 30 per second, advanced by dt × 30, so 60 is two seconds.
	/// </summary>
	public float frame;
	
	public MurtyState (MurtyHellicasterEntity pMurty) : base (pMurty)
	{
        this.murty = pMurty;
	}	
}

public class MurtyWarning:MurtyState
{
	public MurtyWarning(MurtyHellicasterEntity pMurty):base(pMurty)
	{
		murty.showWarning = true;
	}
		
	public override StateMachineState UpdateWithDt (float dt)
	{
		frame += dt*30f;
		
		if (frame >= 60f)
		{
			return new MurtyFrenzy(murty);
		} 
		
		return this;
	}
}
