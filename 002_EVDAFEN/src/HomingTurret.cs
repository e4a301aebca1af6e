/*
 * Three-hit enemy turret that sleeps until the vessel comes within activationRadius or an alert
 * flag fires; it then unfolds, aims and shoots homing bullets. Update drives a state machine
 * through TransitToState: sleeping, then activated (the base opens and the tower scales in), then
 * aiming (the tower turns toward the vessel, a charge glow grows and a bullet is fired each reload
 * cycle), then dead. Bullets come from a reusable list filled by CreateOrGetBullet, and
 * NumberOfAliveBullets caps how many fly at once. Timers advance by Time.deltaTime * 30, so they
 * count thirtieths of a second.
 */
using UnityEngine;
using System.Collections.Generic;


public class HomingTurret : Enemy
{
   

    /// <summary>
    /// The values follow the order the turret moves through its states.
    /// </summary>
    public enum HomingTurretState
    {
        HOMINGTURRET_SLEEPING = 0,
        HOMINGTURRET_ACTIVATED = 1,    
        HOMINGTURRET_START_AIMING = 2,
		HOMINGTURRET_DEAD =  3,
    };

    public tk2dSprite Base;
    public tk2dSprite Turret;
    public tk2dSprite Fire;
    public AudioClip turretFireSound;
    public AudioClip turretChargeSound;
    public AudioClip turretOpenSound;
    public HomingTurretBullet BulletPrefab;
    
    private FlagConditionChanged alertEvent;
    public HomingTurretState turretState = HomingTurretState.HOMINGTURRET_SLEEPING;    
     // State machine

	 
	//Parameters 
    private int alertEventFlag = 0;
    /// <summary>
    /// Firing pauses while this many bullets from this turret are alive.
    /// </summary>
    private int maxAliveBullets;    
    private bool activated = false;
    private bool charging = false;
    /// <summary>
    /// Set once the opening tower animation reaches frame 3, so that animation is not advanced
    /// again.
    /// </summary>
    private bool stopturretFrameInc = false;
    private float animationSpeed;    
    /// <summary>
    /// Aim direction in radians in the x/z plane. -PI/2 points the tower along negative z.
    /// </summary>
    private float angle = -Mathf.PI/2;
    private float bulletspeed;
    /// <summary>
    /// Base bullet speed from the parameters. UpdateFire derives both the launch speed and the
    /// homing speed limit from it.
    /// </summary>
    private float originalBulletSpeed;
    private float _baseFrame = 0;
    private float _turretFrame = 0;
    private float activationRadius;    
    private float _turretScale = 0;
    /// <summary>
    /// Each setter also shows the sprite frame for the value's integer part, so 2.7 shows frame 2
    /// and fractional steps can animate smoothly.
    /// </summary>
    public float turretFrame {get{return _turretFrame;} set { _turretFrame = value; Turret.spriteId = Turret.GetSpriteIdByName("homingturret_tower/" + (int)_turretFrame);}}
    public float baseFrame { get { return _baseFrame; } set { _baseFrame = value; Base.spriteId = Base.GetSpriteIdByName("homingturret/" + (int)_baseFrame); } }        
    /// <summary>
    /// Scales the tower uniformly in x and y: 0 hides it and 1 is full size.
    /// </summary>
    public float turretScale { get { return _turretScale; } set { _turretScale = value; Turret.transform.localScale = new Vector3(_turretScale, _turretScale, 1); } }

    private List<HomingTurretBullet> firedBullets;
    /// <summary>
    /// Charge-and-fire counter in thirtieths of a second. It is set to -29 on entering the aiming
    /// state.
    /// </summary>
    private float currFrame;
    private float reloadTime;
    private float loadingScale;
    protected override void Awake()
    {
        base.Awake();
        firedBullets = new List<HomingTurretBullet>();
        // A bullet is made and killed at once, leaving one dead, inactive entry in firedBullets
        // for the first shot to reuse.
        var bull = CreateOrGetBullet();
        bull.Die();
    }

