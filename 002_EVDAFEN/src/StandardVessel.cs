/*
 * Drives the player vessel as a physics body. Each fixed step it adds forced pushes, clamped stick
 * input, treadmill pushes and moving-platform motion into velocityThisFrame, scales the sum, and
 * sets the rigidbody's velocity to it. A simulated height (_z, _dz) shapes jump arcs and the
 * sprite scale, and a falling state shrinks the sprite until Die runs. Damage goes through a
 * shield with a timed invincibility window; after death, DieComplete moves the vessel back to the
 * last checkpoint, then resets or ends the game and requests a spawner entity. dieTimer is also a
 * state gate: -1 means alive, while 0, 40, 41 and 99 block input, forced motion and further
 * deaths.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Reflection;
using EVDAFEN;

public class StandardVessel : Vessel {
	[HideInInspector]
	public float Acceleration = 75f;
	public float AbyssPositionZ;
	public int Layer;
	/// <summary>
	/// Local z given to the graphics root on a jump; OnAnimationComplete puts it back to 0, or to
	/// Z_Below while falling.
	/// </summary>
	private const float Z_Jump = -10;
	private const float Z_Normal = 0;
	
	/// <summary>
	/// A z of -1 means no checkpoint yet. The first FixedUpdate replaces it with the current
	/// position, and TriggerCheckpoint only accepts checkpoints with a larger z.
	/// </summary>
	private Vector3 _lastCheckpoint = new Vector3(0, 0, -1);
	private bool _firstTimeSpawned = true;
	/// <summary>
	/// Sprite scale. While not falling it is derived from height each step as 1 + _z * 0.0135, so
	/// _z 100 gives 2.35; while falling it shrinks toward death.
	/// </summary>
	private float _scale = 1;
	private bool crashInWater;

	[HideInInspector]
	public int _isOnMovingPlatform;
	public int SpawnerType;
	/// <summary>
	/// Local z that places the sprite below the abyss, e.g. AbyssPositionZ 50 with y 20 gives -31.
	/// </summary>
	public float Z_Below { get { return -(AbyssPositionZ - transform.position.y + 1); } }
	public LightEntity lightEntity;
	
	private tk2dAnimatedSprite _anim, _animShield, _animEnergy;
	private float _invincibleTimer;
	public bool _isDead = false;

	/// <summary>
	/// Stays true for the whole jump animation even after _z lands, so air-only rules (no ground
	/// damage, no steering without canMoveInAir) last until OnAnimationComplete.
	/// </summary>
	public override bool IsInAir {
		get {
			return _isPlayingJumpAnimation || base.IsInAir;
		}
	}
	protected bool _isPlayingJumpAnimation = false;
    private VesselBullet _bullet;
	private float _twirlFactor = 0;
	private float _playerLightScale = 0;
	private float _playerLightMinScale = 0;
	private float _playerLightMaxScale = 0;

	private List<Waypoint> activeWaypoints = new List<Waypoint>();
	private List<Entity> Waypoints = new List<Entity>();



	private VesselSkinType skinType;

	public bool canMoveInAir;
	public bool _canMove;

	private Rigidbody _rigidbody;
	private Transform _transform;
	private Transform _gfxTransform;
	private Renderer _gfxPuckRenderer;
	private Renderer _gfxShieldRenderer;
	private Transform _cameraTransform;
	private CameraFollow _cameraFollow;
	private GameCamera gameCamera;


	/// <summary>
	/// The light is visible only for a positive factor, and Update recomputes its scale only in
	/// that case.
	/// </summary>
	public void SetTwirlFactor (float factor) {
		_twirlFactor = factor;
		if (_twirlFactor <= 0) {
			lightEntity.SetVisible(false);
		} else {
			lightEntity.SetVisible(true);
		}
	}

	public void SetLightScale (float playerLightScale, float playerLightMinScale, float playerLightMaxScale) {
		_playerLightScale = playerLightScale;
		_playerLightMinScale = playerLightMinScale;
		_playerLightMaxScale = playerLightMaxScale;
	}
	
	/// <summary>
	/// Moves each sprite 1000 units sideways in local space instead of disabling it. Show restores
	/// the positions captured in PostInit, so both need PostInit to have run.
	/// </summary>
	public void Hide () {
		_anim.transform.localPosition = _animPos + new Vector3(1000, 0, 0);
		_animShield.transform.localPosition = _animShieldPos + new Vector3(1000, 0, 0);
		_animEnergy.transform.localPosition = _animEnergyPos + new Vector3(1000, 0, 0);
	}

	public void Show () {
		_anim.transform.localPosition = _animPos;
		_animShield.transform.localPosition = _animShieldPos;
		_animEnergy.transform.localPosition = _animEnergyPos;
	}

	public VesselBullet Bullet { 
		get { return _bullet; }
	}

	public bool canMove {
		get {
			return _canMove; 
		} set {
			_canMove = value; 
		}
	}
	public float ForcedSpeed { 
		get {
			return forcedSpeed;
		}
	}
	
	public override void EndMorph () {
		World.TriggerEndOfLevel();
	}

	public int IsOnMovingPlatform {
		get {
			return _isOnMovingPlatform;
		}
	}

	/// <summary>
	/// Drops cached sprite and graphics references; PostInit is what fetches the sprites again.
	/// </summary>
	void OnDisable () {
		_anim = null;
		_animShield = null;
		_animEnergy = null;
		Gfx = null;
		GfxPuck = null;
		GfxShield = null;
		GfxEnergy = null;
		SfxExtraLife = null;
	}

	/// <summary>
	/// Caches the rigidbody and transforms once; Gfx, GfxPuck and GfxShield must already be
	/// assigned here.
	/// </summary>
	protected override void Awake () {
		base.Awake();
		
		_rigidbody = rigidbody;
		_transform = transform;
		_gfxTransform = Gfx.transform;

		_gfxPuckRenderer = GfxPuck.renderer;
		_gfxShieldRenderer = GfxShield.renderer;
		
	}

	/// <summary>
	/// When base PostInit returns true, nothing here runs and true is passed on. Otherwise it links
	/// the camera, caches sprites and their home positions, clears the checkpoint, resets, and
	/// returns false.
	/// </summary>
	public override bool PostInit () {
		if (base.PostInit()) {
			return true;
		}

		Layer = GetParameterInt("layer");
		_cameraFollow = World.cameraFollow;
		_cameraTransform = _cameraFollow.camera.transform;
		
		_anim = GfxPuck.GetComponentInChildren<tk2dAnimatedSprite>();
		_animShield = GfxShield.GetComponentInChildren<tk2dAnimatedSprite>();
		_animEnergy = GfxEnergy.GetComponentInChildren<tk2dAnimatedSprite>();

		_animPos = _anim.transform.localPosition;
		_animShieldPos = _animShield.transform.localPosition;
		_animEnergyPos = _animEnergy.transform.localPosition;
		
		// Every finished clip ends here, which clears the jump flag and switches back to the idle
		// clip for the current skin.
		_anim.animationCompleteDelegate = OnAnimationComplete;

		_lastCheckpoint.z = -1;
		
		Reset();
		World.hud.UpdateLives();
		World.hud.UpdateOrbs();

		// The camera is created at most once, here or in Spawn, whichever runs first.
		if (gameCamera == null) {
			gameCamera = new StandardVesselCamera(new Vector2(transform.position.x, transform.position.z));
		}

		return false;
	}
	
	Vector3 _animPos;
	Vector3 _animShieldPos;
	Vector3 _animEnergyPos;

	public int IsOnFlipFloor {
		get {
			return flipFloorCount;
		}
	}

	/// <summary>
	/// Each enter adds one and each exit removes one, so overlapping floors keep the count positive
	/// until the last is left.
	/// </summary>
	public void FlipFloor (bool enter) {
		flipFloorCount += enter ? 1 : -1;
	}

	int flipFloorCount = 0;

	/// <summary>
	/// Rigidbody interpolation is only on while movement is allowed.
	/// </summary>
	public void SetCanMove (bool pCanMove) {
		canMove = pCanMove;
		if (canMove) {
			_rigidbody.interpolation = RigidbodyInterpolation.Interpolate;
		} else {
			_rigidbody.interpolation = RigidbodyInterpolation.None;
		}
	}
	
	Vector3 _lastPlatformPosition;
	List<Transform> _platforms;
	Transform _platform;
	/// <summary>
	/// The newest platform becomes the one followed. Its position is recorded now so the first step
	/// moves by zero. Entering the same platform twice counts it twice.
	/// </summary>
	public void SetPlatform (Transform pPlatform) {
		if (pPlatform == null) {
			return;
		}
		
		_platform = pPlatform;
		_lastPlatformPosition = _platform.position;
		if (_platforms == null) {
			_platforms = new List<Transform>();
		}
		_platforms.Add(_platform);
		
		_isOnMovingPlatform++;
	}

	public void RemovePlatform (Transform pPlatform) {
		// An exit from a platform not recorded since the last Reset is ignored, so the counter
		// never drops below zero.
		if (pPlatform == null || _platforms == null || !_platforms.Contains(pPlatform)) {
			return;
		}
		
		_isOnMovingPlatform--;
		
		int index = _platforms.IndexOf(pPlatform);
		if (index >= 0) {
			_platforms.RemoveAt(index);
		}

		// Falls back to the most recently entered platform still listed and re-reads its position,
		// so switching platforms doesn't add the gap between them as motion.
		int count = _platforms.Count;
		if (count == 0 || _isOnMovingPlatform <= 0) {
			_platform = null;
		} else {
			_platform = _platforms[count - 1];
			_lastPlatformPosition = _platform.position;
		}
	}

	/// <summary>
	/// No damage is taken while in air, which includes the whole jump animation.
	/// </summary>
	public override void ReceiveDamage (int pDamage) {
		if (IsInAir) {
			return;
		}
		ReduceShieldWith(30);
	}

	/// <summary>
	/// Restores the alive state: energy off, shield refilled, height and invincibility cleared,
	/// platform and flip-floor state dropped. Setting dieTimer to -1 re-enables input, forced
	/// motion and Die.
	/// </summary>
	public override void Reset () {
		_scale = 1;
		if (_animEnergy != null) {
			if (World.isInMatrixMode) {
				_animEnergy.transform.localScale = new Vector3(1.5f, 1.5f, 1f);
			} else {
				_animEnergy.transform.localScale = Vector3.one;
			}
		}
		TriggerEnergy(0);
		//setup shield
		shield = startShield;
		_invincibleTimer = 0;
		_isFalling = false;
		_z = _dz = 0;
		_isOnMovingPlatform = 0;
		_platforms = null;
		// Called with no sprite to reuse its logic: the sprite z goes back to 0 or Z_Below and the
		// idle clip is chosen.
		OnAnimationComplete(null, 0);
		dieTimer = -1;
		_isDead = false;
		Gfx.SetActive(true);
		_gfxTransform.localPosition = new Vector3(_gfxTransform.localPosition.x, _gfxTransform.localPosition.y, 0);
		// Forced so the layer collision settings are applied again even if the cached flag already
		// says solid.
		SetSolid(true, true);
		SetGfxActive(true);
		flipFloorCount = 0;
		_platforms = null;
		World.hud.Reset();
	}

	protected virtual void Update () {
		_gfxTransform.localScale = new Vector3(_scale, _scale, 1);
		
		//blink
		if (_invincibleTimer <= 0 || Mathf.FloorToInt(Time.time * 30 / 2) % 2 == 0) {
			_gfxPuckRenderer.enabled = true;
			if (shield > 15) {
				_gfxShieldRenderer.enabled = true;
			} else {
				_gfxShieldRenderer.enabled = false;
			}
		} else {
			_gfxPuckRenderer.enabled = false;
			_gfxShieldRenderer.enabled = false;
		}

		_invincibleTimer -= Time.deltaTime;
		// Cleared every frame, so ActivateTreadmill must be called again each frame to keep the
		// push going.
		treadmillActivated = false;

		RenderWaypoints();
		if (_twirlFactor > 0) {
			UpdateLight();
		}
	}

	/// <summary>
	/// While falling, the light shrinks with the sprite; otherwise it scales inversely, so a higher
	/// jump gives a smaller light. The clamped result is divided by 0.2 + twirl: twirl 0.8 leaves
	/// it unchanged and twirl 0.3 doubles it.
	/// </summary>
	private void UpdateLight () {
		float lightScale = 0;
		if (IsFalling) {
			lightScale = Mathf.Clamp(_scale * _playerLightScale, _playerLightMinScale, _playerLightMaxScale);
		} else if (_scale <= 0f) {
			lightScale = _playerLightMinScale;
		} else {
			lightScale = Mathf.Clamp(1f / _scale * _playerLightScale, _playerLightMinScale, _playerLightMaxScale);
		}

		lightScale *= 1 / (0.2f + _twirlFactor);


		lightEntity.Scale = lightScale;
	}

	public Vector3 velocityThisFrame = Vector3.zero;
	/// <summary>
	/// Order matters: forced velocity, input and platform motion are all added to velocityThisFrame
	/// before the one scaling and velocity change below.
	/// </summary>
	protected virtual void FixedUpdate () {
		velocityThisFrame = Vector3.zero;
		UpdateForcedVelocity();
		UpdateMovement();
		// Normalises time to 28 units per second, so a 0.02 s step gives 0.56.
		deltaTime = Time.deltaTime*28;
		
		// Shrinks by 0.08 per unit, or 0.22 when the fall began high. From scale 1 at 0.56 per
		// step, that is 0.0448 per step, so it passes 0.05 after about 22 steps (about 0.44 s).
		if (_isFalling) {
			if (_z > 10f) {
				_scale -= 0.22f * deltaTime;
			} else {
				_scale -= 0.08f * deltaTime;
			}
			if (_scale < 0.05f) {
				//restart!
				Die();
			}
		} else {
			// TriggerJump sets _dz to 25 and each unit removes 1.5. On crossing below zero the
			// vessel bounces back at 40% of its speed, reversed, and turns solid again; e.g.
			// landing at -20 bounces up at 8.
			_z += _dz * deltaTime;
			if (_z < 0) {
				_dz = _dz*-0.4f;
				_z = 0;
				SetSolid(true);
			}
			if (_z > 0) {
				_dz -= 1.5f * deltaTime;
			}
			if (_z < 45*1 && _z < 0) {
				SetSolid(true);
			}
			_scale = 1 + _z * 0.0135f;
		}

		if (_isOnMovingPlatform > 0 && _platform != null) {
			Vector3 diff = _platform.position - _lastPlatformPosition;
			_lastPlatformPosition = _platform.position;
			MovePosition(diff * platformScale);
		}
		// The scale is 100 * dt * Acceleration: at 0.02 s and 75 that is 150, so a clamped input
		// of 3.5 becomes 525.
		velocityThisFrame = velocityThisFrame * (100 * Time.deltaTime * Acceleration);
 
		// A VelocityChange by the difference sets the velocity to velocityThisFrame, replacing
		// whatever velocity was left from the previous step.
		_rigidbody.AddForce(velocityThisFrame - _rigidbody.velocity, ForceMode.VelocityChange);
		
		if (_lastCheckpoint.z == -1) {
			_lastCheckpoint = transform.position;
		}
	}

	/// <summary>
	/// Runs inside FixedUpdate and only adds to velocityThisFrame.
	/// </summary>
	public void UpdateMovement () {
		// dieTimer 0 or higher means dying, respawning or despawning; input is ignored then.
		if (_cameraTransform == null || dieTimer >= 0 || !canMove || IsInAir && !canMoveInAir) {
			return;
		}
		// Input is clamped to ±0.35 sideways, forward and backward.
		limit = 0.350f;
		sideWaysLimit = limit;
		backupLimit = limit*-1;
		
		Vector2 inputAxis = SolmeLioInput.GetInput();
		float x = inputAxis.x;
		float z = inputAxis.y;
		
		//clamp the input in all directions
		if (x < -sideWaysLimit) {
			x = -sideWaysLimit;
		}
		if (x > sideWaysLimit) {
			x = sideWaysLimit;
		}
		if (z > limit) {
			z = limit;
		}
		if (z < backupLimit) {
			z = backupLimit;
		}

		// After times 10, the range is ±3.5. The sqrMagnitude test is a dead zone: raw input under
		// 0.05 in length is ignored. Axes under a forced push are damped by
		// invertedForcedDirection; e.g. forcedDirection (1,0) gives (0,1) and removes sideways
		// input.
		Vector2 inputVector = new Vector2(x*10, z*10);
		if (inputVector.sqrMagnitude > 0.25f) {
			Vector2 moveVector = Vector2.Scale(invertedForcedDirection, inputVector);
			MovePosition(moveVector);
			lastFilteredAccelerometerPosition = inputVector;
		} else {
			lastFilteredAccelerometerPosition = Vector2.zero;
		}

		if (treadmillActivated) {
			MovePosition(treadmillPushVector);
		}
	}

	/// <summary>
	/// forcedVelocity eases toward targetForcedVelocity, which is forcedOriginalDirection times
	/// forcedFactor times forcedSpeed.
	/// </summary>
	float forcedSpeed = 0;
	float forcedFactor = 0;
	Vector2 forcedDirection = new Vector2();//the force applied to the vessel
	Vector2 forcedOriginalDirection = new Vector2(); //the original direction of the forced velocity (without factoring for factor)
	Vector2 targetForcedVelocity = new Vector2();
	Vector2 forcedVelocity = new Vector2();
	const float forcedVelocityAcceleration = 20;
	bool forcedVelocityUseDecay;

	Vector2 invertedForcedDirection = Vector2.one;

	private float platformScale = 1.35508f;

	/// <summary>
	/// Only accumulates into velocityThisFrame; the 2D y component maps to world z.
	/// </summary>
	private void MovePosition (Vector2 delta) {
		velocityThisFrame.x += delta.x;
		velocityThisFrame.z += delta.y;
	}

	private void MovePosition (Vector3 delta) {
		velocityThisFrame += delta;
	}

	bool _isSolid = true;
	/// <summary>
	/// The cached flag skips repeated Physics calls. The setting is global, switching collisions
	/// between layer 9 and layers 0 and 10 for every object on them.
	/// </summary>
	private void SetSolid (bool on, bool pForceSet = false) {
		if (_isSolid == on && !pForceSet) {
			return;
		}
		_isSolid = on;
		Physics.IgnoreLayerCollision(9, 0, !on);
		Physics.IgnoreLayerCollision(9, 10, !on);
	}

	public override void TriggerExtraLife () {
		_lives++;
		TextAttachedEntity entity = ObjectPool.instance.GetObjectForType<TextAttachedEntity>();
		entity.SetText("1UP");
		entity.gameObject.transform.position = gameObject.transform.position + new Vector3(0, 80, 0);
		entity.StartText();
		World.hud.UpdateLives();
		World.hud.ShowMessage(Language.Get("EXTRA LIFE!"), false);

		Audio.Play("extralife" + UnityEngine.Random.value, SfxExtraLife, _transform);
	}


	/**
	 * @returns: false if the player gained a life, true if they only gained orbs
	 */ 
	override public bool TriggerLifeOrb (Vector3 position) {
		_lifeOrbsCollected++;
		_lifeOrbsCollectedOnThisLevel++;
		
		if (_lifeOrbsCollected >= 100) {
			_lifeOrbsCollected = 0;
			World.hud.AddOrb();
			TriggerExtraLife();
			return false;
		}

		TextEntity entity = ObjectPool.instance.GetObjectForType<TextEntity>();
		entity.gameObject.transform.position = position + new Vector3(0, 80, 0);
		entity.SetText(Vessel._lifeOrbsCollected.ToString());
		World.hud.AddOrb();
		return true;
	}

	float _z = 0, _dz = 0;
	/// <summary>
	/// The vessel stays non-solid until FixedUpdate sees _z drop below zero. The Matrix skin skips
	/// the jump clip, so IsInAir then relies only on the base check.
	/// </summary>
	public override void TriggerJump () {
		_dz = 25;
		SetSolid(false);
		_gfxTransform.localPosition = new Vector3(_gfxTransform.localPosition.x, _gfxTransform.localPosition.y, Z_Jump);
		if (skinType != VesselSkinType.Matrix) {
			_isPlayingJumpAnimation = true;
			_anim.Play("VesselJump");
			_anim.gameObject.transform.localScale = Vector3.one * 0.65f;
		}
		if (_anim.CurrentClip != null) {
			_anim.CurrentClip.fps = 22.5f;
		}
	}
	/// <summary>
	/// Also called by Reset with a null sprite; neither parameter is read.
	/// </summary>
	private void OnAnimationComplete (tk2dAnimatedSprite sprite, int clipId) {
		if (_isFalling) {
			_gfxTransform.localPosition = new Vector3(_gfxTransform.localPosition.x, _gfxTransform.localPosition.y, Z_Below);
		} else {
			_gfxTransform.localPosition = new Vector3(_gfxTransform.localPosition.x, _gfxTransform.localPosition.y, 0);
		}
		if (_isPlayingJumpAnimation) {
			_isPlayingJumpAnimation = false;
		}
		_anim.gameObject.transform.localScale = Vector3.one;

		UpdateVesselGfx();
	}

	/// <summary>
	/// Priority: Matrix skin, or matrix mode before its end, wins over expert, and normal is the
	/// fallback.
	/// </summary>
	public override void UpdateVesselGfx () {
		if (skinType == VesselSkinType.Matrix || (World.isInMatrixMode && !World.isEndOfMatrix)) {
			_anim.Play("VesselMatrix");
		} else if (UserSettings.I.expert) {
			_anim.Play("VesselExpert");
		} else {
			_anim.Play("VesselNormal");
		}
	}

	/// <summary>
	/// Ignored while falling. Only a checkpoint further along z replaces the stored one.
	/// </summary>
	public override void TriggerCheckpoint (Vector3 pCheckpoint) {
		if (_isFalling) {
			return;
		}
		if (_lastCheckpoint.z == -1 || 
				_lastCheckpoint.z < pCheckpoint.z) {
			_lastCheckpoint = pCheckpoint;
			World.skillMeter.NotifyOfCheckpoint();
		}
	}

	public override bool TriggerGiveShield () {
		if (shield >= startShield) {
			//dont pickup if already at max shield	
			return false;
		}
		shield = startShield;
		World.hud.ShowShieldRestored();
		return true;
	}

	/// <summary>
	/// Returns true only when the value changes to something other than 0. Values other than 1 to
	/// 3, including 0 from Reset, hide the energy sprite.
	/// </summary>
	public override bool TriggerEnergy (int energy) {
		bool notifyHud = false;
		if (currentEnergy != energy && energy != 0) {
			notifyHud = true;
		}
		currentEnergy = energy;
		
		_animEnergy.renderer.enabled = true;
		switch (currentEnergy) {
			case 1:
				_animEnergy.Play("EnergyRed");
			break;
			case 2:
				_animEnergy.Play("EnergyBlue");
				break;
			case 3:
				_animEnergy.Play("EnergyGreen");
				break;
			default:
				_animEnergy.renderer.enabled = false;
				break;
		}
		
		return notifyHud;
	}

	/// <summary>
	/// Stores whether the death should show a water splash; FixedUpdate's falling branch then
	/// shrinks the sprite until Die.
	/// </summary>
	public override void TriggerFall (bool pCrashInWater) {
		crashInWater = pCrashInWater;
		if (skinType == VesselSkinType.Matrix) {
			_gfxTransform.localPosition = new Vector3(_gfxTransform.localPosition.x, _gfxTransform.localPosition.y, (Z_Below - ((int)forcedVelocityAcceleration) * 1));
		} else {
			_gfxTransform.localPosition = new Vector3(_gfxTransform.localPosition.x, _gfxTransform.localPosition.y, Z_Below);
		}
		_isFalling = true;
		SetSolid(false);
	}

	/// <summary>
	/// Only impacts faster than 3 units (squared speed over 9) cost shield.
	/// </summary>
	public override void TriggerDeathCollision () {
		if (_rigidbody.velocity.sqrMagnitude > 9) {
			ReduceShieldWith(30);
		}
	}

	/// <summary>
	/// A spike kills outright whatever the shield is, unless invincible.
	/// </summary>
	public override void TriggerSpike () {
		if (_invincibleTimer > 0) {
			return;
		}
		Die();
	}

	public override void TriggerRecieveDamage () {
		if (_invincibleTimer > 0) {
			return;
		}
		ReduceShieldWith(30);
	}

	/// <summary>
	/// Returns false while invincible. Otherwise it subtracts, dies only below 0 (exactly 0
	/// survives), and starts 3.33 s of invincibility even on death. With 60 shield, hits leave 30,
	/// then 0, and the third dies.
	/// </summary>
	private bool ReduceShieldWith (int hitPower) {
		if (_invincibleTimer > 0) {
			return false;
		}
		
		shield -= hitPower;
		
		if (shield < 0) {
			Die();
		} else {
			_shieldsLostOnThisLevel++;
			if (!World.isInMatrixMode && !UserSettings.I.expert) {
				World.hud.ShowShieldDownMessage();
			}
		}
		_invincibleTimer = 3.333333333f;
		
		ObjectPool.instance.GetObjectForType<Shockwave>().Play("Big", Gfx.transform.position, 0.5f, 20);
		Audio.Play("explode", SfxExplode, _transform);
		
		Vibrate();

		return true;
	}

	/// <summary>
	/// The default of 0 blocks Die until Reset sets -1.
	/// </summary>
	public int dieTimer = 0;
	/// <summary>
	/// Two guards stop repeat deaths. DieComplete is scheduled by name through Invoke, 0.75 s
	/// later.
	/// </summary>
	private void Die () {
		if (dieTimer >= 0) {
			return;
		}
		if (_isDead) {
			return;
		}
		_isDead = true;

		SetSolid(false);

		SolmeLioMetrics.Died(World.levelNum, _transform.position, UserSettings.I.expert);
		World.skillMeter.NotifyOfDeath();

		Vector3 pos = _gfxPuckRenderer.transform.position + new Vector3(0, -30, 0);
		if (World.isInMatrixMode) {
			ObjectPool.instance.GetObjectForType<Shockwave>().Play("Blue", pos, 0.5f, 20);
			ObjectPool.instance.GetObjectForType<Particle>().Play("-blue", pos, 1.0f);
			World.distortion = 0;
		} else {
			Vibrate();
			if (crashInWater) {
				ObjectPool.instance.GetObjectForType<WaterSplashEntity>().Play(_gfxPuckRenderer.transform.position);
			} else {
				ObjectPool.instance.GetObjectForType<Shockwave>().Play("Big", pos, 0.5f, 20);
				ObjectPool.instance.GetObjectForType<Particle>().Play("-deathexplosion", pos, 1.0f);
			}
		}
		SetGfxActive(false);
		dieTimer = 0;
		Audio.Play("explode", SfxExplode, _transform);
		
		World.TriggerVesselDied();
		Invoke("DieComplete", .750f);
	}

	private void Vibrate () {
		if (!UserSettings.I.GetVibration()) {
			return;
		}
		Handheld.Vibrate();
	}

	private void DieComplete () {
		if (World.isInMatrixMode == true) {
			// Takes the checkpoint's x and z but keeps the current height.
			_transform.position = new Vector3(_lastCheckpoint.x, _transform.position.y, _lastCheckpoint.z);
			Reset();
			_invincibleTimer = 3.333333333f;
		} else {
			_lives--;
			_transform.position = new Vector3(_lastCheckpoint.x, _transform.position.y, _lastCheckpoint.z);
			
			if (_lives > 0) {
				World.hud.UpdateLives();
				// The message shows one less than the counter after the decrement; when the
				// counter reaches 0, the game-over screen shows and Reset is skipped.
				World.hud.ShowMessage(Language.Get("%d LIVES LEFT", _lives - 1), false);
				Reset();
			} else {
				Hud.ShowGameOverScreen();
			}
		}
		// Gate value 40, then 41 from InitiateSpawner; input and death stay blocked until a Reset.
		dieTimer = 40;
		InitiateSpawner(skinType, true, 0, 0, 0);
	}

	private void SetGfxActive (bool on) {
		_animEnergy.gameObject.SetActive(on);
		_animShield.gameObject.SetActive(on);
		_anim.gameObject.SetActive(on);
	}

	public override bool TriggerBulletCollision () {
		return ReduceShieldWith(30);
	}
	public override void ResetDrag () {
		_rigidbody.drag = 1;
	}
	public override void ResetShield () {
		shield = startShield;
	}
	public void ResetVelocity () {
		StopMovement();
	}


	/// <summary>
	/// SpawnerType 0 uses the normal spawner and 1 the matrix one. Any other type, or no parent
	/// transform, throws MissingComponentException.
	/// </summary>
	public void InitiateSpawner (VesselSkinType pSkinType, bool respawn, int flag, int scrollInLength, int scrollTime) {
		skinType = pSkinType;
		dieTimer = 41;
		VesselSpawnEntity entity = null;
		if (SpawnerType == 0) {
			entity = ObjectPool.instance.GetObjectForType<VesselNormalSpawnEntity>();
		} else if (SpawnerType == 1) {
			entity = ObjectPool.instance.GetObjectForType<VesselMatrixSpawnEntity>();
		}
		if (entity != null && transform.parent != null) {
			entity.transform.parent = transform.parent;
		} else {
			if (entity == null) {
				throw new MissingComponentException("Missing type: " + SpawnerType + " VesselSpawnEntity in objectPool");
			} else {
				throw new MissingComponentException("Missing transform.parent");
			}
		}
		entity.Init(transform.position, respawn, flag, scrollInLength, scrollTime);
		
		Vector3 tempPos = entity.transform.position;
		// Lifts the spawner above all layers, e.g. TopmostLayer 4 gives y 120.
		tempPos.y = World._world.TopmostLayer * 5 + 100;
		entity.transform.position = tempPos;
		
		
		entity.SetSkinType(skinType);
		entity.PostInit();
	}

    /// <summary>
    /// Keeps at most one bullet: the same color does nothing, color 0 removes it, and another color
    /// re-initialises the existing one. A new bullet comes from the pool and is parented to the
    /// vessel.
    /// </summary>
    public override void TriggerVesselBullet (int color, bool hasLightEntity) {
		if (_bullet != null) {
			if (_bullet.color == color) {
				return;
			}
			if (color == 0) {
				_bullet.Deactivate();
				_bullet = null;
				return;
			}
			_bullet.Init(color, hasLightEntity);
			return;
		}
		if (color == 0) {
			return;
		}
		_bullet = ObjectPool.instance.GetObjectForType<VesselBullet>();
		_bullet.transform.parent = _transform;
        _bullet.Init(color, hasLightEntity);
    }

	/// <summary>
	/// SpawnerType 1 uses the matrix despawner and 2 the fadeout one; any other type despawns
	/// directly. The entity is placed 100 above the vessel.
	/// </summary>
	public void InitiateDespawner (int doneFlag) {
		Entity entity = null;
		if (SpawnerType == 1) {
			entity = ObjectPool.instance.GetObjectForType<VesselMatrixDespawnEntity>();
			entity.transform.parent = transform.parent;
			entity.transform.position = transform.position + new Vector3(0, 100, 0);
			entity.SetParameter("doneFlag", doneFlag.ToString());
			(entity as VesselMatrixDespawnEntity).Init(transform.position + new Vector3(0, 100, 0), doneFlag);
		} else if (SpawnerType == 2) {
			entity = ObjectPool.instance.GetObjectForType<VesselFadeoutDespawnEntity>();
			entity.transform.parent = transform.parent;
			entity.transform.position = transform.position + new Vector3(0, 100, 0);
			entity.SetParameter("doneFlag", doneFlag.ToString());
			(entity as VesselFadeoutDespawnEntity).PostInit();
		}
		if (entity == null) {
			Despawn();
		} else {
			entity.PostInit();
		}
	}

	/// <summary>
	/// Gate value 99 blocks input and forced motion; the sprites move away 0.25 s later.
	/// </summary>
	public void Despawn () {
		dieTimer = 99;
		Invoke("Hide", 0.25f);
	}

	/// <summary>
	/// Waypoints is refilled by WaypointEnemy and cleared at the end, so an enemy must register
	/// every frame to keep its marker.
	/// </summary>
	private void RenderWaypoints () {
		//show relevant waypoints
		int waypointIndex = 0;
		for (int i = 0; i < Waypoints.Count; ++i) {
			Entity entity = Waypoints[i];
			if (entity == null || entity.gameObject == null) {
				continue;
			}

			//calculate unit vector from deciding direction
			Vector2 vectorToEnemy = new Vector2(entity.transform.position.x - transform.position.x, entity.transform.position.z - transform.position.z).normalized;
			
			float directionToEnemy = EVDAFEN.Math.AngleFromPositions(entity.transform.position, transform.position);
			
			float distanceScale = 1;
			// |x|/|y| clamped to 0..1 picks a radius from 480 straight ahead or behind to 320 when
			// mostly sideways; after halving and times 0.9, markers sit 144 to 216 units out.
			if (vectorToEnemy.y != 0) {
				distanceScale = Mathf.Clamp(Mathf.Abs(vectorToEnemy.x) / Mathf.Abs(vectorToEnemy.y), 0, 1);
			}
			
			float actualScale = distanceScale * 320 + (1f - distanceScale) * 480;
			vectorToEnemy.x *= actualScale / 2 * 0.9f;
			vectorToEnemy.y *= actualScale / 2 * 0.9f;
			
			
			float distanceToEnemy = (transform.position - entity.transform.position).magnitude;
			// Only enemies within 800 get a marker: alpha = 1 - d/800 and scale = (alpha * 0.8 +
			// 0.2) * 2, so d 400 gives alpha 0.5 and scale 1.2.
			if (distanceToEnemy < 800f) {
				float factor = 1-distanceToEnemy/800; 
				float alpha = factor; 
				factor *= 0.8f;
				factor += 0.2f;
				
				ShowWaypoint(waypointIndex, alpha, vectorToEnemy.x, vectorToEnemy.y, directionToEnemy, factor*2);
				
				waypointIndex++;
			}
		}

		HideWaypointsAfter(waypointIndex);

		Waypoints.Clear();
	}

	/// <summary>
	/// Reuses markers by index. The index grows by one per call, so a new pooled marker is needed
	/// only when it equals the count.
	/// </summary>
	private void ShowWaypoint (int waypointIndex, float alpha, float x, float y, float directionToEnemy, float scale) {
		Waypoint waypoint = null;
		if (waypointIndex == activeWaypoints.Count) {
			waypoint = ObjectPool.instance.GetObjectForType<Waypoint>();
			activeWaypoints.Add(waypoint);
		} else {
			waypoint = activeWaypoints[waypointIndex];
		}
		
		waypoint.transform.parent = transform;
		
		waypoint.SetAlpha(alpha);
		waypoint.transform.localScale = Vector3.one * scale;
		waypoint.transform.localRotation = Quaternion.AngleAxis(directionToEnemy*Mathf.Rad2Deg, Vector3.forward);
		waypoint.transform.localPosition = new Vector3(x, y, -60);
		
	}

	/// <summary>
	/// Returns unused markers to the pool and trims the list to the ones shown this frame.
	/// </summary>
	private void HideWaypointsAfter (int waypointIndex) {
		for (int j = waypointIndex; j < activeWaypoints.Count; ++j) {
			ObjectPool.instance.PoolObject<Waypoint>(activeWaypoints[j]);
		}
		
		activeWaypoints.RemoveRange(waypointIndex, activeWaypoints.Count - waypointIndex);
	}

	public override void WaypointEnemy (Entity pEnemy) {
		Waypoints.Add(pEnemy);
	}

	/// <summary>
	/// A Matrix skin gets zero shield, so its first hit leaves -30 and kills. Flag 110 is raised on
	/// every spawn after the first.
	/// </summary>
	public void Spawn (VesselSkinType skin) {
		Reset();
		skinType = skin;
		if (skinType == VesselSkinType.Matrix) {
			startShield = 0;
			shield = 0;
		}

		Vector3 position = _transform.position;
		canMoveInAir = true;

		StopMovement();

		Vector2 pos2;
		pos2.x = position.x;
		pos2.y = position.z;

		if (gameCamera == null) {
			gameCamera = new StandardVesselCamera(pos2);
		}

		if (_firstTimeSpawned == false) {
			World.TriggerFlag(110);
		}

		UpdateVesselGfx();

		Show();


		_firstTimeSpawned = false;
		World.skillMeter.NotifyOfSpawn();
	}

	public override void DisableMovement () {
		canMove = false;
		_rigidbody.interpolation = RigidbodyInterpolation.None;
		ResetForcedVelocity();
	}

	public void DisableMovementInAir () {
		canMoveInAir = false;
		ResetForcedVelocity();
	}

	/// <summary>
	/// Starts at height 100 (scale 2.35) with no speed, so FixedUpdate lets it fall under gravity
	/// and bounce.
	/// </summary>
	public void DropFromSky () {
		_dz = 0;
		_z = 100;
		Show();
	}

	public void EnableMovement () {
		_rigidbody.interpolation = RigidbodyInterpolation.Interpolate;
		canMoveInAir = true;
		canMove = true;
		StopMovement();
	}

	/// <summary>
	/// A VelocityChange by the negated velocity stops the body at once.
	/// </summary>
	private void StopMovement () {
		_rigidbody.AddForce(-_rigidbody.velocity, ForceMode.VelocityChange);
	}

	public void ResetForcedVelocity () {
		SetForcedVelocity(Vector2.zero, false);
	}

	/// <summary>
	/// Recomputes direction and target, and how much player input survives on each axis. With
	/// decay, both axes get 1 - factor, so control returns as the push fades.
	/// </summary>
	public void SetForcedFactor(float factor) {
		forcedFactor = factor;
		forcedDirection = forcedOriginalDirection * forcedFactor;
		targetForcedVelocity = forcedDirection * forcedSpeed;
		
		invertedForcedDirection.x = 1f - Mathf.Abs(forcedDirection.x);
		invertedForcedDirection.y = 1f - Mathf.Abs(forcedDirection.y);
		
		if (forcedVelocityUseDecay) {
			invertedForcedDirection.x = 1f - factor;
			invertedForcedDirection.y = 1f - factor;
		}
	}
	/// <summary>
	/// Speeds under 0.01 count as having no direction; the factor restarts at 1.
	/// </summary>
	public void SetForcedVelocity (Vector2 vector, bool useFriction) {
		targetForcedVelocity = vector;
		forcedSpeed = targetForcedVelocity.magnitude;
		if (forcedSpeed > 0.01f) {
			forcedOriginalDirection = targetForcedVelocity.normalized;
		} else {
			forcedOriginalDirection = Vector2.zero;
		}
		forcedVelocityUseDecay = useFriction;
		forcedFactor = 1;
		SetForcedFactor(forcedFactor);
	}
	float deltaTime;
	/// <summary>
	/// Eases toward the target at rate 20 per second, closing 40% of the gap in a 0.02 s step. With
	/// decay, the factor drops by 5% every step past 0.0333 s: at 0.02 s steps, every second step,
	/// so about 90 decays (about 3.6 s) take it below 0.01 and the push resets.
	/// </summary>
	private void UpdateForcedVelocity () {
		if (dieTimer >= 0) {
			return;
		}
		forcedVelocity += (targetForcedVelocity - forcedVelocity) * forcedVelocityAcceleration * Time.deltaTime;
		
		Vector2 delta = forcedVelocity * Time.deltaTime * 2;//not sure where the extra factor of two comes from, but it seems to iniate the right speed seens as we set
		MovePosition(delta);
		
		if (forcedVelocityUseDecay) {
			decayTimer += Time.deltaTime;
			if (decayTimer > 0.0333f) {
				decayTimer = 0;
				float newFactor = forcedFactor*0.95f;
				if (newFactor <= 0.01f) {
					ResetForcedVelocity();
				} else {
					SetForcedFactor(newFactor);
				}
			}
		}
	}
	
	Vector3 acc;
	float decayTimer;
	float limit;
	float sideWaysLimit;
	float backupLimit;
	float factor;
	
	bool treadmillActivated;
	Vector3 treadmillPushVector;

	/// <summary>
	/// The push lasts only until the next Update clears the flag.
	/// </summary>
	public void ActivateTreadmill (Vector2 pushVector) {
		treadmillActivated = true;
		treadmillPushVector = new Vector3(pushVector.x, 0, pushVector.y);
	}
}
