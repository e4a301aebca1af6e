/*
 * Drives a boss enemy that turns toward the vessel, slides after it and spins a ring of arms. The
 * arm reach and blade length follow armFactor and bladeFactor. Behaviour starts in a MurtyStandby
 * state machine. Each frame, Update and LateUpdate ease the spin, eye, spikes and arms toward the
 * public factors and flags. Health picks the body sprite, death switches arm and body damage off,
 * and SwitchToDeadLook turns it into a frozen wreck.
 */
using System;
using UnityEngine;
using Vector2 = UnityEngine.Vector2;

public class MurtyHellicasterEntity : Enemy
{
	/// <summary>
	/// Caps each frame's turn step at 2π/100 rad before UpdateNormalMovement scales it by deltaTime
	/// × 30.
	/// </summary>
	const float maxRotationAdjustment = 2*Mathf.PI/100;
	
	public float armFactor;
	public float bladeFactor;
	public MurtyArmAttachment rightArmAttachment;
	public MurtyArm rightArm;
	public MurtyArmAttachment leftArmAttachment;
	public MurtyArm leftArm;
	public float spinVelocityFactor;
	
	public AudioClip SfxWarning;
	public AudioClip SfxActivating;
	public AudioClip SfxArmOut;
	public AudioClip SfxSwing1;
	public AudioClip SfxWindup1;
	public AudioClip SfxWindup2;
	public AudioClip SfxEnd;
	public AudioClip SfxEntry;
	public AudioClip SfxBladeFoldOutSound;

	public float spinVelocity;
	public float eyeFactor;
	public float speed;
	public float targetSpeed;
	public bool reversedSpin;
	public bool wantsToGoFrenzy;
	public bool showWarning;
	public bool collisionGivesDamage;
	protected bool lightsOn;
	public tk2dSprite body;
	public tk2dSprite eye;
	public tk2dSprite spikesAroundBody;
	public tk2dSprite warningLights;
	public GameObject ring;
	public float eyeIntensity;
	
	protected bool rotateBodySpikes;
	protected float spikesAroundBodyScale;
	protected float warningLightsTimer;
	protected float warningLightsTimeUntilToggle;
	protected bool warningLightsOn;
	protected bool renderDeadLook;
	protected int swingCycle;
	protected int prevSwingCycle;

	Vector3 direction;
	float rotationInRad;

	protected override void Start()
	{
		base.Start();
		Health = maxHealth = 15;
		enableWaypoints = true;
		targetSpeed = 0.8f;
		stunTime = 0.6f;
		state = new StateMachine(new MurtyStandby(this));
		color = (int)ProjectileColor.PowerUp;
		warningLightsTimeUntilToggle = 0.5f;
		removeFromWorldOnDeath = false;
		// Starts harmless: the arms and their hands are marked dead, and body collisions deal no
		// damage.
		SetCollisionGivesDamage(false);
	}
	
	public override void Update()
	{
		base.Update ();
		UpdateNormalMovement();
		UpdateWarningLights();
		
		float maxSpinVelocity = 3f * (float)Math.PI;
		// Spin eases toward spinVelocityFactor × 3π, negated when reversedSpin is set. When the
		// factor is 0, the gap closes ten times faster (3 against 0.3 per second), so stopping is
		// quick and spinning up is slow. For example, with factor 1 at 60 fps from rest, the first
		// frame adds 3π × 0.3 / 60 ≈ 0.047.
		float spinVelocityDestination = spinVelocityFactor*(reversedSpin ? -1 : 1)*maxSpinVelocity;
		float spinVelocityDelta = spinVelocityDestination - spinVelocity;
		spinVelocity += spinVelocityDelta*(spinVelocityFactor == 0 ? 3f : 0.3f)*Time.deltaTime;

		if (ring == null) return; // Got nuked, dead end

		ring.transform.RotateAround(Vector3.down, -(spinVelocity*Time.deltaTime));
		
		
		// Pushes the shared reach and blade factors into both arms every frame; each part eases
		// toward them in its own Update.
		leftArm.HandDistanceFactor = armFactor;
		leftArm.Hand.BladeFactor = bladeFactor;
		leftArm.Hand.ReversedDirection = true;
		rightArm.HandDistanceFactor = armFactor;
		rightArm.Hand.BladeFactor = bladeFactor;
		rightArm.Hand.ReversedDirection = true;
		
		// At zero health the eye fades out; eyeIntensity closes 1 × deltaTime of the gap each
		// frame and becomes the eye's alpha in LateUpdate.
		if (Health == 0) eyeFactor = 0f;
		eyeIntensity += (eyeFactor - eyeIntensity) * Time.deltaTime;
		
		// The body spikes ease toward bladeFactor at 2 × deltaTime per frame; LateUpdate maps 0..1
		// onto a scale of 0.8..1.
		spikesAroundBodyScale += (bladeFactor - spikesAroundBodyScale) * 2f * Time.deltaTime;
	}
	