    protected override void OnDestroy ()
    {
        base.OnDestroy ();

        if (alertEvent != null)
        {
            alertEvent.Callback -= OnAlertEvent;
            alertEvent.Dispose();
            alertEvent = null;
        }
    }

    protected override void Start ()    
	{         
        base.Start();
		
		maxHealth = 3;
        Health = maxHealth;

        // Flag 0 is used when the turret does not listen; the subscription below is made either
        // way.
        if (GetParameterBool("listensToAlert"))        
            alertEventFlag = GetParameterInt("alertFriendsTriggerFlag");
        else
            alertEventFlag = 0;        

		alertEvent = new FlagConditionChanged(alertEventFlag);
        
		alertEvent.Callback += OnAlertEvent;         
			
		animationSpeed = 0.5f;
        angle = -Mathf.PI/2;



        reloadTime = GetParameterFloat("reloadTime");        
        maxAliveBullets = GetParameterInt("maxAliveBullets");
        activationRadius = GetParameterFloat("activationRadius");
        bulletspeed = GetParameterFloat("bulletspeed");
        originalBulletSpeed = bulletspeed;


        turretScale = 0;
        turretFrame = 0;
        removeFromWorldOnDeath = false;        

        invincibleTimerMax = 0;        
		color = 1;
		baseFrame = 0;        
        activated = false;
        charging = false;
        // The charge glow starts at zero size and grows only while charging in the aiming state.
        Fire.transform.localScale = new Vector3(0, 1, 0);
        Turret.transform.localRotation = Quaternion.Euler(0, 0, angle * Mathf.Rad2Deg + 90);

    }

    public override void ReceiveDamage(int damage, RotationAngle impactDirectionRadian)
    {
        base.ReceiveDamage(damage, impactDirectionRadian);
        // The tower frame tracks damage. At Health 3 it is frame 3, the fully opened frame, and
        // each hit moves it one frame further, up to 6 at Health 0.
        turretFrame = 6 - Health;
    }

    private void TransitToState(HomingTurretState newstate)
    {

        // The state is stored before the alert flag fires. OnAlertEvent only wakes a sleeping
        // turret, so it ignores this turret's own alert, while others listening on the flag still
        // wake.
        turretState = newstate;

        if (newstate == HomingTurretState.HOMINGTURRET_ACTIVATED)
        {
            World.TriggerFlag(GetParameterInt("alertFriendsTriggerFlag"));
        }

        if (newstate == HomingTurretState.HOMINGTURRET_DEAD)
        {
            // Every bullet this turret has fired that is still alive dies with it.
            foreach (var bullet in firedBullets)
            {
                if (! bullet.Dead)
                {
                    bullet.Die();
                }
            }
            baseFrame = 11;
            Turret.renderer.enabled = false;
            Fire.renderer.enabled = false;
            World.TriggerFlag(dieFlag);
        }

        if (newstate == HomingTurretState.HOMINGTURRET_START_AIMING)
        {
            // Starting below zero delays the first charge by 29 counts, about one second.
            currFrame = -29;
        }

    }


    private void OnAlertEvent()
    {
        // Alerts only wake sleeping turrets. Turrets that are opening, aiming or dead ignore them.
        if (turretState == HomingTurretState.HOMINGTURRET_SLEEPING)
        {
            TransitToState(HomingTurretState.HOMINGTURRET_ACTIVATED);
        }
    }

