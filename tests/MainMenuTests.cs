/*
 * Drives the main menu and its screens through Do commands and checks Screen, Scene, the stored
 * settings and Engine.QuitRequested. The tests run options, calibration, the quit prompt and New
 * Game, with and without progress. Stored values are read back through SettingsAfterRestart or new
 * StorageUnit and LocalLeaderboard objects, so they must have been written, not only held in
 * memory.
 */
using UnityEngine;
using Xunit;

namespace EVDAFEN.Tests
{
    public class MainMenuTests : PlayerTest
    {
        [Fact]
        public void MainMenuShowsItsButtons()
        {
            // Screen quotes each label, so every check looks for the label inside quotes.
            foreach (string text in new[] { "NEW GAME", "CONTINUE GAME", "OPTIONS", "LEADERBOARDS", "CREDITS" })
                Assert.Contains("\"" + text + "\"", Screen);
            AssertNoScriptErrors();
        }

        [Fact]
        public void OptionsAreKeptAfterARestart()
        {
            // Each arrow moves one option a step: difficulty to EXPERT, music and sound muted,
            // vibration off.
            Do("tap OPTIONS", "tap DifficultyRight", "tap MusicRight", "tap SoundLeft", "tap VibrationRight");
            Assert.Contains("Value \"EXPERT\"", Screen);
            Do("tap GO BACK", "wait 1");
            Assert.Contains("\"NEW GAME\"", Screen);

            UserSettings again = SettingsAfterRestart();
            // The mute flags are read from a new StorageUnit named settings, so they must have
            // been written under these keys.
            Assert.True(new StorageUnit("settings", true).GetBool("_muteMusic"));
            Assert.True(new StorageUnit("settings", true).GetBool("_muteSound"));
            Assert.True(again.expert);
            Assert.False(again.GetVibration());
        }

        [Fact]
        public void CalibrationIsStoredAndTheScreenGoesBack()
        {
            Do("tap OPTIONS", "tap CALIBRATE CONTROLS", "wait 1", "tilt 0.3 0", "tap CALIBRATE");
            Assert.Contains("\"CALIBRATED!\"", Screen);
            Assert.DoesNotContain("GO BACK", Screen);
            // The stored center is the look rotation of the normalized acceleration at the moment
            // CALIBRATE was tapped, here with the 0.3 sideways tilt held.
            Assert.Equal(Quaternion.LookRotation(Input.acceleration.normalized, Vector3.up), UserSettings.I.centerCalibration);
            // The y part of that rotation, which the sideways tilt makes nonzero, is kept in
            // persistent storage.
            Assert.NotEqual(0f, Storage.persistent.GetFloat("centerCalibration_y"));
            // The back button stays hidden while CALIBRATED! shows, and the options screen returns
            // by itself within 3 seconds.
            Do("wait 3");
            Assert.Contains("\"GAME OPTIONS\"", Screen);
        }

        [Fact]
        public void EscapeAsksBeforeQuitting()
        {
            Do("key Escape");
            Assert.Contains("\"QUIT?\"", Screen);
            Do("tap NO");
            Assert.Contains("\"NEW GAME\"", Screen);
            // Answering NO returns to the menu and leaves QuitRequested unset. Only YES sets it, a
            // second later.
            Assert.False(Engine.QuitRequested);
            Do("key Escape", "tap YES", "wait 1");
            Assert.True(Engine.QuitRequested);
        }

        [Fact]
        public void NewGameStartsLevelOneAtOnceWithoutProgress()
        {
            // With no progress stored, NEW GAME skips the confirmation and loads level 1 straight
            // away.
            Do("tap NEW GAME");
            Assert.Equal("LoadLevel", Scene);
            Assert.Equal(1, LoadLevelScreen.LevelToLoad);
        }

        [Fact]
        public void NewGameErasesProgressOnceConfirmed()
        {
            UserSettings s = UserSettings.I;
            // Progress is seeded in both packs (levels 7 and 24), along with a star, a best time
            // and a leaderboard entry for level 2, so NEW GAME has something to erase and asks
            // first.
            s.SetLevelStar(2, 3, false);
            s.SetBestTime(50f, 2, true);
            s.SetHighestPlayedLevel(7);
            s.SetHighestPlayedLevel(24);
            s.SetCompletedLevel(7, false);
            s.SetCompletedLevel(24, false);
            new LocalLeaderboard().AddEntry(new LeaderboardEntryVO { name = "ACE", time = 40f, date = System.DateTime.Now }, false, 2);

            Do("tap NEW GAME");
            Assert.Contains("\"ARE YOU SURE?\"", Screen);
            Do("tap NO");
            // Answering NO keeps the star that was seeded.
            Assert.Equal(3, s.GetLevelStar(2, false));
            Do("tap NEW GAME", "tap YES");

            Assert.Equal("LoadLevel", Scene);
            Assert.False(s.GetHasAnyProgress());
            Assert.Equal(0f, s.GetBestTime(2, true));
            // Erasing sets the highest played level to 0 in the original pack and to 20 in the
            // extended pack. The selectable levels restart at 1 and 21, the first level of each
            // pack.
            Assert.Equal(0, s.GetHighestPlayedLevel(LevelPack.Original));
            Assert.Equal(20, s.GetHighestPlayedLevel(LevelPack.Extended));
            Assert.Equal(1, s.GetMaxSelectableLevel(LevelPack.Original));
            Assert.Equal(21, s.GetMaxSelectableLevel(LevelPack.Extended));
            // The local leaderboard for level 2 is also emptied.
            Assert.Empty(new LocalLeaderboard().GetList(false, 2));
        }

        [Theory]
        [InlineData("CONTINUE GAME", "LevelSelect")]
        [InlineData("LEADERBOARDS", "Leaderboard")]
        [InlineData("CREDITS", "Credits")]
        public void MenuButtonsOpenTheirScenes(string button, string scene)
        {
            // Each button opens the scene with the matching name.
            Do("tap " + button);
            Assert.Equal(scene, Scene);
        }
    }
}
