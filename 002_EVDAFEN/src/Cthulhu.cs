/*
 * Runs a boss with three arms. A flag condition wakes it, and an introduction swings the arms into
 * place while the eyes fade in. The arms then sway, and the body turns them faster as each one
 * dies. Once all three are dead, a timed chain of explosions, shockwaves, debris and sounds plays
 * before the head switches sprite. Timing is counted in frame units of 1/30 second, and each
 * scripted step fires once through TimeForAction, whose record is cleared on every state change.
 * Update advances the state first, then drives each arm with the shared rotation angle.
 */
using UnityEngine;
using System.Collections.Generic;


public class Cthulhu : Entity
{
    private enum CthulhuState
    {
        CTHULHU_SLEEPING,
        CTHULHU_INTRODUCTION,
        CTHULHU_SWAYING,
        CTHULHU_MEGAEXPLOSION
    }
    #region ATTRIBUTES

    public tk2dSprite Head;
    public tk2dSprite LeftEye;
    public tk2dSprite RightEye;

    public CthulhuArm arm1;
    public CthulhuArm arm2;
    public CthulhuArm arm3;

    public AudioClip spottedSound;
    public AudioClip explodeSound;
    public AudioClip dieSound;
    public AudioClip attack1;
    public AudioClip attack2;

    /// <summary>
    /// Frame-unit clock for the introduction and explosion scripts; reset to 0 when the explosion
    /// starts.
    /// </summary>
    float currFrame = 0f;

    /// <summary>
    /// Advances only while swaying and is compared against repeatingActionValueCounter to time the
    /// attack sounds.
    /// </summary>
    float currAttackFrame = 0f;
    #endregion
    float _eyeAlpha = 0f;
    /// <summary>
    /// Writing this pushes the value into both eye sprites' alpha, so fades only need to set the
    /// property.
    /// </summary>
    public float eyeAlpha { 
        get { return _eyeAlpha; } 
        set
        {
            _eyeAlpha = value;
            if (LeftEye != null)
                LeftEye.color = new Color(1f, 1f, 1f, _eyeAlpha);
            if (RightEye != null)
                RightEye.color = new Color(1f, 1f, 1f, _eyeAlpha);
        }
    }

    float armsAngle = 0f;
    /// <summary>
    /// Frame numbers of the current state's script that have already fired.
    /// </summary>
    Dictionary<int, bool> stateTimeFlag = new Dictionary<int, bool>();

    /// <summary>
    /// Last threshold that fired, and the next one; the next grows by 280 after each sound, so
    /// attack sounds come every 280 frame units, about 9.3 seconds.
    /// </summary>
    int repeatingActionValue = 0; 
    int repeatingActionValueCounter = 280;

    FlagCondition activateEvent;

    CthulhuState _state = CthulhuState.CTHULHU_SLEEPING;
    /// <summary>
    /// Setting the state clears the fired-frame record, so the next state's script can reuse the
    /// same frame numbers.
    /// </summary>
    CthulhuState state { get { return _state; } set { _state = value; stateTimeFlag.Clear(); } }

    /// <summary>
    /// Returns true exactly once per frame number per state, on the first call where the clock has
    /// reached it. Because it tests "reached" rather than "equal", a step still fires if a slow
    /// frame skips past its number, and the order of these calls within one update does not matter.
    /// </summary>
    bool TimeForAction(int StateFrame)
    {
        if (currFrame < StateFrame)
            return false;
        if (stateTimeFlag.ContainsKey(StateFrame))
            return false;
        stateTimeFlag.Add(StateFrame, true);
        return true;
    }