    /// <summary>
    /// Turns angle toward the vessel by a fraction of the remaining gap on each call. The sign of
    /// dot, taken against the perpendicular, gives the turn direction. dot2 is the cosine between
    /// aim and target, clamped to 0..1, so Acos gives 0 to PI/2, and any target more than 90
    /// degrees away turns at the PI/2 rate. For example, a target 90 degrees off gives a diff of
    /// about 1.571 and a step of about 0.063 radians.
    /// </summary>
    private void UpdateRotation()
    {
        Vector2 vectorToTarget = EVDAFEN.Math.Delta2d(World.vessel.transform.position, this.transform.position).normalized;        
        Vector2 perpendicular = new Vector2(-vectorToTarget.y, vectorToTarget.x); ;
        Vector2 drivingDirection = new Vector2(Mathf.Cos(angle), Mathf.Sin(angle));

        float dot = perpendicular.x * drivingDirection.x + drivingDirection.y * perpendicular.y;               

        float dot2 = Mathf.Max(
            Mathf.Min(
                (vectorToTarget.x * drivingDirection.x + vectorToTarget.y * drivingDirection.y),
                1.0f),
             0.0f
            );

        

        float diff = Mathf.Min(Mathf.Acos(dot2) * 1, 3.1415926f) * ((dot > 0.0f) ? -1f : 1f);
        
        

        // The step is applied per Update call and is not scaled by deltaTime.
        angle += 0.04f * diff;
        Turret.transform.localRotation = Quaternion.Euler(0, 0, angle * Mathf.Rad2Deg + 90); // + 90 because the sprite is facing upwards, Mathf.Rad2Deg to change rad to deg

    }

    private void SpawnShockwave(Vector3 wPos)
    {
        Shockwave ring = ObjectPool.instance.GetObjectForType<Shockwave>();
        ring.Play("Big", wPos, 0.5f, 12);
    }

    /// <summary>
    /// Counts bullets that are not dead in the reuse list, which holds every bullet this turret has
    /// ever made.
    /// </summary>
    private int NumberOfAliveBullets()
    {
        int aliveBullets = 0;
        foreach (var p in  firedBullets)
        {                              
            if (! p.Dead )
            {
                aliveBullets++;
            }
            
        }

        return aliveBullets;
    }

    private void UpdateFire()
    {                            
        // Launch speed scales with the full World.Difficulty. The limit passed to SetBulletSpeed
        // uses Difficulty capped at 1, and the bullet's Update clamps its velocity to that limit.
        bulletspeed = originalBulletSpeed* World.Difficulty ;
        float hspeed = bulletspeed;
        Vector2 hvelocity = new Vector2(Mathf.Cos(angle), Mathf.Sin(angle)) * hspeed;
        Vector3 wposition = transform.position;

        // hvelocity / hspeed is the unit aim direction, so the bullet spawns 56 units (8 * 7) out
        // along the barrel in x/z, not at the player.
        Vector2 playerPosition = (new Vector2(wposition.x + hvelocity.x / hspeed * 8 * 7, wposition.z + hvelocity.y / hspeed * 8 * 7));        
        HomingTurretBullet blt = CreateOrGetBullet();
        
		float factor = Mathf.Min(World.Difficulty, 1.0f);
		blt.rigidbody.velocity = hvelocity;
		blt.transform.parent = transform.parent;
		// The bullet takes the turret's parent and sits 0.5 above the turret.
		blt.transform.position = new Vector3(playerPosition.x, transform.position.y + 0.5f, playerPosition.y);		
		blt.SetBulletSpeed(originalBulletSpeed * factor);
		blt.PostInit();
		EVDAFEN.Audio.Play("homingturretfire", turretFireSound, transform.position);
    }

    /// <summary>
    /// Reuses the first dead bullet by reactivating it and clearing Dead. A new bullet is
    /// instantiated and added only when none is dead, so the list never shrinks and grows to the
    /// most bullets needed at once.
    /// </summary>
    private HomingTurretBullet CreateOrGetBullet()
    {
        // Get a Dead bullet      
        foreach (var p in firedBullets)
        {
            if (p.Dead)            
            {
                p.gameObject.SetActive(true);
                p.Dead = false;                
                return p;
            }
        }
        // Bullet list didn't contain any dead bullets
        HomingTurretBullet bullet = Instantiate(BulletPrefab) as HomingTurretBullet;
        firedBullets.Add(bullet);

        return bullet;
    }
    
