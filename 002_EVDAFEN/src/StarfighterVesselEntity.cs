/*
 * Runs the player's starfighter: it slides the ship in from below its spawn point, then steers it
 * with clamped input inside the scrolling camera window and fires staggered bullet streams from
 * eight slots. Update drives everything from a frame counter, currFrame, that advances 30 per
 * second and restarts at zero on Reset. OnTriggerEnter handles shield pickups, weapon pickups and
 * enemy contact. Damage first removes the shield, then costs a life, and either case starts a
 * blink window of invincibility. EndMorph switches Update to a boss end sequence that only moves
 * the ship and advances the end-morph entity.
 */
using System;
using EVDAFEN;
using UnityEngine;
public class StarfighterVesselEntity : Vessel
{
	public tk2dSprite sprite;
	public tk2dSprite thrustSprite;
	public tk2dSprite shieldSprite;
	public tk2dSprite matrixSprite;
	public AudioClip pickupSound;
	public AudioClip shieldSound;
	private Vector2 thrustSpriteXScaleInterval;
	private Vector2 thrustSpriteYScaleInterval;
	private Vector3 thrustSpriteScale = Vector3.one;
	private float maxBlinkFrames;
	private bool movementDisabled;
	private int shootFrame;
	private bool shooting;
	private float currBlinkFrame;
	private float slideinFrames;
	private float slideinMaxYVelocity;
	private int bulletsActivated;
	private int deathPauseFrames;
	private int currDeathPauseFrames;
	private float currFrame;
	private bool endMorph;
	private bool slideinFinished;
	private bool weaponsActivated;
	private float movementFactor;
	private Vector2 localPos;
	private Vector2 invertedForcedDirection;
	private StarfighterCamera camera;
	private FlagConditionChanged slottedInCondition;
	private Vector3 spawnPos;
	/// <summary>
	/// Static, so it is shared by every instance and filled once in Awake with 13 frame ids.
	/// UpdateSprite indexes it from 0 to 12.
	/// </summary>
	private static int[] spriteIds;
	private bool godMode;

	/// <summary>
	/// Whether the ship is out for shield pickups; the respawn entity raises it as it spawns the ship.
	/// </summary>
	public bool IsLookingForShield { get; set; }

	private Vector3 bossPos
	{
		get
		{
			return ShooterBoss.Instance.transform.position;
		}
	}

	/// <summary>
	/// The shield state is the shield sprite's renderer flag, so hiding that sprite also removes
	/// the shield.
	/// </summary>
	private bool shieldActivated
	{
		get
		{
			return shieldSprite.renderer.enabled;
		}
		set
		{
			shieldSprite.renderer.enabled = value;
		}
	}

	protected override void Awake()
	{
		base.Awake();
		if (spriteIds == null)
		{
			spriteIds = sprite.GetFrameIds("starfighter/", 13);
		}
	}

	/// <summary>
	/// spawnPos must be set before Reset, because Reset derives the slide-in start from it. The
	/// transform position set here is replaced by localPos on the next UpdateMovement.
	/// </summary>
	public void Spawn(Vector3 position)
	{
		spawnPos = position;
		alwaysAlive = true;
		Reset();
		transform.position = position;
		// Within this class, camera is assigned only below, so calling Spawn a second time on the
		// same instance throws.
		if (camera != null)
		{
			throw new InvalidOperationException("Camera can not exist before spawn");
		}
		camera = new StarfighterCamera(new Vector2(position.x, position.z));
		matrixSprite.renderer.enabled = false;
	}

	public void DeActivateWeapons()
	{
		weaponsActivated = false;
	}

	public void SetAlwaysInvincible(bool on)
	{
		godMode = on;
	}

	private EndMorph endMorphEntity;

	/// <summary>
	/// Repeat calls are ignored. Hiding the shield renderer also clears shieldActivated.
	/// </summary>
	public override void EndMorph()
	{
		if (endMorph)
		{
			return;
		}
		endMorph = true;
		matrixSprite.renderer.enabled = true;
		shieldSprite.renderer.enabled = false;
		thrustSprite.renderer.enabled = false;
		sprite.renderer.enabled = false;
	}