    protected override void Awake()
    {
        base.Awake();
        // The second and third arms are clones of the first, placed at the body's origin with the
        // same starting rotation.
        arm2 = (Instantiate(arm1.gameObject) as GameObject).GetComponent<CthulhuArm>();
        arm2.transform.parent = transform;
        arm2.transform.localPosition = Vector3.zero;
        arm2.transform.localRotation = arm1.transform.localRotation;

        arm3 = (Instantiate(arm1.gameObject) as GameObject).GetComponent<CthulhuArm>();
        arm3.transform.parent = transform;
        arm3.transform.localPosition = Vector3.zero;
        arm3.transform.localRotation = arm1.transform.localRotation;

        // Each arm gets a swaying centre angle and an introduction angle; the outer arms start
        // mirrored at ±45 degrees and travel to ±120.
        arm1.Setup(this, -120, -45);
        arm2.Setup(this, 120, 45);
        arm3.Setup(this, 0, 0);

        keepalive = true;

        activateEvent = new FlagCondition(111, 1);
        activateEvent.Callback += OnActivateEvent;

        // Starts one below the first threshold of 280, so the first attack sound plays about one
        // frame unit into swaying.
        currAttackFrame = 279;

    }
    void OnStart()
    {
        eyeAlpha = 0f;
    }
    protected override void OnDestroy()
    {
        base.OnDestroy();
        // The null check and reset keep a second call from touching the condition again.
        if (activateEvent != null)
        {
            activateEvent.Callback -= OnActivateEvent;
            activateEvent.Dispose();
            activateEvent = null;
        }
    }
    void UpdateState()
    {
        switch (state)
        {
            case CthulhuState.CTHULHU_INTRODUCTION:
                // At 30 units per second, the arms start moving at 30 (1 s) and swaying begins at
                // 90 (3 s).
                currFrame += Time.deltaTime * 30;

                if (TimeForAction(30))
                {
                    arm1.TransitTo(CthulhuArm.CthulhuArmState.CTHULHUARM_INTRODUCTION);
                    arm2.TransitTo(CthulhuArm.CthulhuArmState.CTHULHUARM_INTRODUCTION);
                    arm3.TransitTo(CthulhuArm.CthulhuArmState.CTHULHUARM_INTRODUCTION);
                }
                if (TimeForAction(90))
                {
                    // Changing state clears the fired-frame record; the arms move to swaying in
                    // the same update.
                    state = CthulhuState.CTHULHU_SWAYING;
                    arm1.TransitTo(CthulhuArm.CthulhuArmState.CTHULHUARM_SWAYING);
                    arm2.TransitTo(CthulhuArm.CthulhuArmState.CTHULHUARM_SWAYING);
                    arm3.TransitTo(CthulhuArm.CthulhuArmState.CTHULHUARM_SWAYING);
                }
                // Adds 0.01 per update, so the eyes are fully visible after 100 updates, then held
                // at 1.
                eyeAlpha += 0.01f;
                if (eyeAlpha > 1)
                    eyeAlpha = 1;
                break;

            case CthulhuState.CTHULHU_SWAYING:
                // Waits until all three arms report dead; currFrame is reset so the explosion
                // script counts from zero.
                if (DeadArms() == 3)
                {
                    state = CthulhuState.CTHULHU_MEGAEXPLOSION;
                    currFrame = 0;
                }
                break;

            case CthulhuState.CTHULHU_MEGAEXPLOSION:
                // The explosion script runs from frame 0 to 62, about 2 seconds. Steps are written
                // out of time order, but each fires when the clock reaches it: frame 3 fires
                // before frame 5, even though it is written after 25.
                if (TimeForAction(0))
                {
                    SpawnExplosion(transform.position);
                    SpawnDebrisParticles(transform.position);
                    World.TriggerFlag(100);
                    EVDAFEN.Audio.Play("explodeSound " + Random.value, explodeSound, transform.position);
                }
                if (TimeForAction(5)) SpawnExplosion(transform.position + p2d(80, 80));
                if (TimeForAction(10)) SpawnExplosion(transform.position + p2d(-80, 80));
                if (TimeForAction(15))
                {
                    SpawnExplosion(transform.position + p2d(0, -80));
                    World.TriggerFlag(100);
                    EVDAFEN.Audio.Play("explodeSound " + Random.value, explodeSound, transform.position);
                }
                if (TimeForAction(20)) SpawnExplosion(transform.position + p2d(0, 0));
                if (TimeForAction(25))
                {
                    SpawnExplosion(transform.position + p2d(-80, -80));
                    SpawnDebrisParticles(transform.position);
                    World.TriggerFlag(100);
                    EVDAFEN.Audio.Play("explodeSound " + Random.value, explodeSound, transform.position);
                }
                if (TimeForAction(3)) { SpawnExplosion(transform.position + p2d(40, 40)); SpawnMegaShockwaveInverted(transform.position + p2d(18, 0), true); }
                if (TimeForAction(12))
                {
                    SpawnExplosion(transform.position + p2d(-40, 40));
                    World.TriggerFlag(100);
                    EVDAFEN.Audio.Play("explodeSound " + Random.value, explodeSound, transform.position);
                }
                if (TimeForAction(17)) SpawnExplosion(transform.position + p2d(0, -40));
                if (TimeForAction(23)) SpawnExplosion(transform.position + p2d(0, 0));
                if (TimeForAction(27)) SpawnExplosion(transform.position + p2d(-40, -40));

                if (TimeForAction(30))
                {
                    SpawnExplosion(transform.position);
                    World.TriggerFlag(100);
                    EVDAFEN.Audio.Play("explodeSound " + Random.value, explodeSound, transform.position);
                }
                if (TimeForAction(35)) SpawnExplosion(transform.position + p2d(80, 80));
                if (TimeForAction(40))
                {
                    SpawnExplosion(transform.position + p2d(-80, 80));
                    SpawnDebrisParticles(transform.position);
                    World.TriggerFlag(100);
                    EVDAFEN.Audio.Play("explodeSound " + Random.value, explodeSound, transform.position);
                }
                if (TimeForAction(45)) SpawnExplosion(transform.position + p2d(0, -80));
                if (TimeForAction(50)) SpawnExplosion(transform.position + p2d(0, 0));
                if (TimeForAction(55))
                {
                    SpawnExplosion(transform.position + p2d(-80, -80));
                    World.TriggerFlag(100);
                    EVDAFEN.Audio.Play("explodeSound " + Random.value, explodeSound, transform.position);
                }
                if (TimeForAction(33)) SpawnExplosion(transform.position + p2d(40, 40));
                if (TimeForAction(43))
                {
                    SpawnExplosion(transform.position + p2d(-40, 40));
                    SpawnDebrisParticles(transform.position);
                    World.TriggerFlag(100);
                    EVDAFEN.Audio.Play("explodeSound " + Random.value, explodeSound, transform.position);
                }
                if (TimeForAction(47)) { SpawnExplosion(transform.position + p2d(0, -40)); SpawnMegaShockwaveInverted(transform.position + p2d(18, 0), false); }
                if (TimeForAction(53))
                {
                    SpawnExplosion(transform.position + p2d(0, 0));
                    World.TriggerFlag(100);
                    EVDAFEN.Audio.Play("explodeSound " + Random.value, explodeSound, transform.position);
                }
                if (TimeForAction(57)) SpawnExplosion(transform.position + p2d(-40, -40));

                // At 60 the final large explosion fires; at 62 the eyes go dark, the head sprite
                // changes and the death sound plays.
                if (TimeForAction(60))
                {
                    SpawnMegaExplosion(transform.position + p2d(18, 0));
                    World.TriggerFlag(101);
                }
                if (TimeForAction(62))
                { 
                    eyeAlpha = 0f;
                    Head.spriteId = Head.GetSpriteIdByName("cthulhu-head/1");
                    EVDAFEN.Audio.Play("dieSound " + Random.value, dieSound, transform.position);
                    World.TriggerFlag(99);
                }
                // Incremented after the checks, so on the first explosion update the clock is
                // still 0 and the frame-0 step fires at once.
                currFrame += Time.deltaTime * 30;
                break;
        }
    }