	/// <summary>
	/// While showWarning is set, flips the lights every warningLightsTimeUntilToggle seconds (0.5 s
	/// from Start) and plays the warning sound on each switch-on, which gives one sound per second.
	/// Clearing showWarning resets the timer and turns the lights off.
	/// </summary>
	public void UpdateWarningLights()
	{
		if (!showWarning)
		{
			warningLightsTimer = 0;
			warningLightsOn = false;
			return;
		}
		warningLightsTimer += Time.deltaTime;
		if (warningLightsTimer < warningLightsTimeUntilToggle) return;
		warningLightsOn = !warningLightsOn;
		warningLightsTimer = 0;
		
		if (warningLightsOn)
		{
			EVDAFEN.Audio.Play("warning", SfxWarning);
		}
	}

	protected override void OnHealthChanged()
	{
		base.OnHealthChanged ();
		// SwitchToDeadLook sets the broken sprite, destroys the ring and then sets renderDeadLook,
		// so this guard keeps that look from being overwritten and keeps the destroyed ring from
		// being read.
		if (renderDeadLook) return;
		// Integer division: Health 15 down to 10 gives index 1 and sprite murty_2, while 9 down to
		// 0 gives murty_3.
		int index = Health / 10;
		body.spriteId = body.GetSpriteIdByName("murty_" + (3-index));
		if (Health == 0)
		{
			tk2dSprite sprite = ring.GetComponent<tk2dSprite>();
			sprite.spriteId = sprite.GetSpriteIdByName("murty_ring1");
		}
	}

	public void LateUpdate()
	{
		// After SwitchToDeadLook, the lights, spikes and eye keep their last state.
		if (renderDeadLook) return;
		warningLights.renderer.enabled = warningLightsOn;
		
		// Only x and z scale: a spike factor of 0 gives 0.8, and 1 gives 1.0.
		float scale = spikesAroundBodyScale * 0.2f + 0.8f;
		spikesAroundBody.transform.localScale = new Vector3(scale, 1, scale);
		eye.color = new Color(1, 1, 1, eyeIntensity);
	}
	
	/// <summary>
	/// Turns the heading toward the vessel by at most 0.6π rad per second. It then eases speed
	/// toward twice targetSpeed and moves by direction × speed × deltaTime × 30. With targetSpeed
	/// 0.8, speed settles at 1.6, which is 48 units per second.
	/// </summary>
	public void UpdateNormalMovement()
	{
		if (World.vessel == null) return;
		
		float angle = EVDAFEN.Math.AngleFromPositions(World.vessel.transform.position, transform.position);
		
		float angleDifference = BattlePuck.SmallestDifference(angle, rotationInRad);
		RotationAngle rotationChange = RotationAngleMin(angleDifference, maxRotationAdjustment);
		rotationInRad -= rotationChange.Radians * Time.deltaTime * 30;
		
		direction = EVDAFEN.Math.AngleToVector3Z(rotationInRad);
		
		float destinationSpeed = targetSpeed*2f;
		
		// A stunned Murty stays in place, and its speed keeps its current value.
		if (isStunned)
		{
			destinationSpeed = 0;
		}
		else
		{
			speed += (destinationSpeed-speed)*Time.deltaTime*5;
			rigidbody.MovePosition(transform.position + direction*speed*Time.deltaTime*30);
		}

		// Extra check against bugs in bouncy collider..?
		rigidbody.velocity = Vector3.zero;
		
		UpdateSwingingSound();
	}

	/// <summary>
	/// Clamps pAngle to ±maxAngle and keeps its sign: with maxAngle 0.0628, -0.5 gives -0.0628 and
	/// 0.03 passes through unchanged.
	/// </summary>
	private RotationAngle RotationAngleMin(float pAngle, float maxAngle)
	{
		if (Mathf.Abs(pAngle) > maxAngle)
			return new RotationAngle(maxAngle*(pAngle < 0 ? -1f : 1f));
		return new RotationAngle(pAngle);
	}

	/// <summary>
	/// Plays the swing clip when the z rotation of this transform crosses into another 180° band,
	/// but only while |spinVelocity| / 8 is at least 0.05, that is above 0.4. eulerAngles.z lies in
	/// 0..360, so a move from 170° to 190° takes swingCycle from 0 to 1 and plays once.
	/// </summary>
	private void UpdateSwingingSound()
	{
		AudioClip desired = null;

		// Too slow to have a sound attached
		float spinSpeed = Mathf.Abs(spinVelocity/8f);
		if(spinSpeed < 0.05)
		{
			desired = null;
		}
		else
		{
			desired = SfxSwing1;
		}

		float currentAngle = Mathf.Abs(transform.localRotation.eulerAngles.z);


		swingCycle = (int)(currentAngle / 180f);
		if(swingCycle != prevSwingCycle && desired != null)
		{
			EVDAFEN.Audio.Play("swing", desired);
			Debug.Log("Play swing "+desired);
		}

		prevSwingCycle = swingCycle;
	}
	
