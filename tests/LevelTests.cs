/*
 * Loads level data through PlayLevel and checks what the loader builds, how the vessel and camera
 * answer to tilt, how finishing a level fills the completion result, and how restart and the next
 * level load. Count tallies active objects by name in Engine.Objects, so the numbers reflect the
 * built scene once loading is done.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace EVDAFEN.Tests
{
    public class LevelTests : PlayerTest
    {
        /// <summary>
        /// Counts only objects that are active in the hierarchy, so inactive copies of a name are
        /// left out.
        /// </summary>
        static int Count(string name)
        {
            return Engine.Objects.Count(go => go.name == name && go.activeInHierarchy);
        }

        [Fact]
        public void ALevelIsBuiltFromItsData()
        {
            StandardVessel vessel = PlayLevel(1);
            Assert.True(World.IsRunning);
            Assert.Equal("level2-1", Scene);
            Assert.NotNull(World.GetParallaxLayer(0));
            // The expected counts are written as products: 210 tiles and 70 out-of-world pieces
            // for level 1.
            Assert.Equal(7 * 30, Count("t"));
            Assert.Equal(7 * 2 + 28 * 2, Count("outOfWorld"));
            Assert.Equal(1, Count("death"));
            Assert.Equal(3, Count("LifeOrbEntity"));
            Assert.Equal(1, Count("CheckpointEntity"));
            Assert.Equal(1, Count("MainframeEntity"));
            // The vessel starts at z -1760, the level's start point, and on layer 0 below the
            // topmost layer 1.
            Assert.Equal(new Vector3(0f, 1f, -1760f), vessel.transform.position);
            Assert.Equal(1, World._world.TopmostLayer);
            Assert.Equal(0, vessel.Layer);
            Assert.Equal(3, World.lifeOrbsOnLevel);
            AssertNoScriptErrors();
        }

        [Fact]
        public void TheVesselMovesWithTheTiltAndTheCameraFollows()
        {
            StandardVessel vessel = PlayLevel(1);
            Vector3 start = vessel.transform.position;
            Do("wait 1");
            // With no tilt, the vessel has not moved after a second.
            Assert.Equal(start, vessel.transform.position);

            Do("tilt 0 0.3", "wait 0.5");
            // A forward tilt of 0.3 moves the vessel more than 100 along +z in half a second. The
            // camera window keeps within 200 of it.
            Assert.True(vessel.transform.position.z > start.z + 100f);
            Assert.InRange(World.cameraFollow.windowPosZ, vessel.transform.position.z - 200f, vessel.transform.position.z + 200f);

            Do("tilt -0.3 0", "wait 1");
            // A sideways tilt to the left then brings the vessel to an x between -141 and -135
            // within a second.
            Assert.InRange(vessel.transform.position.x, -141f, -135f);
        }

        [Fact]
        public void ReachingTheEndCompletesTheLevel()
        {
            PlayLevel(1);
            // Three seconds of forward tilt are not enough to finish the level. Twelve more
            // seconds reach LevelComplete, where the result holds the level number, all 3 orbs, no
            // losses and a time of 10 to 20 seconds.
            Do("tilt 0 0.3", "wait 3");
            Assert.Equal("level2-1", Scene);
            Do("wait 12");
            Assert.Equal("LevelComplete", Scene);
            LevelCompleteResult result = LevelCompleteScreen.Result;
            Assert.Equal(1, result.LevelNum);
            Assert.Equal(3, result.OrbsOnLevel);
            Assert.Equal(3, result.OrbsCollected);
            Assert.Equal(0, result.PlayerLivesLost);
            Assert.Equal(0, result.PlayerLostShields);
            Assert.False(result.Expert);
            Assert.InRange(result.CompletionTime, 10f, 20f);
        }

        [Fact]
        public void ALevelRestartsAndTheNextOneLoads()
        {
            PlayLevel(2);
            // Playing level 2 again with the restart argument keeps scene level2-2 and puts the
            // vessel back at the start point.
            StandardVessel vessel = PlayLevel(2, true);
            Assert.Equal("level2-2", Scene);
            Assert.Equal(new Vector3(0f, 1f, -1760f), vessel.transform.position);
            PlayLevel(3);
            Assert.Equal("level2-3", Scene);
            // World.levelNum follows the level that was loaded last.
            Assert.Equal(3, World.levelNum);
        }
    }
}