    /// <summary>
    /// Maps a 2D offset onto the X/Z plane, leaving Y at 0.
    /// </summary>
    Vector3 p2d(int x, int y) { return new Vector3(x, 0, y); }

    public void SpawnMegaShockwaveInverted(Vector3 p, bool inverse)
    {
        // The first wave, at frame 3, is inverted; the one at frame 47 is not.
        var sw = ObjectPool.instance.GetObjectForType<Shockwave>().Play("Big", p, 0.5f, 60);
        if (inverse)
            sw.Inverse();
    }

    public void SpawnExplosion(Vector3 spawnPosition)
    {
        ObjectPool.instance.GetObjectForType<Particle>().Play("_explosion", spawnPosition, 1.5f);
    }

    /// <summary>
    /// Spawns 30 large debris pieces, then a triple-scale explosion at the same point.
    /// </summary>
    public void SpawnMegaExplosion(Vector3 spawnPosition)
    {
        SpawnMegaDebrisParticles(spawnPosition);
        ObjectPool.instance.GetObjectForType<Particle>().Play("_explosion", spawnPosition, 3);
    }

    public void SpawnDebrisParticles(Vector3 spawnPosition)
    {
        for (int x = 0; x < 10; x++)
        {
            SpawnDebrisParticleAndSize(spawnPosition, 1f);
        }
    }

