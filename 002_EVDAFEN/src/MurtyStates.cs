using UnityEngine;

/// <summary>
/// Waking up, frame by frame at 30 per second: the ring starts to turn and the boss to move, the
/// windup clicks run; at frame 15 the arms come out and start to hurt, at frame 45 the blades fold
/// out, and at frame 90 it prepares its frenzy.
/// </summary>
public class MurtyActivating : MurtyState
{
	bool armsOut = false;
	bool bladesOut = false;

	public MurtyActivating(MurtyHellicasterEntity pMurty) : base(pMurty)
	{
		murty.spinVelocityFactor = 0.3f;
		murty.targetSpeed = 0.8f;
		murty.eyeFactor = 1f;
		EVDAFEN.Audio.Play("murty activating", murty.SfxActivating, murty.transform.position);
		murty.Invoke("PlayClickSound", 0f);
	}

	/// <summary>
	/// The windup clicks end with the state.
	/// </summary>
	public override void Exit()
	{
		murty.CancelInvoke("PlayClickSound");
	}

	public override StateMachineState UpdateWithDt(float dt)
	{
		if (murty.IsDead)
		{
			return new MurtyDying(murty);
		}

		if (frame >= 15f && !armsOut)
		{
			armsOut = true;
			murty.armFactor = 1f;
			murty.SetCollisionGivesDamage(true);
			EVDAFEN.Audio.Play("murty armout", murty.SfxArmOut, murty.transform.position);
		}

		if (frame >= 45f && !bladesOut)
		{
			bladesOut = true;
			murty.bladeFactor = 1f;
			EVDAFEN.Audio.Play("murty bladefoldout", murty.SfxBladeFoldOutSound, murty.transform.position);
		}

		if (frame >= 90f)
		{
			murty.wantsToGoFrenzy = true;
			return new MurtyPrepareFrenzy(murty);
		}

		frame += dt * 30f;
		return this;
	}
}

/// <summary>
/// Calming down after a frenzy: the warning lights go out, the blades fold in, the arms come half
/// in, the ring slows and the eye dims; after frame 90 (three seconds) it activates again.
/// </summary>
public class MurtyDeactivating : MurtyState
{
	public MurtyDeactivating(MurtyHellicasterEntity pMurty) : base(pMurty)
	{
		murty.showWarning = false;
		murty.spinVelocityFactor = 0.3f;
		murty.targetSpeed = 0.8f;
		murty.armFactor = 0.5f;
		murty.bladeFactor = 0f;
		murty.eyeFactor = 0.5f;
		EVDAFEN.Audio.Play("murty end", murty.SfxEnd, murty.transform.position);
	}

	public override StateMachineState UpdateWithDt(float dt)
	{
		if (murty.IsDead)
		{
			return new MurtyDying(murty);
		}

		if (frame >= 90f)
		{
			return new MurtyActivating(murty);
		}

		frame += dt * 30f;
		return this;
	}
}

/// <summary>
/// Breaking down once health is gone: everything stops and folds in, explosions go off around
/// the body every 5 frames with a camera shake every 15 (flag 100); at frame 60 the inverted
/// shockwave, at frame 75 the dead look (flags 102 and 101) and the boss's dieFlag. It stays in
/// this state.
/// </summary>
public class MurtyDying : MurtyState
{
	float nextExplosion = 0f;
	bool preparedDeadLook = false;
	bool dead = false;

	public MurtyDying(MurtyHellicasterEntity pMurty) : base(pMurty)
	{
		murty.spinVelocityFactor = 0f;
		murty.targetSpeed = 0f;
		murty.armFactor = 0f;
		murty.bladeFactor = 0f;
		murty.showWarning = false;
		murty.wantsToGoFrenzy = false;
		murty.CancelInvoke("PlayClickSound");
		murty.SetCollisionGivesDamage(false);
	}

	public override StateMachineState UpdateWithDt(float dt)
	{
		if (dead)
		{
			return this;
		}

		if (frame >= nextExplosion && frame < 60f)
		{
			murty.SpawnRandomExplosion();
			if ((int)nextExplosion % 15 == 0)
			{
				World.TriggerFlag(Constants.FLAG_CAMERA_SHAKE);
			}
			nextExplosion += 5f;
		}

		if (frame >= 60f && !preparedDeadLook)
		{
			preparedDeadLook = true;
			murty.PrepareDeadLook();
		}

		if (frame >= 75f)
		{
			dead = true;
			murty.SwitchToDeadLook();
			World.TriggerFlag(murty.dieFlag);
		}

		frame += dt * 30f;
		return this;
	}
}
