/*
 * Tests, through typed player commands, connecting a Sphero robot from the options menu and losing
 * that connection. Each test starts from the main menu set up by PlayerTest, with a simulated
 * robot provider controlled by "sphero" commands. The connection shows in the static
 * SolmeLioInput.UseSphero, which the tests check after each step.
 */
extern alias Game;

using UnityEngine;
using Xunit;

namespace EVDAFEN.Tests
{
    public class SpheroTests : PlayerTest
    {
        public SpheroTests()
        {
            // The provider and the connected flag are statics, so they are cleared here or a robot
            // paired in an earlier test would still be found.
            SpheroProvider.Reset();
            SpheroConnectScreen.HasConnectedRobot = false;
        }

        [Fact]
        public void TheConnectScreenSaysWhatIsMissingAndConnectsAPairedRobot()
        {
            // Each reopening of the connect screen after one change shows the next missing
            // requirement: first Bluetooth, then pairing, then success.
            Do("tap OPTIONS", "tap CONNECT SPHERO");
            Assert.Contains("SubTitle \"" + Language.Get("Bluetooth Not Enabled").ToUpper() + "\"", Screen);
            Do("sphero on", "tap GO BACK", "tap CONNECT SPHERO");
            Assert.Contains("SubTitle \"" + Language.Get("Need to pair a Sphero").ToUpper() + "\"", Screen);
            Do("sphero pair Alpha", "tap GO BACK", "tap CONNECT SPHERO");
            Assert.Contains("SubTitle \"" + Language.Get("Connection Success").ToUpper() + "\"", Screen);
            Assert.True(SolmeLioInput.UseSphero);
            // After connecting, the first paired robot's LED is expected to be mid grey.
            Assert.Equal(new Color(0.5f, 0.5f, 0.5f), SpheroProvider.GetSharedProvider().PairedSpheros[0].LEDColor);
        }

        [Fact]
        public void SeveralRobotsAreListedAndAFailedConnectionBringsTheListBack()
        {
            Do("sphero on", "sphero pair Alpha", "sphero pair Beta", "tap OPTIONS", "tap CONNECT SPHERO");
            Assert.Contains("\"ALPHA\"", Screen);
            // After the failed attempt the robot list is shown again and input stays off, while a
            // second tap on the same robot connects.
            Do("sphero fail", "tap BETA");
            Assert.Contains("\"BETA\"", Screen);
            Assert.False(SolmeLioInput.UseSphero);
            Do("tap BETA");
            Assert.True(SolmeLioInput.UseSphero);
        }

        [Fact]
        public void TheRobotSteersUntilItDropsOut()
        {
            Do("sphero on", "sphero pair Alpha", "tap OPTIONS", "tap CONNECT SPHERO", "tap GO BACK", "tap GO BACK", "wait 1");
            StandardVessel vessel = PlayLevel(1);
            float z = vessel.transform.position.z;
            Do("sphero tilt 0 0.3", "wait 0.3");
            // A tilt of 0.3 held for 0.3 seconds must move the vessel more than 20 units along z.
            Assert.True(vessel.transform.position.z > z + 20f);
            Do("sphero drop", "wait 0.5");
            Assert.False(SolmeLioInput.UseSphero);
            z = vessel.transform.position.z;
            Do("wait 0.5");
            // Once the robot drops out, the vessel's z position stays exactly the same over the
            // next half second.
            Assert.Equal(z, vessel.transform.position.z);
        }

        [Fact]
        public void PausingDisconnectsUnlessForAnAd()
        {
            Do("sphero on", "sphero pair Alpha", "tap OPTIONS", "tap CONNECT SPHERO");
            // A pause between the two ad reports keeps the robot connected, while a pause after
            // them disconnects it.
            Game::SolmeLioAds.ReportAboutToSeeAd();
            Do("pause", "resume");
            Assert.True(SolmeLioInput.UseSphero);
            Game::SolmeLioAds.ReportHaveSeenAd();
            Do("pause", "resume");
            Assert.False(SolmeLioInput.UseSphero);
        }

        [Fact]
        public void TheOptionsDisconnectButtonFallsBackToTilt()
        {
            Do("sphero on", "sphero pair Alpha", "tap OPTIONS", "tap CONNECT SPHERO", "tap GO BACK");
            Assert.Contains("\"DISCONNECT SPHERO\"", Screen);
            // The options screen swaps its button label back to CONNECT SPHERO once disconnected.
            Do("tap DISCONNECT SPHERO");
            Assert.False(SolmeLioInput.UseSphero);
            Assert.Contains("\"CONNECT SPHERO\"", Screen);
        }
    }
}