	/// <summary>
	/// The body hurts the Player only while collisionGivesDamage is on; arms and hands check their
	/// own isDead flags instead.
	/// </summary>
	void OnCollisionEnter(Collision collision)
	{
		if (collisionGivesDamage)
		{
			if (collision.gameObject.CompareTag("Player"))
			{
				World.vessel.ReceiveDamage(1);
			}
		}
	}
	
	protected override void OnDamage(RotationAngle angle)
	{
		base.OnDamage(angle);
	}

	protected override void OnDie(RotationAngle r)
	{
		base.OnDie(r);
		SetCollisionGivesDamage(false);
	}
	
	/// <summary>
	/// Keeps body damage and arm damage in step. The arms and, through MurtyArm, their hands are
	/// marked dead exactly when body contact is harmless. Blades and spikes are not touched here.
	/// </summary>
	public void SetCollisionGivesDamage(bool on)
	{
		leftArm.SetIsDead(!on);
		rightArm.SetIsDead(!on);
		collisionGivesDamage = on;
	}
	
	/// <summary>
	/// Picks a point in a 128 by 20 box starting at the body's centre, rotates it by the current
	/// heading onto the x-z plane, explodes there at scale 1 and throws debris.
	/// </summary>
	public void SpawnRandomExplosion()
	{
		Vector2 posVector2 = new Vector2();
		posVector2.x = UnityEngine.Random.value*128;
		posVector2.y = UnityEngine.Random.value*20;
		
		posVector2 = RotateVector2(posVector2, new RotationAngle(rotationInRad));
		
		Vector3 pos = transform.position + new Vector3(posVector2.x, 0, posVector2.y);
		ObjectPool.instance.GetObjectForType<ExplosionEntity>().Explode(pos, 1f);
		SpawnDebrisParticles(new RotationAngle(0));
		
	}

	/// <summary>
	/// Plays the big shockwave inverted, whereas SwitchToDeadLook plays the same one forward.
	/// </summary>
	public void PrepareDeadLook()
	{
		ObjectPool.instance.GetObjectForType<Shockwave>().Play("Big", transform.position, 0.5f, 60).Inverse();
	}
	
	/// <summary>
	/// A standard 2D rotation: (1, 0) rotated by π/2 gives (0, 1).
	/// </summary>
	Vector2 RotateVector2(Vector2 vector, RotationAngle rotation)
	{
		Vector2 rotated = new Vector2();
		float radians = rotation.Radians;
		rotated.x = vector.x * Mathf.Cos(radians) - vector.y * Mathf.Sin(radians); 
                rotated.y = vector.x * Mathf.Sin(radians) + vector.y * Mathf.Cos(radians);
		return rotated;
	}
	
	/// <summary>
	/// Destroying the ring makes Update skip spin and arm updates from then on. FreezeAll pins the
	/// wreck, and renderDeadLook stops OnHealthChanged and LateUpdate from changing its look.
	/// </summary>
	public void SwitchToDeadLook()
	{
		for (int i = 0; i < 4; i++) SpawnDebrisParticle(1f);
		for (int i = 0; i < 6; i++) SpawnDebrisParticle(4);
		
		ObjectPool.instance.GetObjectForType<Shockwave>().Play("Big", transform.position, 0.5f, 60);
		World.TriggerFlag(102);
		World.TriggerFlag(101);
		
		Destroy(ring);
		ObjectPool.instance.GetObjectForType<ExplosionEntity>().Explode(transform.position, 2f);
		body.spriteId = body.GetSpriteIdByName("murty_broken");
		rigidbody.constraints = RigidbodyConstraints.FreezeAll;
		warningLights.renderer.enabled = false;
		renderDeadLook = true;
	}
	
	bool clickSound;

	/// <summary>
	/// Alternates the two windup clips and reschedules itself every 0.33 s, with no stop condition
	/// of its own. The random suffix gives each click a distinct name.
	/// </summary>
	void PlayClickSound()
	{
		AudioClip sound = null;
		if (clickSound)
		{
			sound = SfxWindup1;

		}
		else
		{
			sound = SfxWindup2;
		}
		EVDAFEN.Audio.Play("clickSound"+UnityEngine.Random.value, sound);
		clickSound = !clickSound;
		Invoke ("PlayClickSound", 0.33f);
	}
}
