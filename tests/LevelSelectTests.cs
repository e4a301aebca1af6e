/*
 * Drives the level select screen through Do commands and checks the rendered Screen text and the
 * active Scene. Every test opens the screen with "tap CONTINUE GAME", and some first set progress
 * or the paying flag through UserSettings.I so the outcome is known. The tests cover choosing and
 * locking levels, switching packs, starting a level online and offline, and the three ways back to
 * the main menu.
 */
using UnityEngine;
using Xunit;

namespace EVDAFEN.Tests
{
    public class LevelSelectTests : PlayerTest
    {
        [Fact]
        public void ContinueOpensTheLastSelectedLevelAndLockedLevelsStayShut()
        {
            // With level 4 marked completed, Continue opens on level 5, level 3 can be picked, and
            // level 9 is still beyond reach.
            UserSettings.I.SetCompletedLevel(4, false);
            Do("tap CONTINUE GAME");
            Assert.Contains("LevelName \"05 SHARP EDGES\"", Screen);
            Do("tap Collider3");
            Assert.Contains("LevelName \"03 CONTACT\"", Screen);
            // The marker for circle 3 shows together with the name, so the selection is drawn and
            // not only named.
            Assert.Contains("Selected3 <Select03>", Screen);
            Do("tap Collider9");
            // The name stays on 03 after the tap on Collider9, so the locked circle changes
            // nothing.
            Assert.Contains("LevelName \"03 CONTACT\"", Screen);
            // A circle disabled and enabled again still selects.
            GameObject circle = GameObject.Find("LevelCircle");
            circle.SetActive(false);
            circle.SetActive(true);
            Do("tap Collider2");
            Assert.Contains("LevelName \"02 THE FACTORY\"", Screen);
        }

        [Fact]
        public void ThePackFlipperSwitchesPacksAndIsRemembered()
        {
            // PackRight moves to the extended pack, whose level numbers begin at 21.
            // SettingsAfterRestart reads the stored settings as a fresh start would, so the pack
            // choice has to be saved, not only held in memory.
            Do("tap CONTINUE GAME", "tap PackRight");
            Assert.Contains("Value \"EXTENDED\"", Screen);
            Assert.Contains("LevelName \"21 ", Screen);
            Assert.Equal(LevelPack.Extended, SettingsAfterRestart().GetCurrentPack());
            Do("tap PackLeft");
            // No level is completed in this test, so going back to the original pack lands on its
            // first level.
            Assert.Contains("LevelName \"01 ROUGH LANDING\"", Screen);
        }

        [Fact]
        public void StartLevelShowsTheLoadingScreenThenLoadsTheLevelScene()
        {
            UserSettings.I.SetCompletedLevel(2, false);
            // Level 2 is selected with its collider before starting, and the loading screen names
            // that level, not the one Continue opened on.
            Do("tap CONTINUE GAME", "tap Collider2", "tap START LEVEL");
            Assert.Equal("LoadLevel", Scene);
            Assert.Contains("Title \"LOADING\"", Screen);
            Assert.Contains("LevelName \"02 THE FACTORY\"", Screen);
            // The tip line has to show something other than the literal text LOADING HINT.
            Assert.DoesNotContain("LoadingTip \"LOADING HINT\"", Screen);
            // Starting a level stores it as the last one selected in the original pack.
            Assert.Equal(2, UserSettings.I.GetLastSelectedLevel(LevelPack.Original));
            Do("wait 2");
            // Level N loads as the scene named level2-N.
            Assert.Equal("level2-2", Scene);
        }

        [Fact]
        public void WithoutInternetANonPayingUserIsAskedToConnect()
        {
            // Reachability is switched off after the select screen opens, so the check happens on
            // START LEVEL and the load stops in LoadLevel with the no-internet dialog.
            Do("tap CONTINUE GAME", "net off", "tap START LEVEL", "wait 2");
            Assert.Equal("LoadLevel", Scene);
            Assert.Contains("dialog: " + Language.Get("no internet"), Screen);
            // Answering while still offline brings up another dialog. Once the net is back, the
            // same answer lets loading finish into level 1.
            Do("answer 0", "wait 1");
            Assert.Contains("dialog: ", Screen);
            Do("net on", "answer 0", "wait 2");
            Assert.Equal("level2-1", Scene);
        }

        [Fact]
        public void APayingUserLoadsOffline()
        {
            UserSettings.I.SetIsPayingUser(true);
            Do("net off", "tap CONTINUE GAME", "tap START LEVEL", "wait 2");
            Assert.Equal("level2-1", Scene);
            // Reachability is set back because "net off" changed it and later tests expect to be
            // online.
            Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        }

        [Theory]
        [InlineData("tap MAIN MENU")]
        [InlineData("key Escape")]
        [InlineData("key Menu")]
        public void BackGoesToTheMainMenu(string command)
        {
            // The on-screen button, the Escape key and the Menu key each lead back to MainMenu.
            Do("tap CONTINUE GAME", command);
            Assert.Equal("MainMenu", Scene);
        }
    }
}
