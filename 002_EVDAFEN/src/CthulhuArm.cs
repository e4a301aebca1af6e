/*
 * Drives one three-segment boss arm. Setup builds a chain of three bars, each parented to the
 * last, whose joints take bullet hits until every joint is out of health. The owning boss calls
 * UpdateArm each frame with a shared rotation. The arm eases its root toward its start angle
 * during the introduction, then sways on a sine wave while the outer two segments follow a
 * phase-shifted swing whose strength ramps up. Once all joints are gone, Render plays a
 * 50-frame-unit death sequence that explodes and hides the arm from the tip back to the root.
 */
using System.Collections.Generic;
using UnityEngine;



public class CthulhuArm : Entity
{
    public enum CthulhuArmState
    {
        CTHULHUARM_SLEEPING,
        CTHULHUARM_INTRODUCTION,
        CTHULHUARM_SWAYING
    }

    const float maxAngleEndArmsSpeed = 40;
    const float maxSwayingDegrees = 40;


    public CthulhuBar[] Bars;

    public AudioClip damageSound;
    public AudioClip dieSound;

    public AudioClip explodeSound;

    public float Tweak = 0.6f;

    /// <summary>
    /// Sprite numbers per bar index: the intact bar, the broken bar, and the base joint light that
    /// GetJointHealthSpriteOffset adds to.
    /// </summary>
    int[] arms = new int[] { 1, 4, 0 };
    int[] armsBroke = new int[] { 3, 6, 2 };
    int[] joints = new int[] { 8, 4, 0 };
    int[] jointHealth;
    int[] barHealth;

    /// <summary>
    /// Hit cooldown in frame units. It only counts down while swaying, so joints ignore hits until
    /// the arm sways.
    /// </summary>
    float cooldown;
    float jointCooldown;

    float angle1;
    float angle2;
    float angle3;
    float startAngle;
    CthulhuArmState state = CthulhuArmState.CTHULHUARM_SLEEPING;

    /// <summary>
    /// Zero means not yet set; the first swaying update stores Time.time here.
    /// </summary>
    float swayingStartTime;
    float angle2Speed;
    float angle3Speed;

    Cthulhu parent;


    float difficulty;
    /// <summary>
    /// Must run before any UpdateArm. Missing bars 1 and 2 are cloned from bar 0, and each bar
    /// hangs 100 units up its parent's local Y axis, so the three form a chain. Each joint starts
    /// with 3 health and each bar with 1.
    /// </summary>
    public void Setup(Cthulhu pParent, float _startAngle, float _introductionAngle)
    {
        parent = pParent;
        barHealth = new int[3];
        jointHealth = new int[3];

        difficulty = UserSettings.I.expert ? 1.2f : 1f;
        for (int b = 1; b < 3; b++)
        {
            if (Bars[b] == null)
                Bars[b] = (Instantiate(Bars[0].gameObject) as GameObject).GetComponent<CthulhuBar>();
        }
        for (int i = 0; i < 3; i++)
        {
            if (i > 0)
            {
                Bars[i].transform.parent = Bars[i - 1].transform;
                Bars[i].transform.localRotation = Quaternion.identity;
                Bars[i].transform.localPosition = new Vector3(0, 100, 0);
            }
            jointHealth[i] = 3;
            barHealth[i] = 1;
            Bars[i].Setup();
            Bars[i].cthulhuJoint.Hit += OnHitJoint;
            Bars[i].cthulhuJoint.SetIndex(i);
            UpdateBarSprite(i);
            UpdateJointSprite(i);
        }
        startAngle = _startAngle;
        angle1 = _introductionAngle;
        angle2 = angle3 = 0;
        // A single swaying update at 30 fps or more removes 0.1 frame units, so in practice the
        // cooldown stops only a second hit from counting within one update.
        cooldown = 0.1f;
        jointCooldown = cooldown;
    }

