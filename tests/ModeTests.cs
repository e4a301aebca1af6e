/*
 * Each test builds a small course with Course, installs it as level 1, and plays it through the
 * loader and frame loop. It then steers the run with World.TriggerFlag and Do commands such as
 * tilt and wait. Results are read from scene objects found by type, from IsPooled and IsDead, from
 * sprite names, and from FlagConditionChanged callbacks that count the flags a test expects.
 * Shooter courses have no vessel start, so World.vessel stays null until the spawn flag creates
 * the Starfighter. Two places use reflection: one reads a private heading, and FreshAudio resets
 * private static lists.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

namespace EVDAFEN.Tests
{
    /// <summary>
    /// The Starfighter and Matrix modes, the level mechanics and the flag listeners and effects,
    /// placed by courses and run through the loader, the frame loop and physics.
    /// </summary>
    public class ModeTests : PlayerTest
    {
        /// <summary>
        /// Entity type ids, as LevelEP2Runtime.GetEntityName names them.
        /// </summary>
        static class Id
        {
            /// <summary>
            /// Course.Entity takes one of these ids to choose what the loader creates. Course also
            /// has its own constants, such as VesselStart, Mainframe, HudMessage and Cthulhu, for
            /// other entities.
            /// </summary>
            public const byte IntroShuttle = 14, OutroShuttle = 15, MovingObstacle = 17, MovingObstacleVertical = 19, MatrixChaserSpawn = 21,
                LayerFader = 32, MusicPlayer = 36, MagnetSlot = 37, Animated = 43, LayerToggle = 46, AnimatedCamera = 47, ShooterEnemyWave = 54,
                StarfighterShieldPickup = 56, StarfighterWeaponsPickup = 57, StarfighterRespawn = 58, ShooterBoss = 60, ShooterCameraStopper = 61, Darkness = 62,
                Flare = 64, Treadmill = 67, Light = 68, LightCone = 69, FlipFloor = 71, DisableAlwaysAlive = 73, ElectroPuck = 77;
        }

        static T Find<T>() where T : Object
        {
            // Returns the first active object of the type, or null when there is none, which the
            // pickup checks rely on.
            return Object.FindObjectOfType<T>();
        }

        /// <summary>
        /// Plays a course with no vessel of its own (the Starfighter's), until play begins.
        /// </summary>
        void PlayShooterCourse(Course course)
        {
            // The course is written as level 1 and LoadLevel is entered directly as a fresh start,
            // not a restart. One frame is stepped before waiting, and the wait ends only once the
            // level scene's World is running at a time scale of 1.
            course.Install(Folder, 1);
            LoadLevelScreen.LevelToLoad = 1;
            World.IsRestart = false;
            Application.LoadLevel("LoadLevel");
            Engine.Frame(1f / 30f);
            RunUntil(() => Scene == "level2-1" && World._world != null && World.IsRunning && Time.timeScale == 1f);
        }

        /// <summary>
        /// The x offsets from the ship of the bullets in flight: the ship's gun pattern.
        /// </summary>
        static float[] Guns(StarfighterVesselEntity ship)
        {
            // Bullets that are parked in the pool are skipped. Offsets are rounded and duplicates
            // removed, so a steady stream gives one entry per gun: {-10, 10} with two guns, or
            // {-10, 0, 10} once a third is added.
            return Object.FindObjectsOfType<StarfighterBulletEntity>().Where(b => !b.IsPooled)
                .Select(b => Mathf.Round(b.transform.position.x - ship.transform.position.x)).Distinct().OrderBy(x => x).ToArray();
        }

        /// <summary>
        /// The Starfighter's spawn point, waiting for flag 50, near the bottom of a course 40 tiles high.
        /// </summary>
        static Course ShooterCourse()
        {
            // The spawn point is at pixel y 2300, which is z -2300. Entities that tests add at
            // smaller pixel y are further along +z, and the camera's scroll reaches them later.
            return new Course(40).Entity(224, 2300, Id.StarfighterRespawn, "activateEventFlag", "50");
        }

        [Fact]
        public void TheStarfighterSpawnsOnItsFlagScrollsSteersFiresAndTakesPickups()
        {
            PlayShooterCourse(ShooterCourse().Tile(3, 33, Course.Abyss)
                .Entity(224, 1950, Id.StarfighterWeaponsPickup)
                .Entity(224, 1500, Id.ShooterBoss)
                .Entity(224, 1350, Id.StarfighterShieldPickup));
            // Before flag 50 there is no vessel at all.
            Assert.Null(World.vessel);
            World.TriggerFlag(50);
            StarfighterVesselEntity ship = Assert.IsType<StarfighterVesselEntity>(World.vessel);
            // Outside expert mode, the Starfighter starts with its shield shown.
            Assert.True(ship.IsLookingForShield);
            Assert.True(ship.shieldSprite.renderer.enabled);
            float window = World.cameraFollow.windowPosZ;
            Do("wait 2");
            // The camera scrolls on its own, more than 200 in 2 seconds, with no tilt held.
            Assert.True(World.cameraFollow.windowPosZ > window + 200f);
            Assert.Equal(new[] { -10f, 10f }, Guns(ship));

            Do("tilt 0 0.3", "wait 1.5");
            // Tilting forward reaches the weapons pickup at pixel y 1950, which adds a centre gun
            // and sends the pickup back to its pool.
            Assert.Equal(new[] { -10f, 0f, 10f }, Guns(ship));
            Assert.All(Object.FindObjectsOfType<StarfighterWeaponsPickupEntity>(), p => Assert.True(p.IsPooled));
            Do("wait 1.5");
            Assert.False(ship.shieldSprite.renderer.enabled);
            // The shield goes off while lives stay at 3, so this hit cost the shield and not a
            // life.
            Assert.Equal(3, Vessel.Lives);
            Do("wait 1.2");
            // The shield pickup at pixel y 1350 turns the shield back on, and no shield pickup is
            // left in the scene.
            Assert.True(ship.shieldSprite.renderer.enabled);
            Assert.Null(Find<StarfighterShieldPickupEntity>());

            Do("tilt 0.3 0", "wait 1");
            // A held sideways tilt leaves the ship 144 to the right of windowPosX, and its z stays
            // within 240 of the window.
            Assert.Equal(World.cameraFollow.windowPosX + 144f, ship.transform.position.x, 1);
            Assert.InRange(ship.transform.position.z, World.cameraFollow.windowPosZ - 240f, World.cameraFollow.windowPosZ + 240f);
            AssertNoScriptErrors();
        }

        [Fact]
        public void InExpertTheStarfighterHasNoShieldAndItsLastLifeEndsInGameOver()
        {
            UserSettings.I.SetExpert(true);
            PlayShooterCourse(ShooterCourse().Entity(224, 2000, Id.StarfighterShieldPickup).Entity(224, 1700, Id.ShooterBoss));
            World.TriggerFlag(50);
            Assert.Equal(3, Vessel.Lives);
            // Lives are cut to 1 so that the first hit is the last one.
            Vessel._lives = 1;
            StarfighterVesselEntity ship = (StarfighterVesselEntity)World.vessel;
            Assert.False(ship.shieldSprite.renderer.enabled);
            Do("tilt 0 0.3", "wait 2.5");
            Assert.NotNull(Find<StarfighterShieldPickupEntity>());
            // The shield pickup is still in the scene and the shield stays off, so expert play
            // gives no shield.
            Assert.False(ship.shieldSprite.renderer.enabled);
            Do("wait 1");
            // That hit brings lives to 0 and shows GAME OVER.
            Assert.Equal(0, Vessel.Lives);
            Assert.Contains("\"GAME OVER\"", Screen);
        }

        [Fact]
        public void BeatenTheBossEndsTheModeWithTheEndMorphAndFlag97()
        {
            // The boss has 3 health and raises flag 60 when it dies. The course also carries a
            // script keyed to flag 97.
            PlayShooterCourse(ShooterCourse().Entity(224, 1700, Id.ShooterBoss, "maxHealth", "3", "dieFlag", "60").Scripts("[97 1]\nwait 1\nflag 95\n"));
            int died = 0;
            new FlagConditionChanged(60).Callback += () => died++;
            World.TriggerFlag(50);
            StarfighterVesselEntity ship = (StarfighterVesselEntity)World.vessel;
            ShooterBoss boss = Find<ShooterBoss>();
            Do("wait 5");
            Assert.True(boss.IsDead);
            // The count shows the die flag was raised once, not once per hit.
            Assert.Equal(1, died);
            Assert.False(boss.collider.enabled);
            Assert.True(ship.matrixSprite.renderer.enabled);
            // After the boss dies, the ship shows its matrix sprite instead of its usual one. An
            // EndMorph appears at the boss's position, partly faded in.
            Assert.False(ship.sprite.renderer.enabled);
            EndMorph morph = Find<EndMorph>();
            Assert.InRange(morph.endMorphSpriteAlpha, 0.1f, 1f);
            Assert.Equal(boss.transform.position, morph.transform.position);

            Do("tilt 0 0.3", "wait 3");
            // Flying forward into the morph slots it in at full alpha and puts the ship on the
            // boss's position. The level then moves on to Credits.
            Assert.True(morph.endMorphSlottedIn);
            Assert.Equal(1f, morph.endMorphSpriteAlpha);
            Assert.Equal(boss.transform.position, ship.transform.position);
            Do("wait 1.6");
            Assert.Equal("Credits", Scene);
            AssertNoScriptErrors();
        }

        [Fact]
        public void AStopperHaltsTheStarfighterCameraSoTheBossIsBeatenThereAndFlag97EndsTheMode()
        {
            PlayShooterCourse(ShooterCourse().Entity(224, 1700, Id.ShooterBoss, "maxHealth", "8", "dieFlag", "60")
                .Entity(224, 1600, Id.ShooterCameraStopper).Scripts("[97 1]\nwait 1\nflag 95\n"));
            World.TriggerFlag(50);
            // Once the ship has spawned, the Starfighter camera has the highest priority.
            StarfighterCamera camera = (StarfighterCamera)World.CameraManager.FindHighestPriorityCamera();
            ShooterBoss boss = Find<ShooterBoss>();
            Do("wait 5");
            Assert.Equal(0f, camera.Speed);
            float window = World.cameraFollow.windowPosZ;
            // The stopper sits at z -1600, and the scroll halts with the window between -1840 and
            // -1836, 240 below the stopper's z with a tolerance of 4.
            Assert.InRange(window, -1600f - 240f, -1600f - 240f + 4f);
            Do("wait 7");
            Assert.True(boss.IsDead);
            // With 8 health the boss takes 7 more seconds to die, and during that time the window
            // does not move.
            Assert.Equal(window, World.cameraFollow.windowPosZ);
            Do("tilt 0 0.3", "wait 6");
            Assert.Equal("Credits", Scene);
            AssertNoScriptErrors();
        }

        [Fact]
        public void WavesOfSpinnersAndRedTurnersComeInOneAfterAnotherFireAreShotDownAndCostTheShieldAndALife()
        {
            // The first wave (type 1) brings three spinners at angle -90 with a 0.4 s reload. The
            // second wave, at pixel x 64, uses the default type with turnSpeed 1 and the red
            // variant.
            PlayShooterCourse(ShooterCourse()
                .Entity(224, 1900, Id.ShooterEnemyWave, "type", "1", "count", "3", "angle", "-90", "reloadTime", "0.4")
                .Entity(64, 1100, Id.ShooterEnemyWave, "count", "3", "angle", "-90", "turnSpeed", "1", "red", "1", "reloadTime", "0.5"));
            World.TriggerFlag(50);
            StarfighterVesselEntity ship = (StarfighterVesselEntity)World.vessel;
            Do("wait 2");
            SpinnerEnemyEntity[] spinners = Object.FindObjectsOfType<SpinnerEnemyEntity>().Where(e => !e.IsPooled).ToArray();
            float[] z = spinners.Select(e => e.transform.position.z).OrderBy(v => v).ToArray();
            Assert.Equal(3, z.Length);
            // The three spinners are more than 30 apart in z, so they came in one after another,
            // not together.
            Assert.True(z[1] - z[0] > 30f && z[2] - z[1] > 30f);
            Assert.Contains(Object.FindObjectsOfType<ShooterEnemyBulletEntity>(), b => !b.IsPooled);
            Do("wait 0.5");
            // Half a second later at least one spinner has been shot down and pooled, and the
            // shield is still on.
            Assert.Contains(spinners, e => e.IsPooled && e.IsDead);
            Assert.True(ship.shieldSprite.renderer.enabled);
            Do("wait 1");
            Assert.All(spinners, e => Assert.True(e.IsPooled && e.IsDead));
            // Once all spinners are down the shield is gone, but lives are still 3.
            Assert.False(ship.shieldSprite.renderer.enabled);
            Assert.Equal(3, Vessel.Lives);

            Do("wait 6");
            TurnerEnemyEntity[] turners = Object.FindObjectsOfType<TurnerEnemyEntity>().Where(e => !e.IsPooled).ToArray();
            Assert.Equal(3, turners.Length);
            Assert.All(turners, e => Assert.StartsWith("Entity_enemy_shooter_one_red/", SpriteName(e.GetComponentInChildren<tk2dSprite>())));
            // The private heading is read by reflection. Each turner shows one of 16 frames: the
            // heading wrapped into 0 to 2π, times 16/(2π), then truncated. For example, -π/2 wraps
            // to 3π/2, which gives frame 12.
            FieldInfo heading = typeof(ShooterEnemyEntity).GetField("angle", BindingFlags.NonPublic | BindingFlags.Instance);
            Assert.All(turners, e => Assert.Equal("Entity_enemy_shooter_one_red/" + (int)(Mathf.Repeat((float)heading.GetValue(e), Mathf.PI * 2) * 16 / (Mathf.PI * 2)),
                SpriteName(e.GetComponentInChildren<tk2dSprite>())));
            Do("wait 1");
            // With no shield left, the turners' hit costs a life (3 to 2), and afterwards every
            // turner has been pooled.
            Assert.Equal(2, Vessel.Lives);
            Assert.All(turners, e => Assert.True(e.IsPooled));
            AssertNoScriptErrors();
        }

        [Fact]
        public void TheStarfightersShotsWoundCthulhusJoints()
        {
            PlayShooterCourse(ShooterCourse().Entity(224, 1800, Course.Cthulhu));
            int wounds = 0;
            // Each raise of flag 100 counts as one wound. Flag 111 is raised together with the
            // spawn flag.
            new FlagConditionChanged(100).Callback += () => wounds++;
            World.TriggerFlag(50);
            World.TriggerFlag(111);
            Do("wait 5");
            Assert.True(wounds > 0);
        }

        /// <summary>
        /// The spawn point's beat (4.266667 s, offset by 0.34 s) that a game time falls in; a chaser
        /// comes on the first frame of a beat.
        /// </summary>
        static int Beat(float time)
        {
            // For example, a time of 9 gives (9 - 0.34) / 4.266667 ≈ 2.03, so beat 2, while a time
            // of 4.6 gives ≈ 0.998, so beat 0.
            return Mathf.FloorToInt((time - 0.34f) / 4.266667f);
        }

        [Fact]
        public void MatrixChasersComeAfterTheStartDelayAtTheIntervalAndKillTheVessel()
        {
            // The vessel starts at z -750 and the chaser spawn point is at z -950, 200 behind it.
            StandardVessel vessel = PlayCourse(new Course(16).Entity(224, 750, Course.VesselStart).Entity(96, 950, Id.MatrixChaserSpawn));
            // Frozen chasers do not count as chasing.
            System.Func<MatrixChaser[]> chasing = () => Object.FindObjectsOfType<MatrixChaser>().Where(c => !c.IsFrozen).ToArray();
            RunUntil(() => Time.time > World.startTime + 6.9f);
            Assert.Empty(chasing());
            RunUntil(() => chasing().Length == 1);
            float first = Time.time;
            // No chaser comes before 6.9 seconds after the start, and the first one comes no
            // earlier than 7 seconds.
            Assert.True(first >= World.startTime + 7f);
            // The chaser enters at x 0 although its spawn point is at pixel x 96, and near the
            // spawn point's z.
            Assert.Equal(0f, chasing()[0].transform.position.x, 1);
            Assert.InRange(chasing()[0].transform.position.z, -950f, -930f);
            RunUntil(() => vessel._isDead);
            // When the vessel dies, the chaser is within 60 behind it, and a second later a life
            // is gone.
            Assert.InRange(chasing()[0].transform.position.z, vessel.transform.position.z - 60f, vessel.transform.position.z);
            Do("wait 1");
            Assert.Equal(2, Vessel.Lives);
            RunUntil(() => chasing().Length == 2);
            Assert.True(Beat(Time.time) > Beat(first));
            // The second chaser comes in a later beat than the first. The frame before it, 1/30 s
            // earlier, still belongs to the previous beat, so it came on the first frame of its
            // beat.
            Assert.Equal(Beat(Time.time) - 1, Beat(Time.time - 1f / 30f));
            AssertNoScriptErrors();
        }

        /// <summary>
        /// A course 20 tiles high with the vessel near the bottom, at pixel y 1120 (z -1120).
        /// </summary>
        static Course Course20()
        {
            return new Course(20).Entity(224, 1120, Course.VesselStart);
        }

        static string SpriteName(tk2dBaseSprite sprite)
        {
            // Gives the name of the current frame, such as flipfloor/7, so a test can check which
            // frame is showing.
            return sprite.GetCurrentSpriteDef().name;
        }

        [Fact]
        public void MovingObstaclesSwingSidewaysAndAlongTheLevelAtTheDifficultysSpeed()
        {
            PlayCourse(Course20().Entity(224, 700, Id.MovingObstacle, "amplitude", "100", "phase", "0.25").Entity(224, 400, Id.MovingObstacleVertical, "amplitude", "50"));
            // Ordering by isVertical puts the sideways obstacle first, since false sorts before
            // true.
            MovingObstacle[] obstacles = Object.FindObjectsOfType<MovingObstacle>().OrderBy(o => o.isVertical).ToArray();
            System.Func<float, float> angle = speed => Time.time * 2f * Mathf.PI / 10f * speed;
            Do("wait 0.3");
            // The angle is time × 2π/10 × speed, with speed 3 × Difficulty. Phase 0.25 adds π/2, a
            // quarter turn, so x follows a cosine with amplitude 100.
            Assert.Equal(Mathf.Sin(angle(3f * World.Difficulty) + Mathf.PI / 2f) * 100f, obstacles[0].transform.position.x, 1);
            World.SetDifficultyTo(2f);
            Do("wait 0.5");
            // At difficulty 2 the speed is 6. The sideways obstacle keeps z -700, and the vertical
            // one swings its z by 50 around -400 with no phase, keeping x 0.
            Assert.Equal(Mathf.Sin(angle(6f) + Mathf.PI / 2f) * 100f, obstacles[0].transform.position.x, 1);
            Assert.Equal(-700f, obstacles[0].transform.position.z, 1);
            Assert.Equal(-400f + Mathf.Sin(angle(6f)) * 50f, obstacles[1].transform.position.z, 1);
            Assert.Equal(0f, obstacles[1].transform.position.x, 1);
        }

        [Fact]
        public void AFlipFloorOpensOnItsFlagToCarryTheVesselOverAnAbyssAndClosesOnTheOtherToDropIt()
        {
            StandardVessel vessel = PlayCourse(Course20().Tile(3, 13, Course.Abyss)
                .Entity(224, 864, Id.FlipFloor, "whenActivatedFlag", "40", "whenDeactivatedFlag", "41", "delay", "0.2", "maxDelay", "0.4"));
            FlipFloorEntity floor = Find<FlipFloorEntity>();
            // The floor is hidden until flag 40. It is still hidden 0.1 s after the flag, within
            // its delay, and shows its last frame, flipfloor/7, by 0.5 s.
            Assert.False(floor.Sprite.renderer.enabled);
            World.TriggerFlag(40);
            Do("wait 0.1");
            Assert.False(floor.Sprite.renderer.enabled);
            Do("wait 0.4");
            Assert.Equal("flipfloor/7", SpriteName(floor.Sprite));
            // The vessel is placed on the open floor over the abyss. It does not fall and counts
            // as on one flip floor.
            vessel.transform.position = new Vector3(0f, vessel.transform.position.y, -864f);
            Do("wait 1");
            Assert.False(vessel.IsFalling);
            Assert.Equal(1, vessel.IsOnFlipFloor);
            World.TriggerFlag(41);
            Do("wait 0.5");
            // Flag 41 closes the floor, so the vessel falls, and by 0.5 s later the floor is
            // hidden again.
            Assert.True(vessel.IsFalling);
            Do("wait 0.5");
            Assert.False(floor.Sprite.renderer.enabled);
        }

        [Fact]
        public void TreadmillsPushTheVesselAndTheVesselPushesElectroPucks()
        {
            StandardVessel vessel = PlayCourse(Course20()
                .Entity(224, 200, Id.Treadmill, "speed", "2", "direction", "0", "columns", "1", "rows", "2")
                .Entity(224, 1040, Id.ElectroPuck, "color", "2"));
            ElectroPuckEntity puck = Find<ElectroPuckEntity>();
            Assert.Equal("electropuck/2", SpriteName(puck.GetComponentInChildren<tk2dSprite>()));
            // Color 2 selects the electropuck/2 sprite, and the puck gets a rigidbody drag of 2.5.
            Assert.Equal(2.5f, puck.rigidbody.drag);
            Do("tilt 0 0.2", "wait 0.5", "tilt 0 0");
            float stopped = puck.transform.position.z;
            Do("wait 2");
            // A short forward push sends the vessel into the puck. The puck carries on more than
            // 100 after that, and drag slows it to under 5 by the end.
            Assert.True(puck.transform.position.z > stopped + 100f);
            Assert.InRange(puck.rigidbody.velocity.magnitude, 0f, 5f);

            vessel.transform.position = new Vector3(0f, vessel.transform.position.y, -200f);
            Do("wait 1.5");
            // Placed at z -200 on the treadmill (direction 0, speed 2), the vessel is carried back
            // to between -330 and -310 in 1.5 seconds, with x held at 0.
            Assert.InRange(vessel.transform.position.z, -330f, -310f);
            Assert.Equal(0f, vessel.transform.position.x, 1);
        }

        [Fact]
        public void TheMagnetSlotAndTheMainframePullTheVesselIn()
        {
            StandardVessel vessel = PlayCourse(Course20().Entity(224, 900, Id.MagnetSlot, "flag", "33"));
            int caught = 0;
            new FlagConditionChanged(33).Callback += () => caught++;
            Do("tilt 0 0.2", "wait 1", "tilt 0 0");
            // Near the slot the vessel loses control. It is pulled to the slot's z of -900, and
            // flag 33 is raised once.
            Assert.False(vessel.canMove);
            Do("wait 1.5");
            Assert.Equal(1, caught);
            Assert.Equal(-900f, vessel.transform.position.z, 0);

            // The second PlayCourse replaces the first course. The mainframe at z -500 holds the
            // vessel at z -664 while ENTERING shows, and then THE CORE appears.
            vessel = PlayCourse(Course20().Entity(224, 500, Course.Mainframe));
            Do("tilt 0 0.3", "wait 1.5", "tilt 0 0");
            RunUntil(() => Screen.Contains("\"ENTERING\""));
            Assert.Equal(-664f, vessel.transform.position.z, 0);
            RunUntil(() => Screen.Contains("\"THE CORE\""));
        }

        [Fact]
        public void TheIntroShuttleFliesByAndTheOutroShuttleClampsTheVesselAndFliesAway()
        {
            StandardVessel vessel = PlayCourse(Course20().Entity(224, 1120, Id.IntroShuttle).Entity(224, 700, Id.OutroShuttle));
            IntroShuttle intro = Find<IntroShuttle>();
            OutroShuttle outro = Find<OutroShuttle>();
            // Turned off and on again, as freezing does.
            outro.enabled = false;
            outro.enabled = true;
            // The intro shuttle, placed at the vessel start, plays its animation from the
            // beginning.
            Assert.True(intro.animation.IsPlaying("animation"));
            Do("tilt 0 0.3", "wait 1", "tilt 0 0");
            RunUntil(() => vessel.transform.parent == outro.transform);
            // Reaching the outro shuttle parents the vessel to it at local zero. The outro
            // animation waits about 1.5 seconds before it plays and moves the two shuttle halves
            // to local x -71 and 3.
            Assert.Equal(Vector3.zero, vessel.transform.localPosition);
            Assert.False(outro.animation.isPlaying);
            Do("wait 1.5");
            Assert.True(outro.animation.IsPlaying("animation"));
            Assert.Equal(-71f, outro.GfxShuttleLeft.transform.localPosition.x, 1);
            Assert.Equal(3f, outro.GfxShuttleRight.transform.localPosition.x, 1);
            // The intro shuttle ends at y 1000 and stops its animation.
            RunUntil(() => intro.transform.position.y == 1000f);
            Assert.False(intro.animation.isPlaying);
        }

        [Fact]
        public void LayerFadersAndTogglesSetTheLayerOnTheirFlags()
        {
            PlayCourse(Course20()
                .Entity(96, 1100, Id.LayerToggle, "affectlayer", "0", "layerstate", "0", "activateEventFlag", "42")
                .Entity(352, 1100, Id.LayerFader, "affectlayer", "0", "activateEventFlag", "43", "rampIn", "0.5", "length", "0.5", "rampOut", "0.5",
                    "distorsionstrength", "10", "distorsionrampin", "1", "distorsionlength", "0", "distorsionrampout", "1", "effectDoneTriggerFlag", "44"));
            ParallaxLayer layer = World.GetParallaxLayer(0);
            Assert.Same(Find<ParallaxLayer>(), layer);
            // The fade is read from the shared material of the layer's combined mesh.
            Material material = layer.GetComponentInChildren<CombineChildren>().renderer.sharedMaterial;
            int done = 0;
            new FlagConditionChanged(44).Callback += () => done++;
            World.TriggerFlag(42);
            // The toggle with layerstate 0 makes layer 0 fully transparent at once, on flag 42.
            Assert.Equal(0f, material.color.a);

            World.TriggerFlag(43);
            // The fader starts its alpha from about 0. It ramps in over 0.5 s, holds for 0.5 s and
            // ramps out over 0.5 s. At 0.75 s it is in the hold (alpha 1), and distortion, ramping
            // to 10 over 1 s, is near 7.5.
            Assert.InRange(material.color.a, 0f, 0.1f);
            Do("wait 0.75");
            Assert.Equal(1f, material.color.a);
            Assert.InRange(layer.Distortion, 6f, 9f);
            Do("wait 0.6");
            // At 1.35 s the alpha is 0.35 s into its ramp out, about 0.3.
            Assert.InRange(material.color.a, 0.2f, 0.9f);
            Assert.Equal(0, done);
            Do("wait 0.8");
            // Distortion ramps in for 1 s and out for 1 s, so flag 44 is raised only after 2 s,
            // once both fades have ended, and then alpha and distortion are both 0.
            Assert.Equal(1, done);
            Assert.Equal(0f, material.color.a);
            Assert.Equal(0f, layer.Distortion);
        }

        /// <summary>
        /// Audio as a fresh start finds it, with sound and music on: Audio still lists the sounds of
        /// earlier tests' scenes, which Engine.Reset took away without telling it, and keeps their
        /// mute choices.
        /// </summary>
        internal static void FreshAudio()
        {
            BindingFlags statics = BindingFlags.Static | BindingFlags.NonPublic;
            typeof(Audio).GetField("_activeAudioUnits", statics).SetValue(null, new List<AudioUnit>());
            typeof(Audio).GetField("_availableAudioUnits", statics).SetValue(null, null);
            Audio.IsSoundEffectsMuted = false;
            Audio.IsMusicMuted = false;
        }

        [Fact]
        public void MusicPlayersAndHudMessagesAnswerTheirFlags()
        {
            // Audio is reset before loading, so the music unit starts from a clean state.
            FreshAudio();
            Audio.IsSoundEffectsMuted = true;   // music still plays
            // Flag 45 plays boss, flag 46 (no track name) stops the music, and flag 51 asks for
            // boss again. Flags 47 to 50 show HUD messages 0 to 3.
            PlayCourse(Course20()
                .Entity(96, 1100, Id.MusicPlayer, "musicName", "boss", "activateEventFlag", "45")
                .Entity(352, 1100, Id.MusicPlayer, "activateEventFlag", "46")
                .Entity(224, 1100, Id.MusicPlayer, "musicName", "boss", "activateEventFlag", "51")
                .Entity(96, 1000, Course.HudMessage, "listenFlag", "47", "Message", "0")
                .Entity(160, 1000, Course.HudMessage, "listenFlag", "48", "Message", "1")
                .Entity(288, 1000, Course.HudMessage, "listenFlag", "49", "Message", "2")
                .Entity(352, 1000, Course.HudMessage, "listenFlag", "50", "Message", "3"));
            // The level scene's music, as World lists it.
            AudioClip boss = new AudioClip { name = "boss" };
            World._world.MusicClips = new[] { boss };
            World.TriggerFlag(45);
            Do("wait 1.1");
            Assert.True(Audio.IsSameSoundPlaying("_music_", boss));
            // With sound effects muted, the music still fades in to a volume of 0.6 within 1.1
            // seconds.
            Assert.Equal(0.6f, Audio.GetAudioUnit("_music_").AudioSource.volume, 2);
            Audio.IsSoundEffectsMuted = false;
            World.TriggerFlag(46);
            Do("wait 2");
            // The stop fades the music to a volume of 0 within 2 seconds.
            Assert.Equal(0f, Audio.GetAudioUnit("_music_").AudioSource.volume);
            // The stopped track, asked for again, fades back in.
            World.TriggerFlag(51);
            Do("wait 1.1");
            Assert.Equal(0.6f, Audio.GetAudioUnit("_music_").AudioSource.volume, 2);

            string[] messages = { "EXCELLENT!", "PERFECT!", "SUPERB!", "OUTSTANDING!" };
            for (int i = 0; i < 4; i++)
            {
                World.TriggerFlag(47 + i);
                Do("wait 0.1");
                // Each HUD message shows its text within 0.1 s of its flag, for message indexes 0
                // to 3.
                Assert.Contains("\"" + messages[i] + "\"", Screen);
            }
        }

        [Fact]
        public void DarknessLightsLightConesAndFlares()
        {
            PlayCourse(Course20()
                .Entity(224, 1000, Id.Darkness, "playerLightScale", "2", "playerLightMinScale", "1", "playerLightMaxScale", "3")
                .Entity(96, 1000, Id.Light, "scale", "3")
                .Entity(352, 1000, Id.LightCone, "scale", "2", "rotation", "45")
                .Entity(96, 1020, Id.Flare)
                .Entity(352, 700, Id.Flare));
            DarknessEntity darkness = Find<DarknessEntity>();
            Assert.Same(darkness, World.Darkness);
            Assert.Equal(2f, darkness.playerLightScale);
            // Darkness registers itself with World, takes the player light scale of 2, and turns
            // on the light camera and the rendered light.
            Assert.True(World.cameraFollow.LightCamera.gameObject.activeSelf);
            Assert.True(World.cameraFollow.RenderedLight.enabled);
            // The single light created from the level is picked out from the other lights. Its
            // scale of 3 applies to x and y only.
            Assert.Equal(new Vector3(3f, 3f, 1f), Object.FindObjectsOfType<LightEntity>().Single(l => l.isCreatedFromLevel).transform.localScale);
            Transform cone = Find<LightConeEntity>().GetComponentInChildren<tk2dSprite>().transform;
            Assert.Equal(Vector3.one * 2f, cone.localScale);
            // The cone's sprite is scaled by 2 on all three axes and rotated 45 degrees about z.
            Assert.Equal(45f, cone.localEulerAngles.z, 1);

            Do("wait 0.5");
            FlareEntity[] flares = Object.FindObjectsOfType<FlareEntity>().OrderBy(f => f.transform.position.z).ToArray();
            // Flares are sorted by z, so the one at z -1020, 100 from the vessel, comes first and
            // has a streak of 7. The one at z -700 has a streak of 0.5.
            Assert.Equal(new Vector3(7f, 1f, 1.2f), flares[0].Streak.transform.localScale);
            Assert.Equal(new Vector3(0.5f, 1f, 1.2f), flares[1].Streak.transform.localScale);
        }

        [Fact]
        public void TheAnimatedCameraTakesTheViewAndFlagsShakeItOrRunTheTempleEffect()
        {
            PlayCourse(new Course(30).Entity(224, 1700, Course.VesselStart)
                .Entity(224, 1000, Id.AnimatedCamera, "activateEventFlag", "52", "curveTime", "1", "curveY1", "-100", "curveY2", "-200", "curveY3", "-300",
                    "animationDoneTriggerFlag", "53"));
            AnimatedCameraEntity cinematic = Find<AnimatedCameraEntity>();
            int done = 0;
            new FlagConditionChanged(53).Callback += () => done++;
            float rest = World.cameraFollow.windowPosZ;
            World.TriggerFlag(52);
            // Flag 52 gives the animated camera the highest priority.
            Assert.Same(cinematic, World.CameraManager.FindHighestPriorityCamera());
            Do("wait 0.6");
            Assert.InRange(World.cameraFollow.windowPosZ, -900f, -750f);
            RunUntil(() => done == 1);
            // Along its curve the window passes between -900 and -750 and ends between -730 and
            // -690, where flag 53 is raised. The vessel camera then takes over again, and within a
            // second the window is back at rest.
            Assert.InRange(World.cameraFollow.windowPosZ, -730f, -690f);
            Assert.IsType<StandardVesselCamera>(World.CameraManager.FindHighestPriorityCamera());
            Do("wait 1");
            Assert.Equal(rest, World.cameraFollow.windowPosZ, 1);

            foreach (int shake in new[] { 100, 101 })
            {
                // Flags 100 and 101 each move the window away from rest, and within 0.6 s it
                // settles back.
                World.TriggerFlag(shake);
                Do("wait 0.1");
                Assert.NotEqual(rest, World.cameraFollow.windowPosZ);
                Do("wait 0.5");
                Assert.Equal(rest, World.cameraFollow.windowPosZ, 1);
            }

            int[] temple = new int[4];
            new FlagConditionChanged(102).Callback += () => temple[0]++;
            new FlagConditionChanged(106).Callback += () => temple[1]++;
            new FlagConditionChanged(103).Callback += () => temple[2]++;
            new FlagConditionChanged(105).Callback += () => temple[3]++;
            World.TriggerFlag(104);
            Do("wait 0.1");
            Camera camera = World.cameraFollow.camera;
            Assert.False(camera.orthographic);
            Assert.Equal(79f, camera.fieldOfView);
            Assert.True(World._world.IsTempleEffectActive());
            // Flag 104 switches the camera to perspective with a field of view of 79 and raises
            // flag 102 at once. The other three flags have not been raised yet.
            Assert.Equal(new[] { 1, 0, 0, 0 }, temple);
            Do("wait 2");
            Assert.True(camera.transform.position.y > 391f);
            RunUntil(() => temple[3] == 1);
            Assert.Equal(new[] { 1, 1, 1, 1 }, temple);
            Assert.True(camera.orthographic);
            // By the time flag 105 arrives, flags 106 and 103 have also come. The camera is
            // orthographic again at y 391, and the temple effect is off.
            Assert.Equal(391f, camera.transform.position.y);
            Assert.False(World._world.IsTempleEffectActive());
            AssertNoScriptErrors();
        }

        [Fact]
        public void TouchingTheDisablingEntityTurnsOffKeptAliveEntitiesButNotTheVesselTheDarknessOrThePools()
        {
            StandardVessel vessel = PlayCourse(Course20()
                .Entity(224, 1000, Id.DisableAlwaysAlive)
                .Entity(96, 900, Id.Animated, "alwaysAlive", "1")
                .Entity(352, 900, Id.FlipFloor)
                .Entity(224, 1100, Id.Darkness));
            AnimatedEntity animated = Find<AnimatedEntity>();
            FlipFloorEntity floor = Find<FlipFloorEntity>();
            DarknessEntity darkness = Find<DarknessEntity>();
            // Driving forward for a second touches the disabling entity at pixel y 1000.
            Do("tilt 0 0.2", "wait 1");
            Assert.False(animated.gameObject.activeSelf);
            Assert.False(floor.gameObject.activeSelf);
            // The kept-alive animation and the flip floor are turned off, but the darkness and the
            // vessel stay active.
            Assert.True(darkness.gameObject.activeSelf);
            Assert.True(vessel.gameObject.activeSelf);
            // Every entity not created from the level is still active.
            Assert.All(Engine.Objects.Where(go => go.GetComponent<Entity>() != null && !go.GetComponent<Entity>().isCreatedFromLevel), go => Assert.True(go.activeSelf));
            World.hud.ShowMessage(Language.Get("Superb!"), false);
            Do("wait 0.1");
            // The HUD still shows a new message afterwards.
            Assert.Contains("\"SUPERB!\"", Screen);
        }
    }
}
