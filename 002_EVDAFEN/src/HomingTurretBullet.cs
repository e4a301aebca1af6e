/*
 * Homing projectile fired by HomingTurret and reused through its Dead flag. Each Update steers its
 * velocity in the x/z plane toward the vessel, caps the speed at bulletSpeed, turns the sprite to
 * face its motion, and grows and spins two overlays. Any solid collision kills it. It damages the
 * vessel at once, and after a short arming time it can also damage turrets and other enemies.
 */
using UnityEngine;

public class HomingTurretBullet : Entity
{
    /// <summary>
    /// Measured in counter units, so full width takes 5 thirtieths of a second.
    /// </summary>
    private const float timeUntilFullWidth = 5f;
    
    public float Speed = 1.0f;
    public tk2dSprite Fire;
    public tk2dSprite Overlay;
    public tk2dSprite Overlay2;

    public AudioClip dieSound;
	public float bulletSpeed;
	/// <summary>
	/// Set by Die and cleared by HomingTurret.CreateOrGetBullet when the bullet is reused.
	/// </summary>
	public bool Dead;
    private float counter;
    private float widthScale = 0;
    private float overlayAngle1;
    private float overlayAngle2;
        
    protected override void Awake()    {
        
        base.Awake();
        keepalive = true;
        Fire.transform.localScale = new Vector3(0.75f, 0.75f, 1);                                     
    }
       
    /// <summary>
    /// Restarting counter makes a reused bullet regrow its overlays and arm again before it can
    /// hurt enemies.
    /// </summary>
    public override bool PostInit() {
        keepalive = true;
        counter = 0;      
        return base.PostInit();
    }

    /// <summary>
    /// Pushes each entity within 100 units that has a non-trigger collider and a rigidbody with
    /// nonzero mass away from the bullet, with a force of 10 / mass; a mass of 2 gets a force of 5.
    /// The mass check also keeps the division from being by zero.
    /// </summary>
    private void CreateShockWave()
    {
        float radius = 100;
        var wObjects= World.FindEntitiesCloseToMaxDistance(transform.position, radius);
        foreach (var wObject in wObjects)
        {
            if (wObject.collider != null && wObject.rigidbody != null && !wObject.collider.isTrigger && wObject.rigidbody.mass != 0f)            
            {
                
                Vector3 direction = wObject.gameObject.transform.position - transform.position;
                direction = direction.normalized * (10 / wObject.gameObject.rigidbody.mass);
                wObject.rigidbody.AddForce(direction);
            }
        }

    }

	public void SetBulletSpeed(float _bulletSpeed)
	{
		// The turret passes its base speed times Difficulty capped at 1, so a base of 0.5 gives a
		// limit of 10.
		bulletSpeed = _bulletSpeed * 20;
	}
	
    public void Die()
    {
        
        // Going inactive and marking Dead makes the bullet available to the turret for reuse.
        gameObject.SetActive(false);
        Dead = true;

		ObjectPool.instance.GetObjectForType<Particle>().Play("-red", transform.position, 1.3f);
		ObjectPool.instance.GetObjectForType<Particle>().Play("-red", transform.position, 1.0f);
		
		ObjectPool.instance.GetObjectForType<Blast>().Play(transform.position, 1.7f, 3); 
        
       

        // Random.value gives the sound key a different value on each call.
        EVDAFEN.Audio.Play("DieBullet" + UnityEngine.Random.value, dieSound, transform.position);
      

    }

    void OnCollisionEnter(Collision e)
    {
        if (!e.collider.isTrigger)
        {     

            Entity ent = e.gameObject.GetComponent<Entity>();           

            // The vessel is pushed along the bullet's velocity and takes 1 damage.
            if (ent is Vessel)
            {                
                ent.rigidbody.AddForce( rigidbody.velocity);
                (ent as Vessel).ReceiveDamage(1);                

                
            }
            Die();
            // counter passes 3 about 0.1 seconds after PostInit. Before that, only the vessel can
            // be hurt.
            if (counter > 3)
            {
                if (ent is HomingTurret)
                {
                    HomingTurret enemy = (HomingTurret)ent;
                    enemy.ReceiveDamage(1, new RotationAngle(0));
                    enemy.ReceiveDamage(0, new RotationAngle(0));
                    ObjectPool.instance.GetObjectForType<Particle>().Play("_explosion", transform.position, 1.5f);
                    CreateShockWave();
                    
                }
                else if (ent is Enemy)
                {
                    Enemy enemy = ent as Enemy;
                    if (enemy.color == 1)
                    {
                        // Only enemies with color 1 are hurt, and they take 3 damage.
                        enemy.ReceiveDamage(3, new RotationAngle(0));
                    }
                }
            }

          

        }
    }

    void Update()
    {

        if (World.vessel == null)
            return;

        // Calculate the angle of the vector to change the rotation of the sprite    
        if (!World.EntityWithinScreen(this))
            World.vessel.WaypointEnemy(this);
        // The 90 degree x rotation lays the sprite flat, and the z rotation turns it to the
        // velocity's x/z heading minus PI/2.
        float angle = Mathf.Atan2(rigidbody.velocity.z, rigidbody.velocity.x) - Mathf.PI / 2;
        transform.localRotation = Quaternion.Euler(90, 0, angle * Mathf.Rad2Deg);

        // Homing adds the full x/z offset to the vessel, times bulletSpeed / 10, to the velocity
        // every frame, then clamps the result to bulletSpeed. With bulletSpeed 10 and the vessel
        // 20 units away, 20 is added before the clamp, so the velocity swings hard toward the
        // vessel.
        Vector3 direction = World.vessel.transform.position - transform.position;

        direction.x *= bulletSpeed / 10;
        direction.y = 0;
        direction.z *= bulletSpeed / 10;
        
        rigidbody.velocity += direction;

        float mag = rigidbody.velocity.magnitude;
        if (mag > bulletSpeed)
        {
            rigidbody.velocity = rigidbody.velocity.normalized * bulletSpeed;
        }

        // widthScale ramps from 0 to 1 over the first 5 counts and then stays at 1.
        widthScale = counter / timeUntilFullWidth;
        if (widthScale > 1)
            widthScale = 1;
        counter += Time.deltaTime * 30;
        // The overlays spin at 6 and 3 radians per second (0.2 and 0.1 per count).
        overlayAngle1 += 0.2f * Time.deltaTime * 30;
        overlayAngle2 += 0.1f * Time.deltaTime * 30;

        Overlay.transform.localScale = new Vector3(0.5f * widthScale, 0.5f * widthScale, 1);
        Overlay.transform.localRotation = Quaternion.Euler(0, 0, overlayAngle1 * Mathf.Rad2Deg);

        Overlay2.transform.localScale = new Vector3(0.3f * widthScale, 0.3f * widthScale, 1);
        Overlay2.transform.localRotation = Quaternion.Euler(0, 0, overlayAngle2 * Mathf.Rad2Deg);
    }

    void SetSize(float size)    {
        // size is a diameter; the capsule's radius is set to half of it.
        var col = (collider as CapsuleCollider);
        col.radius = size / 2;
    }    
}