	public override bool PostInit()
	{
		// A true result from the base means setup is already done, so the slot tables are not
		// written again.
		if (base.PostInit())
		{
			return true;
		}
		// Each active slot fires when (frame + its phase) % 15 == 0. Slots 0–3 fire on frames 0,
		// 15 and 30; slots 4 and 5, with phase 7, fire on frames 8 and 23; slots 6 and 7 fire on
		// frames 3 and 18.
		shootFrame = 15;
		shooting = true;
		bulletOrigins[3].x = 15f;
		bulletOrigins[3].y = 0f;
		bulletOrigins[4].x = 30f;
		bulletOrigins[4].y = 0f;
		bulletOrigins[5].x = -30f;
		bulletOrigins[5].y = 0f;
		bulletOrigins[6].x = 20f;
		bulletOrigins[6].y = 0f;
		bulletOrigins[7].x = -20f;
		bulletOrigins[7].y = 0f;
		bulletDirs[0].x = 0f;
		bulletDirs[0].y = -1f;
		bulletDirs[1].x = 0f;
		bulletDirs[1].y = -1f;
		bulletDirs[2].x = 0f;
		bulletDirs[2].y = -1f;
		bulletDirs[3].x = 0f;
		bulletDirs[3].y = -1f;
		bulletDirs[4].x = 0.2f;
		bulletDirs[4].y = -1f;
		bulletDirs[4].Normalize();
		bulletDirs[5].x = -0.2f;
		bulletDirs[5].y = -1f;
		bulletDirs[5].Normalize();
		bulletDirs[6].x = 0.5f;
		bulletDirs[6].y = -1f;
		bulletDirs[6].Normalize();
		bulletDirs[7].x = -0.5f;
		bulletDirs[7].y = -1f;
		bulletDirs[7].Normalize();
		bulletsPhase[0] = 0;
		bulletsPhase[1] = 0;
		bulletsPhase[2] = 0;
		bulletsPhase[3] = 0;
		bulletsPhase[4] = 7;
		bulletsPhase[5] = 7;
		bulletsPhase[6] = 12;
		bulletsPhase[7] = 12;
		thrustSpriteXScaleInterval.x = 0.25f;
		thrustSpriteXScaleInterval.y = 0.65f;
		thrustSpriteYScaleInterval.x = 0.5f;
		thrustSpriteYScaleInterval.y = 1.5f;
		slideinFrames = 45f;
		slideinMaxYVelocity = 10f;
		maxBlinkFrames = 150f;
		currBlinkFrame = maxBlinkFrames;
		// OnSlottedIn runs when flag 97 changes.
		slottedInCondition = new FlagConditionChanged(97);
		slottedInCondition.Callback += new Action(OnSlottedIn);
		bulletOrigins[0].x = -10f;
		bulletOrigins[0].y = 0f;
		bulletOrigins[1].x = 10f;
		bulletOrigins[1].y = 0f;
		bulletOrigins[2].x = 0f;
		bulletOrigins[2].y = 0f;
		// Only slots 0 and 1 fire until UpgradeWeapons raises this count.
		bulletsActivated = 2;
		deathPauseFrames = 30;
		currDeathPauseFrames = 0;
		Reset();
		return false;
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		if (slottedInCondition != null)
		{
			slottedInCondition.Callback -= new Action(OnSlottedIn);
			slottedInCondition.Dispose();
			slottedInCondition = null;
		}
	}

	/// <summary>
	/// Restarts the slide-in. The frame counter returns to zero, weapons stay off until
	/// UpdateSlideIn re-enables them, the ship starts 300 units below its spawn z, and
	/// movementFactor at zero makes input ramp back in. The blink counter is left unchanged.
	/// </summary>
	public override void Reset()
	{
		currFrame = 0;
		slideinFinished = false;
		weaponsActivated = false;
		localPos.x = spawnPos.x;
		localPos.y = spawnPos.z - 300;
		if (!UserSettings.I.expert)
			shieldActivated = true;
		movementFactor = 0f;
		invertedForcedDirection.x = 1;
		invertedForcedDirection.y = 1;
	}

	private void TriggerShieldUpReporting()
	{
	}

	private void TriggerShieldDownReporting()
	{
	}

	private void TriggerShieldUp()
	{
		TriggerShieldUpReporting();
		shieldActivated = true;
	}


	/// <summary>
	/// maxBlinkFrames is 150 counted at 30 per second, so a hit grants about five seconds of
	/// invincibility.
	/// </summary>
	private bool Invincible()
	{
		return (currBlinkFrame < maxBlinkFrames) || godMode;
	}

	private void DamageReceived()
	{
		SpawnShockwave(transform.position);
		// Triggering and then resetting the flag turns it into a one-shot pulse for listeners.
		World.TriggerFlag(107);
		World.ResetFlag(107);
	}

