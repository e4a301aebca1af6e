/*
 * Runs a four-segment enemy that steers toward the player's vessel and can only be destroyed by
 * damaging every segment. Each frame the head's heading turns toward the vessel and its speed
 * eases toward a target speed. Satisfy then lays the segments out as a chain behind the head.
 * Bullet hits arrive from each FishPart through its Hit event and raise that joint's damage count.
 * When all four counts reach maxHealth, Destruct stops the body and kills every part. The target
 * speed moves from slow to fast once, when a flag fires, when the fish comes on screen, or on the
 * first update if no flag is configured.
 */
using UnityEngine;
using System;
 
public class Fish : Enemy {
  /// <summary>
  /// The loops here index part directly, so the part array needs at least this many entries.
  /// </summary>
  private const int FISH_NUM_JOINTS      = 4;
  private const int FISH_NUM_ATTACK_SOUND= 6;
  private const int FISH_NUM_DIE_SOUND   = 2;
  private const int FISH_NUM_INJURED_SOUND = 6;
  /// <summary>
  /// A cooldown in seconds, tracked separately for each joint, so a burst of bullets counts as one
  /// hit.
  /// </summary>
  private const float minTimeBetweenHits = 0.5f;

  public AudioClip damageSound;
  public AudioClip explodeSound;
  public AudioClip[] attackSound;
  public AudioClip[] dieSound;
	public AudioClip[] injuredSound;
 
  public tk2dSprite Head;
  public FishPart[] part;
 
  private float targetSpeed;
 
  public float SpeedTweak = 15;
  /// <summary>
  /// Weight pulling each segment's angle toward the angle of the one before it; at 0.001 a segment
  /// keeps almost all of its own heading.
  /// </summary>
  public float Stiff = 0.001f;
 
  private bool   firstTime;
  private Vector3 direction;

  //flags
  private FlagCondition activateEvent;

  //params
  private float fastModeSpeed;
  private float speed;
  private bool wakeupWhenOnScreen;

  /// <summary>
  /// Hits taken per joint, from 0 (undamaged) to 3; FishPart uses 4 only for its dead graphic.
  /// </summary>
  float[] jointLastTimeHit = new float[FISH_NUM_JOINTS]; 
  int[]   jointHealth      = new int[FISH_NUM_JOINTS];
 
  private bool destroyed;
  
  protected override void Awake() {
    base.Awake();
    // Start later replaces this with the alwaysAlive parameter.
    alwaysAlive = true;
  }

  protected override void Start() {
    base.Start();

    for (int i=0; i<FISH_NUM_JOINTS; ++i) {
      // Reparenting stops the segments from inheriting the head's transform, because Satisfy
      // places them in world space each frame.
      part[i].transform.parent = transform.parent;
      part[i].index = i;
      part[i].UpdateGfx(jointHealth[i]);
    }

    maxHealth = 3;
    speed = GetParameterFloat("speed");
    targetSpeed = GetParameterFloat("slowModeSpeed");
    fastModeSpeed = GetParameterFloat("fastModeSpeed");
    
    wakeupWhenOnScreen = GetParameterBool("wakeupWhenOnScreen");
    alwaysAlive = GetParameterBool("alwaysAlive");

    firstTime = true;
    destroyed = false;
    // The head starts out heading along negative x.
    direction.x = -1;
    direction.y = 0;
    
    // With no activation flag configured, activateEvent stays null and Update activates the fish
    // on its first frame instead.
    if(GetParameterInt("activateEvent") != 0) {
      activateEvent = new FlagCondition(GetParameterInt("activateEventFlag"), 1);
      activateEvent.Callback += OnActivateEvent;
    }

    foreach (var p in part) {
      p.Hit += OnHitPart;
    }
  }

  protected override void OnDestroy() {
    base.OnDestroy();
    if(activateEvent != null) {
      activateEvent.Callback -= OnActivateEvent;
      activateEvent.Dispose();
      activateEvent = null;
    }
  }

  void OnHitPart(int i, Transform pTransform) {
    // For example, a hit at 10.0 s is counted, one at 10.3 s is ignored, and one at 10.6 s is
    // counted.
    if(jointLastTimeHit[i] + minTimeBetweenHits < Time.time) {
      jointLastTimeHit[i] = Time.time;
    }
    else return;

    // A joint at 3 no longer plays effects or changes; Update destroys the fish once all joints
    // reach maxHealth.
    if(jointHealth[i] < 3) {
      SpawnExplosion(pTransform.position);
      EVDAFEN.Audio.Play("part" + UnityEngine.Random.value, damageSound);
      EVDAFEN.Audio.PlayRandom("partinj" + UnityEngine.Random.value, injuredSound);
      
      World.TriggerFlag(100);

      jointHealth[i] = Mathf.Min(3, jointHealth[i] + 1);
      part[i].UpdateGfx(jointHealth[i]);
    }
  }