    public override void Update()
    {
        
        base.Update();


        // Without a vessel there is nothing to wake for or aim at, so the state machine is
        // skipped.
        if (World.vessel == null)
            return;

        // Waking by distance only applies while sleeping. Because of the else-if chain, the
        // activated branch first runs on the following frame.
        if (
            (transform.position - World.vessel.transform.position).magnitude < activationRadius
            && turretState == HomingTurretState.HOMINGTURRET_SLEEPING
        )
        {
            TransitToState(HomingTurretState.HOMINGTURRET_ACTIVATED);
        }

        else if (turretState == HomingTurretState.HOMINGTURRET_ACTIVATED)
        {
            if (!activated)
            {
                EVDAFEN.Audio.Play("turretOpenSound", turretOpenSound);
                activated = true;
            }

            // baseFrame advances 15 frames per second (0.5 * 30) and stops once it reaches 10.
            // From frame 7 the tower grows by 1.875 per second, so it reaches full size about 0.53
            // seconds later, and aiming begins.
            if (baseFrame < 10)
            {
                baseFrame += animationSpeed * Time.deltaTime * 30;
            }
            if (baseFrame >= 7)
            {
                turretScale +=  0.125f * animationSpeed * Time.deltaTime * 30;
                if (turretScale > 1)
                {
                    turretScale = 1;
                    TransitToState(HomingTurretState.HOMINGTURRET_START_AIMING);
                }
            }
        
        }

        else if (turretState == HomingTurretState.HOMINGTURRET_START_AIMING)
        {
			// Death is handled only in the aiming state. After the change, no branch matches DEAD,
			// so Update does nothing more.
			if (isDead)
			{
				this.TransitToState(HomingTurretState.HOMINGTURRET_DEAD);
				return;
			}

            if (!stopturretFrameInc && turretFrame < 3)
            {
                turretFrame += animationSpeed * Time.deltaTime * 30;
                if (turretFrame >= 3)
                {
                    turretFrame = 3;
                    stopturretFrameInc = true;
                }
            }            
            
            UpdateRotation();

            // At the bullet cap the counter resets and the glow hides, so charging starts from
            // zero once a bullet dies.
            if (NumberOfAliveBullets() >= maxAliveBullets)
            {
                loadingScale = 0;
                currFrame = 0;
                Fire.transform.localScale = new Vector3(loadingScale, loadingScale, 1);
            }

            else
            {
                // With reloadTime R, a cycle is 30 * R counts: no glow for the first 10 * R,
                // charging after that, and a shot once the count passes 30 * R.
                if (currFrame > reloadTime * 30)
                {
                    currFrame = 0;
                    UpdateFire();
                }

                else
                {
                    if (currFrame > reloadTime * 10)
                    {
                        if (!charging)
                        {
                            EVDAFEN.Audio.Play("turretChargeSound", turretChargeSound);
                            charging = true;
                        }
                        // Example with R = 1: at count 20 the ratio is 10/30 = 0.33, doubled to
                        // 0.67; at count 25 it is 0.5, doubled to full size 1.0. Past 0.5 the
                        // value is mirrored and pulled down further each frame, so the glow
                        // shrinks just before firing, but never below 0.
                        loadingScale = (currFrame - reloadTime * 10)/(reloadTime*30);
                        if (loadingScale > 0.5)
                        {
                            loadingScale = 1.0f - loadingScale;
                            loadingScale -= 1.5f * (0.5f - loadingScale) * Time.deltaTime * 30;
                            if (loadingScale < 0)
                            {
                                loadingScale = 0;
                            }
                        }
                        loadingScale *= 2;
                    }
                    else
                    {
                        loadingScale = 0;
                        // Clearing charging here lets the charge sound play again on the next
                        // cycle.
                        charging = false;
                    }
                    Fire.transform.localScale = new Vector3(loadingScale, loadingScale, 1);
                }
                currFrame += Time.deltaTime * 30;
            }
            
        }

        
    }
}