	/// <summary>
	/// Returns false when the hit is ignored. Otherwise the shield absorbs the hit, or the ship
	/// dies if it has no shield, and in both cases the blink window restarts.
	/// </summary>
	private bool ReceiveDamage()
	{
		if (Invincible())
		{
			return false;
		}
		DamageReceived();
		if (shieldActivated)
		{
			shieldActivated = false;
			TriggerShieldDownReporting();
		}
		else
		{
			Die();
		}
		currBlinkFrame = 0;
		return true;
	}

	

	/// <summary>
	/// Reset sends the ship back through the slide-in, and the death pause freezes Update for 30
	/// frames. The game ends only when the life count reaches exactly zero.
	/// </summary>
	private void Die()
	{
		ObjectPool.instance.GetObjectForType<Particle>().Play("_explosion", transform.position, 1.5f);
		Reset();

		currDeathPauseFrames = deathPauseFrames;

		Vessel._lives--;
		Hud.Instance.UpdateLives();
		if (Vessel._lives == 0)
		{
			CameraFade cf = World._world.GetOrAddComponent<CameraFade>();
			cf.FadeOut();
			// Invoke looks the method up by name, so renaming DieComplete breaks game over.
			Invoke("DieComplete", 0.5f);
		}
	}

	private void DieComplete()
	{
		CameraFade cf = World._world.GetOrAddComponent<CameraFade>();
		cf.FadeIn(0.1f);
		Hud.ShowGameOverScreen();
	}

	

	private void OnTriggerEnter(Collider e)
	{

		if (e.gameObject.GetComponent<StarfighterShieldPickupEntity>() != null)
		{
			// Only pick up a shield if vessel don't have one, and not in expert mode.
			if (!UserSettings.I.expert && !shieldActivated)
			{
				EVDAFEN.Audio.Play("shieldSound", shieldSound);
				TriggerShieldUp();
				SpawnShockwaveInverted(transform.position);
				Destroy(e.gameObject);
			}
		}
		else if (e.gameObject.GetComponent<StarfighterWeaponsPickupEntity>() != null)
		{
			StarfighterWeaponsPickupEntity pickupEntity = e.gameObject.GetComponent<StarfighterWeaponsPickupEntity>();
			EVDAFEN.Audio.Play("pickupSound", pickupSound);

			UpgradeWeapons();
			SpawnShockwaveInverted(transform.position);
			pickupEntity.RemoveFromWorld();
		}
		else
		{
			Enemy e2 = e.gameObject.GetComponent<Enemy>();
			if (e2 != null)
			{
				// An invincible ship ignores the contact completely, so the enemy is not damaged
				// and a bullet is not destroyed.
				if (!ReceiveDamage())
				{
					return;
				}
				// Ramming damages ordinary enemies, but bosses and turrets take no damage from it.
				if (!(e2 is ShooterBoss) && !(e2 is ShooterBossTurret))
				{
					e2.ReceiveDamage(1, new RotationAngle(0));
				}
				if (e2 is ShooterEnemyBulletEntity)
				{
					Destroy(e2.gameObject);
				}
			}
		}
	}

	/// <summary>
	/// Upgrades run 2 → 3 slots (adding the centre gun), then 3 → 4 (re-spacing slots 0–2 to -15,
	/// -5 and 5 and adding slot 3 at 15), then 4 → 6 (adding the angled slots 4 and 5). At 6 or
	/// more, further pickups change nothing.
	/// </summary>
	private void UpgradeWeapons()
	{
		switch (bulletsActivated)
		{
			case 2:
				bulletsActivated++;
				break;
			case 3:
				bulletOrigins[0].x = -15;
				bulletOrigins[0].y = 0;
				bulletOrigins[1].x = -5;
				bulletOrigins[1].y = 0;
				bulletOrigins[2].x = 5;
				bulletOrigins[2].y = 0;
				bulletsActivated++;
				break;
			case 4:
				bulletsActivated += 2;
				break;
			default:
				break;
		}
	}

	/// <summary>
	/// endMorphEntity is only created by UpdateEndMorphBoss, and its flag makes the teleport to the
	/// boss happen once.
	/// </summary>
	private void OnSlottedIn()
	{
		if (endMorphEntity.endMorphSlottedIn)
		{
			return;
		}
		endMorphEntity.endMorphSlottedIn = true;
		SpawnShockwave(bossPos);
		transform.position = bossPos;
	}