  public override bool PostInit() {
    // If the base class handles the call by returning true, the joint state is not reset.
    if(base.PostInit()) return true;

    for(int i = 0; i < FISH_NUM_JOINTS; ++i) {
      jointLastTimeHit[i] = 0;
      jointHealth[i] = 0;
    }

    return false;
  }

  void OnActivateEvent() {    
    // Comparing against fastModeSpeed makes the switch and the attack sound happen only once.
    if(targetSpeed != fastModeSpeed) {
      Debug.Log("Start Fish");
      
      targetSpeed = fastModeSpeed;
      EVDAFEN.Audio.PlayRandom("fishAttack" + UnityEngine.Random.value, attackSound);
    }
  }
  
  public override void Update() {
    // While the world is paused, even the base update is skipped.
    if (!World.IsRunning) {
      return;
    }

    base.Update();

    if(wakeupWhenOnScreen && targetSpeed != fastModeSpeed && World.EntityWithinScreen(this)) OnActivateEvent();
    
    // firstTime stops this fallback activation from repeating on later frames.
    if(activateEvent == null && firstTime) {
      OnActivateEvent();
      firstTime = false;
    }
    
    bool canDestruct = true;
    for(int i = 0; i < FISH_NUM_JOINTS; ++i)
      if(jointHealth[i] < maxHealth) canDestruct = false;

    if(!destroyed) {
      // While the fish is off screen, the vessel is asked to show a waypoint to it.
      if(!World.EntityWithinScreen(this) && World.vessel != null)
        World.vessel.WaypointEnemy(this);

      if(canDestruct)
        Destruct();
      else {
        Satisfy();
        UpdateNormalMovement();
      }
    }
  }
  
  /// <summary>
  /// Rotates a vector 90 degrees in the xz plane and keeps y; for example (1,0,0) becomes (0,0,1).
  /// </summary>
  Vector3 Vector3Perpendicular(Vector3 v) {
    return new Vector3(-v.z, v.y, v.x);
  }

  void SetWorldPos(Vector3 pos) {
    transform.position = pos;  
  }
  void SetVelocity(Vector3 pos) {
    rigidbody.velocity = pos;  
  }
 
  void UpdateNormalMovement() {
    var vessel = World.vessel as StandardVessel;
    if(vessel == null || !vessel.canMove) return;

    var pos   = vessel.transform.position; 
    
    var fPos   = transform.position;
    // This vector points from the vessel to the fish, so subtracting its component along the
    // perpendicular turns the heading toward the vessel.
    var fDir  = fPos - pos;
    fDir.Normalize();
    var up    = Vector3Perpendicular(direction);
    var val   = Mathf.Clamp(fDir.x * up.x + fDir.z * up.z, -1, 1);
    // The turn step is scaled by deltaTime times 30, so it matches 0.07 per frame at 30 fps
    // regardless of frame rate.
    direction += up * (0.07f * -val * Time.deltaTime * 30);
    direction.Normalize();
      
    // Difficulty is capped at 1 and scales both the target speed and how quickly speed approaches
    // it.
    var m      = Mathf.Min(World.Difficulty, 1);
    var target = targetSpeed * m; 
    
    var fPos2 = new Vector3();
    fPos2.x = direction.x;
    fPos2.z = direction.z;
    
    // With target 10, speed 0, deltaTime 1/30 and m 1, speed becomes about 1.67 after one frame.
    speed += (target - speed) * Time.deltaTime * 5 * m;
    var newPos = fPos2 * speed;
    SetVelocity(newPos * SpeedTweak);
        
    float tempSpriteRotation = Mathf.Atan2(direction.z, direction.x);
        
    // The heading angle is converted to degrees and offset by 90 to rotate the head sprite, which
    // lies flat after the 90-degree x rotation.
    Head.transform.localRotation = Quaternion.Euler(90, 0, tempSpriteRotation * Mathf.Rad2Deg + 90);
  }
    
  void SpawnSparks(RotationAngle angle) {
    SpawnSpark(angle, 0.7f);
    // The second spark points the opposite way, half a turn from the first.
    RotationAngle temp = new RotationAngle(angle.Angle - Mathf.PI);
    SpawnSpark(temp, 0.7f);
  }
    
  void SpawnSpark(RotationAngle spriteRotation, float f) {
    var spawnPosition = transform.position;
    Vector3 velocityVector = spriteRotation.ToVector3();
        
    // Offset emitter
    spawnPosition += velocityVector * 60f;
        
    float speed = 2.0f;

    var particle = ObjectPool.instance.GetObjectForType<Particle>();
    particle.Play("_sparks", spawnPosition, speed, false, spriteRotation);
  }
  