    /// <summary>
    /// A counted hit spawns debris, an explosion, the damage sound and flag 100 at the joint, and
    /// once the whole arm is dead its bars stop hurting the player. Sprites refresh on every hit,
    /// counted or not.
    /// </summary>
    void OnHitJoint(int i)
    {
        
        if (JointCollision(i))
        {
            var pos = Bars[i].Joint.transform.position;
            SpawnDebrisParticles(pos);
            SpawnExplosion(pos);
            //broken joint sound
            EVDAFEN.Audio.Play("jointDamage " + Random.value, damageSound, pos);
            World.TriggerFlag(100);
            if (IsArmDead())
            {
                Bars[0].doesDamage = false;
                Bars[1].doesDamage = false;
                Bars[2].doesDamage = false;
            }
        }
        UpdateBarSprite(i);
        UpdateJointSprite(i);
    }

    void UpdateBarSprite(int i)
    {
        if (barHealth[i] <= 0)
        {
            Bars[i].Bar.spriteId = Bars[i].Bar.GetSpriteIdByName("cthulhu-arms/" + armsBroke[i].ToString());
            Bars[i].cthulhuJoint.light.SetRenderersEnabled(false);
        }
        else
        {
            Bars[i].Bar.spriteId = Bars[i].Bar.GetSpriteIdByName("cthulhu-arms/" + arms[i].ToString());
        }
    }

    void UpdateJointSprite(int i)
    {
        // The sprite number is the base plus lost health: bar 1 at full health shows
        // cthulhu-lights/4 and after one hit 5, while bar 0 with no health left shows 11.
        Bars[i].Joint.spriteId = Bars[i].Joint.GetSpriteIdByName("cthulhu-lights/" + (joints[i] + GetJointHealthSpriteOffset(i)));
    }

    int GetJointHealthSpriteOffset(int i)
    {
        return 3 - jointHealth[i];
    }

    void SpawnDebrisParticles(Vector3 spawnPosition)
    {
        for (int x = 0; x < 10; x++)
        {
            SpawnDebrisParticleAndSize(spawnPosition, 1f);
        }
    }

    void SpawnDebrisParticleAndSize(Vector3 spawnPosition, float size)
    {
        parent.SpawnDebrisParticleAndSize(spawnPosition, size);

    }

    void UpdateSwaying()
    {
        // Skipped while time is paused, so the ramps and cooldown do not move.
        if (Time.deltaTime == 0)
        {
            return;
        }


        if (swayingStartTime == 0)
        {
            swayingStartTime = Time.time;
        }

        // The root swings ±40 degrees around startAngle at Tweak × difficulty radians per second:
        // 0.6 normally (a period of about 10.5 s) or 0.72 in expert (about 8.7 s).
        angle1 = startAngle + Mathf.Sin((swayingStartTime - Time.time) * Tweak * difficulty) * maxSwayingDegrees;
        angle2 = GetSwayingSpeed(2) * angle2Speed;
        angle3 = GetSwayingSpeed(3) * angle3Speed;

        if (jointCooldown > 0)
        {
            jointCooldown -= Time.deltaTime * 30f;
        }

        // Segment 2's gain ramps by 2 per frame unit and reaches 40 in 20 units (about 0.67 s).
        // Only then does segment 3 ramp by 1 per unit, taking 40 more. The clamp sets the exact
        // maximum, which the equality test relies on.
        if (angle2Speed < maxAngleEndArmsSpeed)
        {
            angle2Speed += 2f * Time.deltaTime * 30f;
            if (angle2Speed > maxAngleEndArmsSpeed)
            {
                angle2Speed = maxAngleEndArmsSpeed;
            }
        }
        if ((angle2Speed == maxAngleEndArmsSpeed) && (angle3Speed < maxAngleEndArmsSpeed))
        {
            angle3Speed += 1f * Time.deltaTime * 30f;
            if (angle3Speed > maxAngleEndArmsSpeed)
            {
                angle3Speed = maxAngleEndArmsSpeed;
            }
        }
    }


