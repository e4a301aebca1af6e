/*
 * Drives small built courses and a few real levels through the player harness, checking orbs and
 * lives, shield hits and the pause after each, energy colours, deadly tiles, checkpoints, pooling,
 * flags and doors, bullets, pucks, the HUD, pausing and the confirm dialogs. Most tests build a
 * course from Course20 by chaining Tile and Entity calls, pass it to PlayCourse, then advance the
 * game with Do commands such as tilt and wait before asserting on game state or on the text of
 * Screen. Static counters such as Vessel._lives and Vessel._lifeOrbsCollected are written after
 * PlayCourse and before the first Do, so the run starts from the test's values.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace EVDAFEN.Tests
{
    public class PlayTests : PlayerTest
    {
        /// <summary>
        /// A course 20 tiles high with the vessel near the bottom, at pixel y 1120.
        /// </summary>
        static Course Course20()
        {
            // Each course in this file starts here; Entity returns the Course, so callers chain
            // more tiles and entities onto it, and the vessel start is always its first entity.
            return new Course(20).Entity(224, 1120, Course.VesselStart);
        }

        static GameObject Find(string name)
        {
            // Matches the exact name and skips inactive objects, so an entity switched off after
            // use reads as null; if several match, the first in Engine.Objects wins.
            return Engine.Objects.FirstOrDefault(go => go.name == name && go.activeInHierarchy);
        }

        [Fact]
        public void OrbsCountOnTheHudAndAHundredGiveALife()
        {
            // Two orbs lie in the vessel's path, at y 1000 and y 900; a small forward tilt reaches
            // the first within half a second and the second within the next half.
            PlayCourse(Course20().Entity(224, 1000, Course.LifeOrb).Entity(224, 900, Course.LifeOrb));
            // Starting at 98, the first orb shows 99/100 and the second wraps the counter to 0/100
            // and adds a life, taking 3 to 4; the HUD then shows X3, one less than Lives.
            Vessel._lifeOrbsCollected = 98;
            Do("tilt 0 0.1", "wait 0.5");
            Assert.Contains("Orbs \"99/100\"", Screen);
            Do("wait 0.5");
            Assert.Contains("Orbs \"0/100\"", Screen);
            Assert.Equal(4, Vessel.Lives);
            Assert.Contains("Lives \"X3\"", Screen);
            // The per-level count includes both orbs even though the HUD counter wrapped.
            Assert.Equal(2, World.vessel.OrbsCollectedOnThisLevel);
        }

        [Fact]
        public void ASuperLifeOrbGivesALifeUpToItsMaximum()
        {
            // With maxlives 6, the orb lifts lives from 3 to 4.
            PlayCourse(Course20().Entity(224, 900, Course.SuperLifeOrb, "maxlives", "6"));
            Do("tilt 0 0.2", "wait 1");
            Assert.Equal(4, Vessel.Lives);

            // With maxlives 5 and no tilt, the orb entity is gone within half a second and lives
            // stay at 3.
            PlayCourse(Course20().Entity(224, 900, Course.SuperLifeOrb, "maxlives", "5"));
            Do("wait 0.5");
            Assert.Null(Find("SuperLifeOrbEntity"));
            Assert.Equal(3, Vessel.Lives);
        }

        [Fact]
        public void HitsTakeShieldWithAPauseBetweenAndTheLastOneKills()
        {
            // The spike tile lies in the path; the first hit drops the shield to 30 and shows
            // SHIELD DOWN.
            StandardVessel vessel = PlayCourse(Course20().Tile(3, 14, Course.Spike));
            Do("tilt 0 0.2", "wait 1");
            Assert.Equal(30, vessel.shield);
            Assert.Contains("\"SHIELD DOWN\"", Screen);
            // Two seconds later the vessel is still on the spike and the shield still reads 30;
            // after 3.5 s it reads 0. The pause after a hit therefore ends somewhere in that
            // window.
            Do("wait 2");
            Assert.Equal(30, vessel.shield);
            Do("wait 1.5");
            Assert.Equal(0, vessel.shield);
            // The third hit, with no shield left, costs a life (3 to 2); both shield losses and
            // the lost life are counted for the level.
            Do("wait 3.5");
            Assert.Equal(2, Vessel.Lives);
            Assert.Equal(1, World.vessel.LivesLostOnThisLevel);
            Assert.Equal(2, World.vessel.ShieldsLostOnThisLevel);
        }

        [Fact]
        public void DamageBulletsAndSpikesGoThroughTheShield()
        {
            StandardVessel vessel = PlayCourse(Course20());
            // The damage starts the pause: a bullet collision returns false and a spike leaves the
            // vessel alive.
            vessel.ReceiveDamage(1);
            Assert.Equal(30, vessel.shield);
            Assert.False(vessel.TriggerBulletCollision());
            vessel.TriggerSpike();
            Assert.False(vessel._isDead);
            Do("wait 3.5");
            // Once the pause is over, a bullet hit returns true and empties the shield; after a
            // further pause, a spike kills outright.
            Assert.True(vessel.TriggerBulletCollision());
            Assert.Equal(0, vessel.shield);
            Do("wait 3.5");
            vessel.TriggerSpike();
            Assert.True(vessel._isDead);
        }

        [Fact]
        public void EnergySourcesGiveTheirColour()
        {
            // A green energy tile under the path sets currentEnergy to 3, the colour value the
            // laser door test also uses.
            StandardVessel vessel = PlayCourse(Course20().Tile(3, 15, Course.Green));
            Do("tilt 0 0.2", "wait 0.6");
            Assert.Equal(3, vessel.currentEnergy);
        }

        [Fact]
        public void FallingIntoAnAbyssShrinksAndKillsTheVessel()
        {
            Course course = Course20();
            // Three rows of abyss across columns 1 to 5 form a pit; the tilt is released after 0.6
            // s, so the vessel stops over it.
            for (int col = 1; col <= 5; col++) course.Tile(col, 14, Course.Abyss).Tile(col, 13, Course.Abyss).Tile(col, 12, Course.Abyss);
            StandardVessel vessel = PlayCourse(course);
            Do("tilt 0 0.2", "wait 0.6", "tilt 0 0");
            // IsFalling is true as soon as the tilt stops, and two seconds later a life is gone.
            Assert.True(vessel.IsFalling);
            Do("wait 2");
            Assert.Equal(2, Vessel.Lives);
        }

        [Fact]
        public void WaterSplashesAndKills()
        {
            Course course = Course20();
            // The same pit built from water: the death also leaves an active WaterSplash clone.
            for (int col = 1; col <= 5; col++) course.Tile(col, 14, Course.Water).Tile(col, 13, Course.Water).Tile(col, 12, Course.Water);
            StandardVessel vessel = PlayCourse(course);
            Do("tilt 0 0.2", "wait 0.6", "tilt 0 0", "wait 1");
            Assert.Equal(2, Vessel.Lives);
            Assert.NotNull(Find("WaterSplash(Clone)"));
        }

        [Fact]
        public void AfterADeathTheVesselRespawnsAtTheLastCheckpoint()
        {
            // Checkpoints at y 1060 and y 1000 both come before the abyss rows 10 to 12, so the
            // one at 1000 is the last one passed.
            Course course = Course20().Entity(224, 1000, Course.Checkpoint).Entity(224, 1060, Course.Checkpoint);
            for (int col = 1; col <= 5; col++) course.Tile(col, 12, Course.Abyss).Tile(col, 11, Course.Abyss).Tile(col, 10, Course.Abyss);
            StandardVessel vessel = PlayCourse(course);
            Do("tilt 0 0.2", "wait 1", "tilt 0 0", "wait 4");
            Assert.Equal(2, Vessel.Lives);
            Assert.True(vessel.canMove);
            // A respawn z of -1000 lines up with the checkpoint placed at 1000, not the one at
            // 1060.
            Assert.Equal(-1000f, vessel.transform.position.z, 0);
            // After a death, World.Difficulty reads 0.8.
            Assert.Equal(0.8f, World.Difficulty);

            // A death while attached to a platform: after the respawn and an explicit removal, the
            // test expects IsOnMovingPlatform to be 0.
            Transform platform = new GameObject("Platform").transform;
            vessel.SetPlatform(platform);
            vessel.TriggerSpike();
            Do("wait 4");
            vessel.RemovePlatform(platform);
            Assert.Equal(0, vessel.IsOnMovingPlatform);
        }
    
        [Fact]
        public void AnObjectTimedBackToThePoolGetsItsWholeTimeEachTimeItIsReused()
        {
            PlayCourse(Course20());
            // The Entity pool's factory is replaced so that it only ever returns this object;
            // GetObjectForType therefore hands back the same instance that PoolObjectAfterSeconds
            // returned.
            Entity timed = new GameObject("Timed").AddComponent<Entity>();
            timed.gameObject.AddComponent<PoolObjectAfterSeconds>();
            ObjectPool.instance._pools[typeof(Entity)] = new Pool<Entity>(() => timed);
            // After 1.1 s the component has pooled the object. Once reused, it must stay out for
            // its full time again (still out at 0.5 s, pooled by 1.1 s) rather than just the time
            // left over from its first run.
            Do("wait 1.1");
            Assert.True(timed.IsPooled);
            Do("wait 2");
            Assert.Same(timed, ObjectPool.instance.GetObjectForType<Entity>());
            Do("wait 0.5");
            Assert.False(timed.IsPooled);
            Do("wait 0.6");
            Assert.True(timed.IsPooled);
        }

        [Fact]
        public void FlagsCountRunTheirScriptOnceAndOpenDoorsAtTheirThreshold()
        {
            // The door waits on flag 7 with threshold 2; the script section headed [7] runs on the
            // flag's trigger and shows its message.
            PlayCourse(Course20().Entity(224, 900, Course.Door, "flag", "7", "threshold", "2").Scripts("[7]\nmessage EXPERT MODE!\n"));
            int met = 0, changes = 0;
            // The asserts below show that this callback runs once, as the count reaches 2, and not
            // again at 3, while the FlagConditionChanged callback runs on each of the three
            // triggers.
            new FlagCondition(7, 2).Callback += () => met++;
            new FlagConditionChanged(7).Callback += () => changes++;
            World.TriggerFlag(7);
            Do("wait 1");
            Assert.Contains("\"EXPERT MODE!\"", Screen);
            // After one trigger the door's collider still blocks; after three it is disabled.
            Assert.True(Find("DoorEntity").collider.enabled);
            Assert.Equal(0, met);
            World.TriggerFlag(7);
            World.TriggerFlag(7);
            Do("wait 1");
            Assert.False(Find("DoorEntity").collider.enabled);
            Assert.Equal(1, met);
            Assert.Equal(3, changes);
            Do("tilt 0 0.2", "wait 1");
            // A z above -800 means the vessel got past the door placed at 900.
            Assert.True(World.vessel.transform.position.z > -800f);
        }

        [Fact]
        public void ALaserDoorOpensOnlyForItsColour()
        {
            // This door opens only for colour 3. Without energy the vessel stays below z -900,
            // held at the door.
            Course course = Course20().Entity(224, 900, Course.LaserDoor, "color", "3");
            StandardVessel vessel = PlayCourse(course);
            Do("tilt 0 0.2", "wait 1");
            Assert.True(vessel.transform.position.z < -900f);

            // With the green tile added first, the vessel passes above z -850 and its energy is
            // spent, back to 0.
            vessel = PlayCourse(course.Tile(3, 15, Course.Green));
            Do("tilt 0 0.2", "wait 1.5");
            Assert.True(vessel.transform.position.z > -850f);
            Assert.Equal(0, vessel.currentEnergy);
        }

        [Fact]
        public void BulletActivatorsGiveTheVesselItsColouredBulletAndTakeItAway()
        {
            const byte activator = 42;
            // The activators at 1000, 850 and 700 are reached in that order: red gives bullet
            // colour 1, blue gives 2, and the third, with no colour, removes the bullet.
            StandardVessel vessel = PlayCourse(Course20().Entity(224, 1000, activator, "color", "red")
                .Entity(224, 850, activator, "color", "blue", "hasLightEntity", "1").Entity(224, 700, activator));
            Do("tilt 0 0.1", "wait 0.6");
            VesselBullet bullet = vessel.GetComponentInChildren<VesselBullet>();
            Assert.Equal(1, bullet.color);
            Do("wait 0.6");
            Assert.Equal(2, bullet.color);
            // hasLightEntity on the blue activator still leaves the bullet as a child of the
            // vessel.
            Assert.Same(vessel.transform, bullet.transform.parent);
            Do("wait 0.6");
            Assert.Null(vessel.GetComponentInChildren<VesselBullet>());
        }

        [Fact]
        public void APuckPushedIntoItsSlotTriggersTheSlotsFlag()
        {
            // The vessel pushes the puck from 1000 up to the slot at 700; the slot triggers flag 9
            // exactly once and the puck entity is removed.
            PlayCourse(Course20().Entity(224, 1000, Course.Puck).Entity(224, 700, Course.PuckSlot, "flag", "9"));
            int triggered = 0;
            new FlagConditionChanged(9).Callback += () => triggered++;
            Do("tilt 0 0.1", "wait 0.4", "tilt 0 0", "wait 3");
            Assert.Equal(1, triggered);
            Assert.Null(Find("PuckEntity"));
        }

        [Fact]
        public void TheHudBlinksAtOneLifeRestoresShieldsAndCalibratesWithTwoFingers()
        {
            StandardVessel vessel = PlayCourse(Course20().Entity(224, 950, Course.Checkpoint));
            Vessel._lives = 1;
            bool shown = false, hidden = false;
            // With one life, the lives icon blinks: over 40 frames at 1/30 s, a bit over a second,
            // it must be seen both on and off.
            for (int i = 0; i < 40; i++)
            {
                Engine.Frame(1f / 30f);
                if (GameObject.Find("LivesIcon").renderer.enabled) shown = true; else hidden = true;
            }
            Assert.True(shown && hidden);

            // Reaching the checkpoint at 950 with the shield at 30 restores it to 60 and shows
            // SHIELD RESTORED.
            vessel.shield = 30;
            Do("tilt 0 0.2", "wait 0.8");
            Assert.Equal(60, vessel.shield);
            Assert.Contains("\"SHIELD RESTORED\"", Screen);

            // A two-finger touch while tilted makes the current acceleration the new neutral,
            // stored as a look rotation with up as the up vector.
            Do("tilt 0.3 0", "fingers 2");
            Assert.Contains("\"CALIBRATED!\"", Screen);
            Assert.Equal(Quaternion.LookRotation(Input.acceleration.normalized, Vector3.up), UserSettings.I.centerCalibration);

            // A second restore two seconds after one keeps its notice for its own three seconds.
            vessel.shield = 30;
            vessel.TriggerGiveShield();
            Do("wait 2");
            vessel.shield = 30;
            vessel.TriggerGiveShield();
            Do("wait 1.5");
            Assert.Contains("\"SHIELD RESTORED\"", Screen);
        }

        [Fact]
        public void PausingStopsTheGameUntilResumed()
        {
            PlayCourse(Course20());
            // A touch at 160,240 opens the pause menu and sets timeScale to 0; Escape toggles the
            // pause, and the application pause command also lands on the paused menu.
            Do("touch 160 240");
            Assert.Contains("\"GAME PAUSED\"", Screen);
            Assert.Equal(0f, Time.timeScale);
            Do("tap RESUME GAME");
            Assert.Equal(1f, Time.timeScale);
            Do("key Escape");
            Assert.Equal(0f, Time.timeScale);
            Do("key Escape", "pause");
            Assert.Contains("\"GAME PAUSED\"", Screen);
            Do("tap OPTIONS");
            Assert.Contains("\"GAME OPTIONS\"", Screen);
            // Moving the vibration option right turns vibration off, and GO BACK returns to the
            // pause menu rather than to play.
            Do("tap VibrationRight", "tap GO BACK");
            Assert.False(UserSettings.I.GetVibration());
            Assert.Contains("\"GAME PAUSED\"", Screen);

            // Paused music goes on when the game resumes; a stop after a quick resume ends it.
            ModeTests.FreshAudio();
            AudioClip song = new AudioClip { name = "song", length = 60f };
            Do("tap RESUME GAME");
            Audio.PlayMusic(song, 0.6f);
            // A one-second pause in the middle of the song leaves the same clip playing after
            // RESUME.
            Do("key Escape", "wait 1", "tap RESUME GAME");
            Assert.True(Audio.IsSameSoundPlaying("_music_", song) && Audio.GetAudioUnit("_music_").AudioSource.isPlaying);
            Do("key Escape", "tap RESUME GAME");
            // StopMusic with a 0.5 s fade, right after a quick pause and resume, has removed the
            // music unit within a second.
            Audio.StopMusic(0.5f);
            Do("wait 1");
            Assert.Null(Audio.GetAudioUnit("_music_"));
        }

        [Fact]
        public void RestartAndMainMenuAskFirst()
        {
            PlayCourse(Course20());
            // RESTART LEVEL and MAIN MENU both need a YES; NO returns to the pause menu, where
            // RESTART LEVEL can be tapped again.
            Do("wait 1", "key Escape", "tap RESTART LEVEL");
            Assert.Contains("\"RESTART LEVEL?\"", Screen);
            World played = World._world;
            Do("tap NO", "tap RESTART LEVEL", "tap YES", "wait 5");
            // A confirmed restart sets IsRestart and replaces the World object.
            Assert.True(World.IsRestart);
            Assert.NotEqual(played, World._world);
            Do("key Escape", "tap MAIN MENU");
            Assert.Contains("\"EXIT TO MAIN MENU?\"", Screen);
            Do("tap YES");
            Assert.Equal("MainMenu", Scene);

            // A restart chosen while the level still fades in.
            LoadLevelScreen.LevelToLoad = 1;
            Application.LoadLevel("LoadLevel");
            // Level 1 loads as scene level2-1; the wait also needs timeScale back at 1, so the
            // level is running.
            RunUntil(() => Scene == "level2-1" && World.IsRunning && Time.timeScale == 1f);
            played = World._world;
            Do("wait 0.5");
            // Each step waits for its button to appear instead of using Do's fixed sequence.
            Input.PressKey(KeyCode.Escape);
            RunUntil(() => Screen.Contains("Restart [button]"));
            global::Player.Program.Tap("Restart");
            RunUntil(() => Screen.Contains("Yes [button]"));
            global::Player.Program.Tap("Yes");
            Do("wait 5");
            Assert.NotEqual(played, World._world);
        }

        [Fact]
        public void LosingTheLastLifeShowsGameOver()
        {
            StandardVessel vessel = PlayCourse(Course20());
            // With a single life, the spike ends the game; the game over screen offers MAIN MENU
            // and no Retry.
            Vessel._lives = 1;
            vessel.TriggerSpike();
            Do("wait 1");
            Assert.Contains("\"GAME OVER\"", Screen);
            Assert.Contains("GameOverMainMenu [button] \"MAIN MENU\"", Screen);
            Assert.DoesNotContain("Retry", Screen);
            Do("tap MAIN MENU");
            Assert.Equal("MainMenu", Scene);
        }
    }
}