  void Satisfy() {    
    Entity prev   = this;
    // The chain starts from the angle opposite the heading, so the segments trail behind the head.
    var eye       = WithinPi2(EVDAFEN.Math.CreateRotationFromDirection(-direction));
 
    for(int i = 0; i < FISH_NUM_JOINTS; ++i) {   
      var part         = this.part[i];   
      // Each segment's current angle is measured from the segment before it, starting with the
      // head.
      var targetDir   = EVDAFEN.Math.CreateRotationFromDirection(part.transform.position - prev.transform.position);  
      targetDir           = AdjustAngle(WithinPi2(targetDir), eye);
      // After AdjustAngle, both angles are within pi of each other, so this blend goes the short
      // way round and does not swing through a full turn.
      targetDir           = WithinPi2(targetDir * (1 - Stiff) + Stiff * eye);  
      Vector3 tempVector  = new RotationAngle(targetDir + Mathf.PI / 2f).ToVector3();
      
      part.transform.localRotation = Quaternion.Euler(0, -targetDir * Mathf.Rad2Deg, 0);
      // Each segment is set a fixed 75 units from the one before it, which keeps the chain length
      // constant.
      part.transform.position      = prev.transform.position + tempVector * 75.0f;

      eye  = targetDir;
      prev = part;
    }
  }
  
  /// <summary>
  /// Shifts an angle by 2*pi so it lies within pi of prevAngle; angle 6.1 with prevAngle 0.2
  /// becomes about -0.18.
  /// </summary>
  float AdjustAngle(float angle, float prevAngle) {
    float delta = angle - prevAngle;

    if (delta < -Mathf.PI) {
      angle += 2 * Mathf.PI;
    } else if (delta > Mathf.PI) {
      angle += -2 * Mathf.PI;
    }
    
    return angle;
  }
  
  /// <summary>
  /// Wraps an angle into 0 to 2*pi; -0.5 becomes about 5.78.
  /// </summary>
  float WithinPi2(float angle) {
    while (angle < 0) {
      angle += 2 * Mathf.PI;
    }

    while (angle > 2 * Mathf.PI) {
      angle += -2 * Mathf.PI;
    }
    
    return angle;
  }
  
  void SpawnDebrisParticles(Vector3 spawnPosition) {
    for (int  i = 0; i < 10; i++) {
      SpawnDebrisParticleAndSize(spawnPosition, 1f);
    }
  }
  
  void SpawnDebrisParticleAndSize(Vector3 spawnPosition, float size) {
    // The integer overload of Range excludes its upper bound, so the names end in 1, 2 or 3.
    var spriteName       = "_debris" + UnityEngine.Random.Range(1, 4);
    var spriteRotation   = RotationAngle.Random();
    Vector3 velocityVector = spriteRotation.ToVector3();

    // Add randomness
    spawnPosition       += velocityVector * (UnityEngine.Random.value * 10f + 20f);
    // Scale falls between size and size + 0.5, and acceleration between 100 and 300.
    var scale        = size + UnityEngine.Random.value * 0.5f;
    var acceleration = UnityEngine.Random.value * 200f + 100f;

    var particle = ObjectPool.instance.GetObjectForType<Particle>();
    particle.Play(spriteName, spawnPosition, scale, acceleration, true, spriteRotation);
  }
  
  void SpawnShockwave(Vector3 wPos) {
    ObjectPool.instance.GetObjectForType<Shockwave>().Play("Big", wPos, 0.5f, 12);
  }
  void SpawnExplosion(Vector3 wPos) {
    ObjectPool.instance.GetObjectForType<Particle>().Play("_explosion", wPos, 1.5f);
  }
 
  /// <summary>
  /// Clearing velocity and disabling the collider stops both movement and further hits after the
  /// fish is destroyed.
  /// </summary>
  void Destruct() {    
    destroyed = true;
    this.collider.enabled = false;
    this.rigidbody.freezeRotation = true;
    this.rigidbody.velocity = Vector3.zero;
    
    for(int i = 0; i < FISH_NUM_JOINTS; ++i) {
      var wPos = part[i].transform.position;
      SpawnShockwave(wPos);
      SpawnDebrisParticles(wPos);
      EVDAFEN.Audio.Play("fishexp" + UnityEngine.Random.value, explodeSound);
      EVDAFEN.Audio.PlayRandom("fishdie" + UnityEngine.Random.value, dieSound);

      World.TriggerFlag(GetParameterInt("dieEventFlag"));
      World.TriggerFlag(100);

      SpawnExplosion(wPos);
      part[i].Die();
      Head.spriteId = Head.GetSpriteIdByName("fish-head/1");
    }
  }
  
}
