/*
 * Runs enemies and bosses, each placed on a course, through the course loader, the frame loop and
 * physics, and checks how they wake, move, hurt the vessel, react to bullets and die. Each test
 * builds a course with Course, starts it with PlayCourse, then finds the spawned component with
 * Find. Time moves through Do scripts, RunUntil or single Engine.Frame calls. Shoot stands in for
 * the vessel's gun by dropping a trigger tagged as a bullet for one frame. Damage to the vessel is
 * read from its shield, and visible state from the name of the current tk2d sprite frame.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace EVDAFEN.Tests
{
    /// <summary>
    /// Enemies and bosses placed by courses and run through the loader, the frame loop and physics.
    /// A bullet is a small trigger tagged "Bullet", as the enemies know shots.
    /// </summary>
    public class EnemyTests : PlayerTest
    {
        /// <summary>
        /// A course of the given height with the vessel at pixel y vesselY.
        /// </summary>
        static Course Course(int height, int vesselY)
        {
            // The vessel is placed at x 224. Later tests park it at z equal to minus this pixel y,
            // for example z -1120 for a vessel at pixel y 1120, so a course's pixel y appears as a
            // negative z in the world.
            return new Course(height).Entity(224, vesselY, EVDAFEN.Tests.Course.VesselStart);
        }

        static T Find<T>() where T : Object
        {
            // Returns the first loaded object of the type, or null if none exists, so it only
            // serves courses that place a single entity of that type.
            return Object.FindObjectOfType<T>();
        }

        /// <summary>
        /// A bullet at the point for one frame.
        /// </summary>
        static void Shoot(Vector3 at)
        {
            // The bullet is built from scratch rather than taken from the game, so only its tag
            // and trigger collider tell the enemies that they were shot.
            GameObject bullet = new GameObject("TestBullet");
            bullet.tag = Constants.TagBullet;
            // A kinematic rigidbody is needed because Unity reports trigger contacts only when at
            // least one of the two colliders has a rigidbody, and being kinematic keeps it from
            // falling or being pushed.
            bullet.AddComponent<Rigidbody>().isKinematic = true;
            SphereCollider c = bullet.AddComponent<SphereCollider>();
            c.radius = 4f;
            c.isTrigger = true;
            bullet.transform.position = at;
            // One frame lets physics see the overlap and deliver the trigger event while the
            // bullet is in place.
            Engine.Frame(1f / 30f);
            Object.Destroy(bullet);
            // Destroy only takes effect at the end of the frame, so a second frame removes the
            // bullet before the next Shoot places another one at the same spot.
            Engine.Frame(1f / 30f);
        }

        static string SpriteName(tk2dBaseSprite sprite)
        {
            // Returns the name of the frame the sprite currently shows, which the tests use to
            // read damage and death stages.
            return sprite.GetCurrentSpriteDef().name;
        }

        [Fact]
        public void CthulhuWakesSwaysLosesItsArmsToBulletsAndExplodes()
        {
            // Cthulhu sits at pixel y 500, far from the vessel at 1120, so it stays asleep until
            // its flag is triggered.
            StandardVessel vessel = PlayCourse(Course(20, 1120).Entity(224, 500, EVDAFEN.Tests.Course.Cthulhu));
            Cthulhu cthulhu = Find<Cthulhu>();
            CthulhuArm[] arms = { cthulhu.arm1, cthulhu.arm2, cthulhu.arm3 };
            Quaternion asleep = arms[0].transform.localRotation;
            Do("wait 1");
            Assert.Equal(asleep, arms[0].transform.localRotation);

            // Placing the vessel 70 units from Cthulhu's centre makes it touch the boss, and the
            // test expects one contact to take the shield down to 30.
            vessel.transform.position = cthulhu.transform.position + new Vector3(0f, 0f, -70f);
            Do("wait 0.2");
            Assert.Equal(30, vessel.shield);
            vessel.transform.position = new Vector3(224f, vessel.transform.position.y, -1120f);

            int shakes = 0, ends = 0;
            // The counters register before the wake flag, so no shake or end signal from this run
            // is missed.
            new FlagConditionChanged(100).Callback += () => shakes++;
            new FlagConditionChanged(99).Callback += () => ends++;
            World.TriggerFlag(111);
            Do("wait 3.5");
            // Two samples half a second apart show that the arm keeps moving instead of settling
            // into a new fixed pose.
            Quaternion swaying = arms[0].transform.localRotation;
            Do("wait 0.5");
            Assert.NotEqual(swaying, arms[0].transform.localRotation);
            Assert.NotEqual(asleep, arms[2].transform.localRotation);

            foreach (CthulhuArm arm in arms)
            {
                for (int hit = 0; hit < 3; hit++)
                {
                    // Each arm gets three rounds of one shot at each of its three joints, nine
                    // shots per arm and 27 in all.
                    for (int joint = 0; joint < 3; joint++) Shoot(arm.Bars[joint].Joint.transform.position);
                }
                Assert.True(arm.IsArmDead());
                Assert.All(arm.Bars, bar => Assert.False(bar.doesDamage));
                // Arm three must still be alive while arms one and two are shot down, which shows
                // that the arms die separately.
                if (arm != arms[2]) Assert.False(arms[2].IsArmDead());
            }
            // Each of the 27 shots is expected to have raised the shake flag at least once.
            Assert.True(arms[2].Bars[0].doesDamage == false && shakes >= 27);
            // After the last arm dies, the end flag must fire exactly once within 2.5 seconds, and
            // the head must show its final frame.
            Do("wait 2.5");
            Assert.Equal(1, ends);
            Assert.Equal("cthulhu-head/1", SpriteName(cthulhu.Head));
            Assert.False(arms[0].Bars[0].Bar.renderer.enabled);
            AssertNoScriptErrors();
        }

        [Fact]
        public void MurtyWakesHurtsIsStunnedGoesThroughItsFrenzyAndDiesThroughMurtyDying()
        {
            // The key-value pairs after the entity type are its properties: dieFlag sets flag 31
            // to be raised on death, next to the alwaysAlive setting.
            Course course = Course(30, 1500).Entity(224, 800, EVDAFEN.Tests.Course.Murty, "dieFlag", "31", "alwaysAlive", "1");
            // Wall tiles are placed in columns 1 to 5 of row 18.
            for (int col = 1; col <= 5; col++) course.Tile(col, 18, EVDAFEN.Tests.Course.Wall);
            StandardVessel vessel = PlayCourse(course);
            MurtyHellicasterEntity murty = Find<MurtyHellicasterEntity>();
            Do("wait 1");
            Assert.Equal("MurtyStandby", murty.state.CurrentStateAsString());
            // A parking spot away from Murty, used between the contacts so that the vessel is hit
            // only once each time.
            Vector3 behindTheWall = new Vector3(224f, vessel.transform.position.y, -1700f);

            // Coming within 250 units wakes Murty, and the state must already read MurtyActivating
            // after the vessel is moved away again.
            vessel.transform.position = murty.transform.position + new Vector3(0f, 0f, -250f);
            Do("wait 0.1");
            vessel.transform.position = behindTheWall;
            Assert.Equal("MurtyActivating", murty.state.CurrentStateAsString());
            Do("wait 1");
            // Touching the right arm's blade for 0.1 seconds is expected to cost exactly one hit,
            // leaving the shield at 30.
            vessel.transform.position = murty.rightArm.Hand.blade.transform.position;
            Do("wait 0.1");
            vessel.transform.position = behindTheWall;
            Assert.Equal(30, vessel.shield);

            Shoot(murty.transform.position);
            // One bullet takes Murty down to 14 health.
            Assert.Equal(14, murty.Health);
            Vector3 stunned = murty.transform.position;
            Do("wait 0.3");
            // After the hit Murty holds still for at least 0.3 seconds and moves again by 0.8
            // seconds, which shows a stun of limited length.
            Assert.Equal(stunned, murty.transform.position);
            Do("wait 0.5");
            Assert.NotEqual(stunned, murty.transform.position);

            List<string> states = new List<string> { "MurtyActivating" };
            // Records each state only when it differs from the last one recorded, so the list
            // holds the order of transitions, not one entry per frame. It gives up after 60
            // seconds.
            RunUntil(() =>
            {
                string now = murty.state.CurrentStateAsString();
                if (now != states[states.Count - 1]) states.Add(now);
                return now == "MurtyDeactivating";
            }, 60f);
            Assert.Equal(new[] { "MurtyActivating", "MurtyPrepareFrenzy", "MurtyWarning", "MurtyFrenzy", "MurtyDeactivating" }, states);

            int flags = 0;
            new FlagConditionChanged(101).Callback += () => flags++;
            new FlagConditionChanged(102).Callback += () => flags++;
            new FlagConditionChanged(31).Callback += () => flags++;
            // Dealing the 14 remaining health at once takes Murty to zero. IsDead holds at once,
            // while the switch to MurtyDying is seen only after a frame.
            murty.ReceiveDamage(14, new RotationAngle(0f));
            Assert.True(murty.IsDead);
            Do("wait 0.1");
            Assert.Equal("MurtyDying", murty.state.CurrentStateAsString());
            Do("wait 3");
            // Flags 101, 102 and 31 together must fire three callbacks within three seconds of
            // death.
            Assert.Equal(3, flags);
            Assert.Equal("murty_broken", SpriteName(murty.body));
            Assert.True(murty.rightArm.isDead && murty.leftArm.Hand.isDead);
            AssertNoScriptErrors();
        }

        [Fact]
        public void TheFishWakesOnItsFlagChasesHurtsAndDiesWhenEveryPartHasTakenThreeHits()
        {
            // With slowModeSpeed 0 the fish stays still until flag 12 raises its activate event,
            // and flag 13 is raised as its die event.
            StandardVessel vessel = PlayCourse(Course(20, 1120).Entity(224, 500, EVDAFEN.Tests.Course.Fish,
                "slowModeSpeed", "0", "fastModeSpeed", "6", "activateEvent", "1", "activateEventFlag", "12", "dieEventFlag", "13"));
            Fish fish = Find<Fish>();
            Vector3 start = fish.transform.position;
            Do("wait 1");
            Assert.Equal(start, fish.transform.position);

            World.TriggerFlag(12);
            Do("wait 1");
            // After one second at fastModeSpeed 6, the fish must have moved more than 50 units
            // toward negative z.
            Assert.True(fish.transform.position.z < start.z - 50f);

            vessel.transform.position = fish.part[3].transform.position;
            Do("wait 0.1");
            Assert.Equal(30, vessel.shield);
            vessel.transform.position = new Vector3(224f, vessel.transform.position.y, -1120f);

            int died = 0;
            new FlagConditionChanged(13).Callback += () => died++;
            // Each round shoots every part once. The cap shows fish-parts/16 after round 1 and 17
            // after round 2, then 19 after round 3, when the fish dies.
            for (int hit = 1; hit <= 3; hit++)
            {
                // The die flag must stay silent until the third round is over.
                Assert.Equal(0, died);
                foreach (FishPart part in fish.part) Shoot(part.transform.position);
                Assert.Equal("fish-parts/" + (hit < 3 ? hit + 15 : 19), SpriteName(fish.part[0].Cap));
                Do("wait 0.5");
            }
            // The test expects four die-flag callbacks in total after the third round.
            Assert.Equal(4, died);
            Assert.Equal("fish-head/1", SpriteName(fish.Head));
            Assert.All(fish.part, part => Assert.False(part.collider.enabled));
            AssertNoScriptErrors();
        }

        [Fact]
        public void TheFishWakesWhenOnScreen()
        {
            // Placed at pixel y 900, close to the vessel at 1120, the fish must move within a
            // second without flag 12 ever being triggered, because wakeupWhenOnScreen is set.
            PlayCourse(Course(20, 1120).Entity(224, 900, EVDAFEN.Tests.Course.Fish, "slowModeSpeed", "0", "fastModeSpeed", "6", "wakeupWhenOnScreen", "1", "activateEvent", "1", "activateEventFlag", "12"));
            Vector3 start = Find<Fish>().transform.position;
            Do("wait 1");
            Assert.NotEqual(start, Find<Fish>().transform.position);
        }

        [Fact]
        public void HomingTurretsWakeAlertFireTheirMaximumHurtTheVesselAndEachOther()
        {
            StandardVessel vessel = PlayCourse(Course(30, 1300)
                .Entity(224, 700, EVDAFEN.Tests.Course.HomingTurret, "activationRadius", "500", "alertFriendsTriggerFlag", "20",
                    "reloadTime", "0.5", "maxAliveBullets", "2", "bulletspeed", "5")
                .Entity(224, 1000, EVDAFEN.Tests.Course.HomingTurret, "listensToAlert", "1", "alertFriendsTriggerFlag", "20",
                    "maxAliveBullets", "0", "activationRadius", "0", "dieFlag", "30")
                .Entity(96, 800, EVDAFEN.Tests.Course.HomingTurret, "activationRadius", "200", "maxAliveBullets", "1", "bulletspeed", "5"));
            // Sorting by -z orders the turrets by pixel y, so index 0 is the one at 700, index 1
            // the one at x 96 and y 800, and index 2 the alert listener at 1000 that carries
            // dieFlag 30.
            HomingTurret[] turrets = Object.FindObjectsOfType<HomingTurret>().OrderBy(t => -t.transform.position.z).ToArray();
            int died = 0;
            new FlagConditionChanged(30).Callback += () => died++;
            Do("wait 0.5");
            Assert.All(turrets, t => Assert.Equal(HomingTurret.HomingTurretState.HOMINGTURRET_SLEEPING, t.turretState));
            // Tilting briefly moves the vessel within the 500-unit radius of turret 0, which then
            // raises the alert flag. The listener wakes on that alert, while turret 1, with a
            // 200-unit radius, keeps sleeping.
            Do("tilt 0 0.2", "wait 0.4", "tilt 0 0", "wait 0.1");
            Assert.NotEqual(HomingTurret.HomingTurretState.HOMINGTURRET_SLEEPING, turrets[0].turretState);
            Assert.NotEqual(HomingTurret.HomingTurretState.HOMINGTURRET_SLEEPING, turrets[2].turretState);
            Assert.Equal(HomingTurret.HomingTurretState.HOMINGTURRET_SLEEPING, turrets[1].turretState);

            int most = 0;
            // Tracks the largest number of live turret bullets seen at once while the listener is
            // shot down by turret 0's bullets.
            RunUntil(() =>
            {
                most = Mathf.Max(most, Object.FindObjectsOfType<HomingTurretBullet>().Count(b => !b.Dead));
                return turrets[2].IsDead;
            }, 30f);
            // Turret 0 allows at most two live bullets, and the listener fires none, so the peak
            // must be exactly two.
            Assert.Equal(2, most);
            Do("wait 0.1");
            Assert.Equal(HomingTurret.HomingTurretState.HOMINGTURRET_DEAD, turrets[2].turretState);
            Assert.Equal(1, died);
            Assert.Equal("homingturret/11", SpriteName(turrets[2].Base));
            // The shield still reads 60, so no bullet reached the vessel during that phase.
            Assert.Equal(60, vessel.shield);

            // Moving to x 96 near pixel y 950 brings the vessel within 200 units of turret 1 so
            // that it wakes and fires on it.
            vessel.transform.position = new Vector3(96f, vessel.transform.position.y, -950f);
            RunUntil(() => vessel.shield < 60);
            AssertNoScriptErrors();

            HomingTurretBullet shot = null;
            // Waits for a live bullet that is actually moving, since a bullet at rest gives no
            // direction to compare with.
            RunUntil(() => (shot = Object.FindObjectsOfType<HomingTurretBullet>().FirstOrDefault(b => !b.Dead && b.rigidbody.velocity.sqrMagnitude > 1f)) != null);
            Vector3 travel = Vector3.Scale(shot.rigidbody.velocity, new Vector3(1f, 0f, 1f));
            Engine.Frame(1f / 30f);
            // After one frame, the bullet's up axis must point along its horizontal velocity,
            // within one degree.
            Assert.InRange(Vector3.Angle(shot.transform.up, travel), 0f, 1f);
        }

        [Fact]
        public void HomingTurretBulletsStrikeARedGeneratorAndLeaveABlueOneUnhurt()
        {
            int died = 0;
            new FlagConditionChanged(31).Callback += () => died++;
            // The same course is played twice, once with each generator colour, and the die-flag
            // counter is shared across both runs.
            foreach (string colour in new[] { "red", "blue" })
            {
                PlayCourse(Course(20, 1120)
                    .Entity(224, 500, EVDAFEN.Tests.Course.HomingTurret, "activationRadius", "700", "maxAliveBullets", "1", "bulletspeed", "5")
                    .Entity(224, 800, EVDAFEN.Tests.Course.Generator, "color", colour, "dieFlag", "31"));
                Do("wait 6");
            }
            // Only one of the two runs may raise the die flag, and the generator found afterwards
            // must still have health 3.
            Assert.Equal(1, died);
            Assert.Equal(3, Find<Generator>().Health);
        }

        [Fact]
        public void AGeneratorTakesThreeHitsShowingTheDamageAndStaysWhenDead()
        {
            PlayCourse(Course(20, 1120).Entity(224, 800, EVDAFEN.Tests.Course.Generator, "color", "red"));
            Generator generator = Find<Generator>();
            for (int hit = 1; hit <= 3; hit++)
            {
                Shoot(generator.transform.position);
                // Each hit advances the damage frame by one, from entity_generator_red/1 to /3.
                Assert.Equal("entity_generator_red/" + hit, SpriteName(generator.Gfx));
                Do("wait 0.5");
            }
            Assert.True(generator.IsDead);
            Assert.Equal(0, generator.Health);
            // Finding the generator after its death shows that the object is kept in the scene.
            Assert.NotNull(Find<Generator>());
        }

        [Fact]
        public void WindmillArmsHurtTheVesselAndTurnWithTheDifficulty()
        {
            StandardVessel vessel = PlayCourse(Course(20, 1120)
                .Entity(224, 800, EVDAFEN.Tests.Course.Windmill, "numberofrods", "3", "numberofbullets", "5", "bulletspacing", "20", "rotationspeed", "1"));
            Windmill windmill = Find<Windmill>();
            Assert.Equal(3, windmill.Arms.transform.childCount);
            // Three rods with five bullets each give 15 bullet components.
            Assert.Equal(15, windmill.GetComponentsInChildren<WindmillBullet>().Length);
            World.SetDifficultyTo(1.5f);
            Do("wait 0.1");
            // The arms are expected to have turned by an angle proportional to difficulty times
            // elapsed time, so the difficulty of 1.5 speeds the turn up by half. The tolerance is
            // half a degree.
            Quaternion expected = Quaternion.AngleAxis(1.5f * Time.time * 30f * -3.275f, Vector3.forward);
            Assert.True(Quaternion.Angle(expected, windmill.Arms.transform.localRotation) < 0.5f);

            Do("tilt 0 0.2", "wait 0.55", "tilt 0 0");
            // Fails if no arm hits the vessel within five seconds.
            RunUntil(() => vessel.shield < 60, 5f);
            AssertNoScriptErrors();
        }

        [Fact]
        public void DN2WindmillSwaysWithTheDifficultyAndTakesItsSilhouette()
        {
            PlayCourse(Course(20, 1120).Entity(224, 500, EVDAFEN.Tests.Course.DN2Windmill, "numberofrods", "2", "numberofbullets", "4", "bulletspacing", "20",
                "constantSpeed", "1", "swayingMin", "-30", "swayingMax", "30", "texture", "1"));
            DN2WindmillEntity windmill = Find<DN2WindmillEntity>();
            // With texture set to 1, every sprite in the windmill uses a windmill_shadow frame.
            Assert.All(windmill.GetComponentsInChildren<tk2dSprite>(), s => Assert.StartsWith("windmill_shadow", SpriteName(s)));

            float min = 0f, max = 0f;
            // 90 frames of 1/30 second give three seconds of swaying. DeltaAngle maps the 0 to 360
            // Euler angle into -180 to 180, so that negative swings can be compared.
            for (int i = 0; i < 90; i++)
            {
                Engine.Frame(1f / 30f);
                float angle = Mathf.DeltaAngle(0f, windmill.Arms.transform.localEulerAngles.z);
                min = Mathf.Min(min, angle);
                max = Mathf.Max(max, angle);
            }
            // Swaying between -30 and 30 must reach each end within a few degrees of tolerance.
            Assert.InRange(min, -34f, -27f);
            Assert.InRange(max, 27f, 34f);

            World.SetDifficultyTo(1.6f);
            Engine.Frame(1f / 30f);
            float before = windmill.Arms.transform.localEulerAngles.z;
            Engine.Frame(1f / 30f);
            float step = Mathf.Abs(Mathf.DeltaAngle(before, windmill.Arms.transform.localEulerAngles.z));
            // At difficulty 1.6, one frame turns the arms by 0.06 × 1.6 = 0.096 radians, about 5.5
            // degrees. The comparison is rounded to one decimal place.
            Assert.Equal(0.06f * 1.6f * Mathf.Rad2Deg, step, 1);
        }

        [Fact]
        public void TheMerdinatorsSpinningCapsuleHurtsTheVessel()
        {
            StandardVessel vessel = PlayCourse(Course(20, 1120).Entity(224, 900, EVDAFEN.Tests.Course.TheMerdinator));
            TheMerdinatorEntity merdinator = Find<TheMerdinatorEntity>();
            Assert.IsType<CapsuleCollider>(merdinator.collider);
            Quaternion spin = merdinator.AnimatedGfx.transform.rotation;
            // One second of tilting brings the vessel into the spinning capsule, which must have
            // turned and taken the shield to 30.
            Do("tilt 0 0.2", "wait 1", "tilt 0 0");
            Assert.NotEqual(spin, merdinator.AnimatedGfx.transform.rotation);
            Assert.Equal(30, vessel.shield);
        }

        [Fact]
        public void ShooterEnemiesFlyTheirPatternsFromInitAndDieFromBullets()
        {
            StandardVessel vessel = PlayCourse(Course(20, 1120));
            Vector3 start = vessel.transform.position + new Vector3(-100f, 0f, 100f);
            // The enemies are taken from the object pool and start through Init followed by
            // PostInit rather than through a course.
            SpinnerEnemyEntity spinner = ObjectPool.instance.GetObjectForType<SpinnerEnemyEntity>();
            spinner.Init(start, 0f, 0);
            spinner.PostInit();
            TurnerEnemyEntity turner = ObjectPool.instance.GetObjectForType<TurnerEnemyEntity>();
            turner.Init(start + new Vector3(0f, 0f, 100f), Mathf.PI / 2f, 1, true);
            turner.PostInit();
            // The turn speed is set after PostInit so that the value given here is the one in
            // effect.
            turner.turnSpeed = -0.05f;

            Do("wait 0.2");
            // In 0.2 seconds the spinner moves more than 20 units along +x, keeping its z to one
            // decimal place.
            Assert.True(spinner.transform.position.x > start.x + 20f);
            Assert.Equal(start.z, spinner.transform.position.z, 1);
            // The turner has not moved after 0.2 seconds, but after another half second it is more
            // than 20 units past its start along +z.
            Assert.Equal(start + new Vector3(0f, 0f, 100f), turner.transform.position);
            Do("wait 0.5");
            Assert.True(turner.transform.position.z > start.z + 120f);
            Assert.Equal(Vector3.one, spinner.transform.localScale);
            Assert.StartsWith("Entity_enemy_shooter_one_red/", SpriteName(turner.GetComponentInChildren<tk2dSprite>()));

            Shoot(spinner.transform.position);
            Shoot(turner.transform.position);
            // Enemies killed by bullets are returned to the pool rather than destroyed.
            Assert.True(spinner.IsPooled && turner.IsPooled);
            AssertNoScriptErrors();
        }
    }
}