    public void SpawnMegaDebrisParticles(Vector3 spawnPosition)
    {
        for (int x = 0; x < 30; x++)
        {
            SpawnDebrisParticleAndSize(spawnPosition, 2f);
        }
    }

    public Vector3 Point2dRandomOrientation()
    {
        return randomRotation2d().ToVector3();
    }

    public RotationAngle randomRotation2d()
    {
        return new RotationAngle(Random.Range(0f, Mathf.PI * 2f)); 
    }

    /// <summary>
    /// Picks a random direction and moves the start point 20 to 30 units that way. It plays one of
    /// three debris variants (Random.Range's integer upper bound is exclusive, giving 1 to 3) at a
    /// scale from size to size + 0.5. The same direction and a value from 100 to 300 go to
    /// Particle.Play. Arms route their debris through here too.
    /// </summary>
    public void SpawnDebrisParticleAndSize(Vector3 spawnPosition, float size)
    {
        RotationAngle diff = new RotationAngle(Random.value * Mathf.PI * 2);
        spawnPosition += diff.ToVector3() * (Random.value * 10 + 20);
        float scale = size + Random.value * 0.5f;

        Particle p = ObjectPool.instance.GetObjectForType<Particle>();

        if (p == null)
        {
            Debug.LogError("Could not create <Particle> from objectpool.");
            return;
        }

        p.Play("_debris" + Random.Range(1, 4), spawnPosition, scale, Random.value * 200f + 100f, true, diff);
    }

    /// <summary>
    /// Fires once when currAttackFrame reaches StateFrame; it remembers only the last threshold, so
    /// the caller must move to a new threshold after each true result.
    /// </summary>
    bool TimeForRepeatingAction(int StateFrame)
    {
        if (currAttackFrame < StateFrame)
            return false;

        if (repeatingActionValue == StateFrame)
            return false;
        repeatingActionValue = StateFrame;
        return true;
    }

    void Update()
    {
        UpdateState();
        if (arm1 != null)
            arm1.UpdateArm(armsAngle);
        if (arm2 != null)
            arm2.UpdateArm(armsAngle);
        if (arm3 != null)
            arm3.UpdateArm(armsAngle);
        if (state == CthulhuState.CTHULHU_SWAYING)
        {
            // Rotation speed grows with dead arms: 0.4 degrees per frame unit with none dead (12
            // degrees per second), 0.8 with one and 1.2 with two, times 1.2 in expert mode.
            armsAngle += (0.4f * (1+DeadArms())) * (UserSettings.I.expert ? 1.2f : 1f) * Time.deltaTime * 30;
            currAttackFrame += Time.deltaTime * 30;
            if (TimeForRepeatingAction(repeatingActionValueCounter))
            {
                repeatingActionValueCounter += 280;
                if (Random.value > 0.5)
                    EVDAFEN.Audio.Play("attack1" + Random.value, attack1);
                else
                    EVDAFEN.Audio.Play("attack2" + Random.value, attack2);
            }

        }
    }

    /// <summary>
    /// Counts arms whose three joints are all destroyed; arm1 must be set, while the cloned arms
    /// are null-checked.
    /// </summary>
    int DeadArms()
    {
        int nr = 0;
        if (arm1.IsArmDead())
            nr++;
        if (arm2 != null && arm2.IsArmDead())
            nr++;
        if (arm3 != null && arm3.IsArmDead())
            nr++;

        return nr;
    }

    /// <summary>
    /// Raised by the flag condition set up in Awake; starts the introduction and plays the spotted
    /// sound.
    /// </summary>
    void OnActivateEvent()
    {
        state = CthulhuState.CTHULHU_INTRODUCTION;
        EVDAFEN.Audio.Play("spottedSound", spottedSound, transform.position);
    }

    /// <summary>
    /// Solid contact with the player costs the vessel one damage point on each collision start.
    /// </summary>
    void OnCollisionEnter(Collision e)
    {
        if (e.gameObject.CompareTag("Player"))
        {
            World.vessel.ReceiveDamage(1);
        }
    }
}