    /// <summary>
    /// Returns the change in the root's sine swing between two times 0.06 s apart, phase-shifted by
    /// 30 s for arm 2 and 60 s for arm 3. In normal mode this is about -1.44 × cos of the shifted
    /// phase (40 × 0.6 × 0.06); times a gain of 40, the segment bends up to about 57.6 degrees.
    /// </summary>
    float GetSwayingSpeed(float arm)
    {
        //if arm 2, previous =1
        arm--;
        float curtime = arm * 30;
        float previoustime = (arm - 0.002f) * 30f;
        float currMathcalc = Mathf.Sin((swayingStartTime - (Time.time - curtime)) * Tweak * difficulty) * maxSwayingDegrees;
        float prevMathcalc = (Mathf.Sin((swayingStartTime - (Time.time - previoustime)) * Tweak * difficulty) * maxSwayingDegrees);

        return prevMathcalc - currMathcalc;
    }

    /// <summary>
    /// Moves angle1 toward startAngle at 1.8 degrees per frame unit and clamps on arrival. The
    /// outer arms cover 75 degrees in about 42 units, before the boss switches to swaying 60 units
    /// after starting them.
    /// </summary>
    void UpdateIntroduction()
    {
        if (startAngle != angle1)
        {
            if (startAngle - angle1 > 0)
            {
                angle1 += 1.8f * Time.deltaTime * 30f;
                if (angle1 > startAngle)
                {
                    angle1 = startAngle;
                }
            }
            else
            {
                angle1 -= 1.8f * Time.deltaTime * 30f;
                if (angle1 < startAngle)
                {
                    angle1 = startAngle;
                }
            }
        }

    }

    public void UpdateArm(float armsAngle)
    {
        if (state == CthulhuArmState.CTHULHUARM_SWAYING)
        {
            UpdateSwaying();
        } else if (state == CthulhuArmState.CTHULHUARM_INTRODUCTION)
        {
            UpdateIntroduction();
        }

        // All rotations are negated around local Z. Render runs on every call, so the death
        // sequence starts as soon as the arm dies.
        transform.localRotation = Quaternion.Euler(0, 0, (angle1+armsAngle) * -1);
        Bars[1].transform.localRotation = Quaternion.Euler(0f, 0f, -angle2);
        Bars[2].transform.localRotation = Quaternion.Euler(0f, 0f, -angle3);
        Render();
    }

    public void TransitTo(CthulhuArmState newstate)
    {
        state = newstate;
    }

    public bool IsArmDead()
    {
        // True only when all three joints are at zero health; this also ends contact damage and
        // lets Render begin the death sequence.
        return jointHealth[0] <= 0 && jointHealth[1] <= 0 && jointHealth[2] <= 0;
    }

    void dontRenderJoint(int i)
    {
        Bars[i].Joint.renderer.enabled = false;
    }

    void dontRenderBar(int i)
    {
        Bars[i].Bar.renderer.enabled = false;
    }

    Dictionary<int, bool> stateTimeFlag = new Dictionary<int, bool>();
    /// <summary>
    /// Same once-per-frame-number rule as the boss's version, but on the death clock, and its
    /// record is never cleared.
    /// </summary>
    bool TimeForAction(int StateFrame)
    {
        if (currExplosionFrame < StateFrame)
            return false;
        if (stateTimeFlag.ContainsKey(StateFrame))
            return false;
        stateTimeFlag.Add(StateFrame, true);
        return true;
    }

    int repeatingActionValue = -1;
    /// <summary>
    /// With everySecondFrameCounter stepping by 2 after each true result, this fires about every 2
    /// frame units and catches up one step per call after a long frame. Starting at -1 lets
    /// threshold 0 fire on the first call.
    /// </summary>
    bool TimeForRepeatingAction(int StateFrame)
    {
        if (currExplosionFrame < StateFrame)
            return false;

        if (repeatingActionValue == StateFrame)
            return false;
        repeatingActionValue = StateFrame;
        return true;
    }

    float currExplosionFrame = 0;
    int everySecondFrameCounter = 0;