	private void SpawnShockwave(Vector3 pPos)
	{
		ObjectPool.instance.GetObjectForType<Shockwave>().Play("Big", pPos, 0.5f, 12);
	}

	private void SpawnShockwaveInverted(Vector3 pPos)
	{
		ObjectPool.instance.GetObjectForType<Shockwave>().Play("Big", transform.position, 1.2f, 8).Inverse();
	}

	public override void DisableMovement()
	{
		movementDisabled = true;
	}

	protected virtual void Update()
	{
		if (IsPooled)
		{
			return;
		}
		// A paused timescale also holds the death pause countdown. That countdown counts Update
		// calls, not time.
		if (Time.timeScale == 0)
		{
			return;
		}
		if (currDeathPauseFrames != 0)
		{
			currDeathPauseFrames--;
			return;
		}
		currFrame += Time.deltaTime * 30f;
		// During the end morph the ship neither shoots nor blinks, and its sprites are not
		// updated.
		if (endMorph)
		{
			UpdateEndMorphBoss();
			UpdateMovement();
			return;
		}
		// In the slide-in branch, UpdateMovement writes the transform from localPos before the
		// slide-in step moves localPos, so each slide-in step shows one frame later.
		if (!slideinFinished)
		{
			UpdateMovement();
			UpdateMovementWhenSlideIn();
		}
		else
		{
			UpdateMovement();
		}
		UpdateSlideIn();
		if (weaponsActivated)
		{
			UpdateBullets();
		}
		UpdateThrust();
		UpdateSprite();
		UpdateBlink();
		UpdateFlags();
	}

	private void UpdateEndMorphBoss()
	{
		if (endMorphEntity == null)
		{
			endMorphEntity = ShooterBoss.Instance.CreateEndMorph(bossPos);
		}
		// Alpha rises by 0.02 per Update call rather than per second, reaching 1 after 50 calls.
		endMorphEntity.endMorphSpriteAlpha += 0.02f;
		if (endMorphEntity.endMorphSpriteAlpha > 1f)
		{
			endMorphEntity.endMorphSpriteAlpha = 1f;
		}
		endMorphEntity.currFrame = currFrame;
		endMorphEntity.UpdateEndMorphBoss();
	}

	private int lastShootFrame = -1;

	private Vector2[] bulletOrigins = new Vector2[8];

	private Vector2[] bulletDirs = new Vector2[8];

	private int[] bulletsPhase = new int[8];

	private void UpdateBullets()
	{
		// Shots are keyed to whole frames. lastShootFrame stops a second volley in the same frame
		// at high frame rates, and any whole frames skipped at low frame rates lose their shots.
		int i = (int)currFrame;
		if (shooting && i != lastShootFrame)
		{
			lastShootFrame = i;
			for (int j = 0; j < bulletsActivated; j++)
			{
				if ((i + bulletsPhase[j]) % shootFrame == 0)
				{
					Vector3 position = transform.position;
					position.x += bulletOrigins[j].x;
					position.z += bulletOrigins[j].y;
					StarfighterBulletEntity objectForType = ObjectPool.instance.GetObjectForType<StarfighterBulletEntity>();
					// Bullets are parented to the vessel's parent, so they do not follow the ship
					// after they are fired.
					objectForType.transform.parent = transform.parent;
					objectForType.transform.position = position;
					objectForType.SetDirection(bulletDirs[j]);
					objectForType.PostInit();
				}
			}
		}
	}

	private void UpdateSprite()
	{
		// Maps a normalized x velocity from -1 to 1 onto frames 0 to 12, with 6 as level flight. A
		// velocity of 0.5 gives int(9.0) = 9, and anything beyond ±1 is clamped.
		int num = (int)(6f * normalizedXVelocity + 7.0 - 1.0);
		if (num < 0)
		{
			num = 0;
		}
		if (num > 12)
		{
			num = 12;
		}
		sprite.spriteId = spriteIds[num];
	}

	private void UpdateFlags()
	{
	}

	private bool DontBlink()
	{
		// Inside the window, visibility alternates every two frames: frames 0–1 are shown, frames
		// 2–3 are hidden, and so on.
		return (currBlinkFrame >= maxBlinkFrames || (int)currBlinkFrame / 2 % 2 == 0);
	}

	private void UpdateBlink()
	{
		currBlinkFrame += Time.deltaTime * 30f;
		Gfx.renderer.enabled = DontBlink();
		GfxPuck.renderer.enabled = DontBlink();
	}

	private void UpdateMovementWhenSlideIn()
	{
		// Speed falls linearly from 10 at frame 0 to 0 at frame 45. This overrides the normalized
		// velocities that UpdateMovement just set.
		yVelocity = (1f - currFrame / slideinFrames) * slideinMaxYVelocity;
		localPos.y += yVelocity;
		normalizedXVelocity = xVelocity / 4.8f;
		normalizedYVelocity = yVelocity / 4.8f;
	}

	private void UpdateThrust()
	{
		// The thrust length runs from 1.5 at normalized y -1 through 1.0 at 0 down to 0.5 at 1.
		thrustSpriteScale.z = thrustSpriteYScaleInterval.x + (thrustSpriteYScaleInterval.y - thrustSpriteYScaleInterval.x) * ((1f + -normalizedYVelocity) / 2f);
		thrustSprite.transform.localScale = thrustSpriteScale;
	}

	private void UpdateSlideIn()
	{
		// Slide-in ends after 45 frames, which is 1.5 s, and only then are weapons armed.
		if (!slideinFinished && currFrame > slideinFrames)
		{
			weaponsActivated = true;
			slideinFinished = true;
		}
	}

	private float xVelocity;

	private float yVelocity;

	private float normalizedXVelocity;

	private float normalizedYVelocity;

	private Vector3 move;

	/// <summary>
	/// Input is clamped to ±0.35 per axis. The camera's scroll for this frame is added to y so the
	/// ship keeps pace with the camera. The result is scaled by 20 and by movementFactor, which
	/// ramps from 0 to 1 over about 1.4 s after Reset.
	/// </summary>
	public void UpdateMovement()
	{
		if (movementDisabled)
		{
			return;
		}
		float maxInput = 0.35f;
		float maxX = maxInput;
		float minY = -maxInput;
		Vector2 input = SolmeLioInput.GetInput();
		float x = input.x;
		float y = input.y;
		if (x < -maxX)
		{
			x = -maxX;
		}
		if (x > maxX)
		{
			x = maxX;
		}
		if (y > maxInput)
		{
			y = maxInput;
		}
		if (y < minY)
		{
			y = minY;
		}
		y += (World.CameraManager.FindHighestPriorityCamera() as StarfighterCamera).Speed * Time.deltaTime;
		Vector2 step = new Vector2(x * 20f * movementFactor, y * 20f * movementFactor);
		// A dead zone: steps of length 0.5 or less are dropped, including the camera scroll term.
		// Full right input at factor 1 gives a step of (7,0), and a normalized x of 1.
		if (step.sqrMagnitude > 0.25f)
		{
			localPos += step;
			ConstrainLocalPos();
			normalizedXVelocity = step.x / 7f;
			normalizedYVelocity = step.y / 7f;
			lastFilteredAccelerometerPosition = step;
		}
		else
		{
			step.x = step.y = 0f;
			lastFilteredAccelerometerPosition = Vector2.zero;
		}
		Vector3 position = transform.position;
		position.x = localPos.x;
		position.z = localPos.y;
		transform.position = position;
		movementFactor += Time.deltaTime * 0.7f;
		movementFactor = Mathf.Min(1f, movementFactor);
	}

	private void ConstrainLocalPos()
	{
		// Works relative to the camera window: x is clamped to ±144 and y to ±(160/aspect − 16).
		// At aspect 0.5, y is held within ±304.
		const float bulletWidth = 16.0f;
		float aspect = World.cameraFollow.camera.aspect;
		float inverseAspect = 1f / aspect;
		float maxY = 160f * inverseAspect - bulletWidth;
		localPos.x -= World.cameraFollow.windowPosX;
		localPos.y -= World.cameraFollow.windowPosZ;
		if (localPos.x < -144f)
		{
			localPos.x = -144f;
		}
		else if (localPos.x > 144f)
		{
			localPos.x = 144f;
		}
		if (localPos.y < -maxY)
		{
			localPos.y = -maxY;
		}
		else if (localPos.y > maxY)
		{
			localPos.y = maxY;
		}
		localPos.x += World.cameraFollow.windowPosX;
		localPos.y += World.cameraFollow.windowPosZ;
	}

	#region IMPLEMENTED INTERFACES

	public override void TriggerFall(bool crashInWater)
	{
	}

	/// <summary>
	/// This resets the base class shield value, not the sprite-backed shieldActivated.
	/// </summary>
	public override void ResetShield()
	{
		shield = startShield;
	}

	public override void TriggerRecieveDamage()
	{
		ReceiveDamage();
	}

	#endregion
}