    void Render()
    {
        // Does nothing until the arm is dead, and stops once the death clock passes 50 units.
        if (!IsArmDead() || currExplosionFrame > 50)
            return;
        var p3 = Bars[2].Joint.transform.position;
        var p2 = Bars[1].Joint.transform.position;
        var p1 = Bars[0].Joint.transform.position;
        var p0 = transform.position;
        var frameCounter0 = TimeForAction(0);
        var frameCounter16 = TimeForAction(16);
        var frameCounter32 = TimeForAction(32);
        var frameCounter48 = TimeForAction(48);
        var isEverySecondFrame = TimeForRepeatingAction(everySecondFrameCounter);
        if (isEverySecondFrame)
            everySecondFrameCounter += 2;

        // At 0, 16, 32 and 48 the arm is hidden from the tip inward, with the death sound at 48.
        if (frameCounter0)
            dontRenderJoint(2);
        if (frameCounter16)
        {
            dontRenderBar(2);
            dontRenderJoint(1);
        }
        if (frameCounter32)
        {
            dontRenderBar(1);
            dontRenderJoint(0);
        }
        if (frameCounter48)
        {
            dontRenderBar(0);
            EVDAFEN.Audio.Play("diearm" + Random.value, dieSound);
        }
        Vector3 diff = p2 - p3;
        // Moves from the tip joint along its bar to the next joint as the frame goes 0 to 16; the
        // later segments use the same 16-frame scale.
        float ranFactorPos = currExplosionFrame / 16;
        Vector3 randomPos = p3 + diff * ranFactorPos;
        if (frameCounter0 || frameCounter16)
        {
            SpawnShockwave(randomPos);
        }
        if (frameCounter0)
        {
            SpawnDebrisParticles(randomPos);
            EVDAFEN.Audio.Play("explodeSoundarm1" + Random.value, explodeSound, randomPos);
            World.TriggerFlag(100);
        }
        if (isEverySecondFrame && currExplosionFrame <= 16)
        {
            SpawnExplosion(randomPos);
        }
        // The second segment runs from the middle joint to the root joint over frames 16 to 32,
        // and the third from the root joint to the arm origin over 32 to 48. At frame 24 the point
        // is halfway between the middle and root joints.
        diff = p1 - p2;
        ranFactorPos = (currExplosionFrame - 16) / 16;
        randomPos = p2 + diff * ranFactorPos;
        if (frameCounter16 || frameCounter32)
        {
            SpawnShockwave(randomPos);
        }
        if (frameCounter16)
        {
            SpawnDebrisParticles(randomPos);
            EVDAFEN.Audio.Play("explodeSoundarm2" + Random.value, explodeSound, randomPos);
            World.TriggerFlag(100);
        }
        if (isEverySecondFrame && currExplosionFrame >= 16 && currExplosionFrame <= 32)
        {
            SpawnExplosion(randomPos);
        }
        diff = p0 - p1;
        ranFactorPos = (currExplosionFrame - 32) / 16;
        randomPos = p1 + diff * ranFactorPos;
        if (frameCounter32 || frameCounter48)
        {
            SpawnShockwave(randomPos);
        }
        if (isEverySecondFrame && currExplosionFrame >= 32 && currExplosionFrame <= 48)
        {
            SpawnExplosion(randomPos);
        }
        if (frameCounter32)
        {
            SpawnDebrisParticles(randomPos);
            EVDAFEN.Audio.Play("explodeSoundarm3" + Random.value, explodeSound, randomPos);
            World.TriggerFlag(100);
        }
        currExplosionFrame += Time.deltaTime * 30f;
    }

    public bool FinishedRendering()
    {
        return true;
    }

    void SpawnShockwave(Vector3 wPos)
    {
        var sw = ObjectPool.instance.GetObjectForType<Shockwave>().Play("Big", wPos, 0.5f, 12);

    }

    void SpawnExplosion(Vector3 wPos)
    {
        parent.SpawnExplosion(wPos);
    }

    /// <summary>
    /// Counts a hit only after the cooldown has run out. It restarts the cooldown even when the
    /// joint is already at zero, and then returns false. The hit that empties a joint also drops
    /// its bar's health to 0, which selects the broken sprite.
    /// </summary>
    bool JointCollision(int which)
    {
        if (jointCooldown <= 0)
        {
            jointCooldown = cooldown;
            if (jointHealth[which] > 0)
            {
                jointHealth[which]--;
            } else
            {
                return false;
            }
            if (jointHealth[which] <= 0)
            {
                barHealth[which]--;
            }

            return true;
        }

        return false;
    }
}
