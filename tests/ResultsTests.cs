/*
 * Plays a level through to the LevelComplete screen and opens the later scenes directly, checking
 * the counted results, stars, saved best times and names, leaderboards, credits, the end-of-game
 * screens and the episode two screen. Local leaderboards live in a static cache, so it is reset
 * both when a test instance is built and in Dispose. Finish and Open are the two ways in: Finish
 * plays a level with a steady tilt until LevelComplete loads, and Open loads a scene by name and
 * checks that it arrived. AddEntry writes board entries, and Rows counts the row objects on
 * screen.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

namespace EVDAFEN.Tests
{
    public class ResultsTests : PlayerTest
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so this reset runs before every one.
        /// </summary>
        public ResultsTests()
        {
            // The boards are cached in a static: each test starts from empty ones and leaves none.
            LocalLeaderboard.ResetLeaderboards();
        }

        public override void Dispose()
        {
            LocalLeaderboard.ResetLeaderboards();
            base.Dispose();
        }

        /// <summary>
        /// Plays the level to its mainframe: all orbs, no shield lost, well under par.
        /// </summary>
        static void Finish(int level)
        {
            PlayLevel(level);
            // A steady 0.3 forward tilt is the whole run; RunUntil allows 30 s to reach
            // LevelComplete.
            Do("tilt 0 0.3");
            RunUntil(() => Scene == "LevelComplete", 30f);
        }

        /// <summary>
        /// Loads a scene directly, as the game's code does.
        /// </summary>
        static void Open(string scene)
        {
            UnityEngine.Application.LoadLevel(scene);
            // The one-second wait lets the scene start before the caller taps or asserts.
            Do("wait 1");
            Assert.Equal(scene, Scene);
        }

        static void AddEntry(string name, float time, bool expert, int level)
        {
            // Each entry gets one star and the current time; the expert flag goes both into the
            // entry and, as the selector, to the board it is added to.
            new LocalLeaderboard().AddEntry(new LeaderboardEntryVO { name = name, time = time, star = 1, expert = expert, date = DateTime.Now }, expert, level);
        }

        /// <summary>
        /// Counts active objects named Row, empty ones included; an empty level shows four of them.
        /// </summary>
        static int Rows { get { return Engine.Objects.Count(go => go.name == "Row" && go.activeInHierarchy); } }

        [Fact]
        public void LevelCompleteCountsUpSavesABetterResultAndTakesAName()
        {
            Finish(1);
            // The screen counts up in stages: orbs by 2 s, the shield line by 6 s, and a tap on
            // Background skips ahead to the stars.
            Do("wait 2");
            Assert.Contains("OrbsValue \"03/3\"", Screen);
            Assert.DoesNotContain("PLAYER", Screen);
            Do("wait 4");
            Assert.Contains("PlayerValue \"NO SHIELD LOST\"", Screen);
            Assert.DoesNotContain("LEADERBOARD NAME", Screen);
            Do("tap Background");
            Assert.Contains("TimeStar <Skillstars/2>", Screen);
            Assert.Contains("ResultValue \"GOLD STAR!\"", Screen);
            Assert.Contains("ResultStar <SkillstarsLarge/2>", Screen);
            Do("tap NameInput", "type ACE");
            Assert.Contains("NameInput [button] \"ACE\"", Screen);
            // Going by the asserts, the saved settings hold this run's time, 3 stars, level 2
            // unlocked and the typed name.
            float time = LevelCompleteScreen.Result.CompletionTime;
            UserSettings saved = SettingsAfterRestart();
            Assert.Equal(time, saved.GetBestTime(1, false));
            Assert.Equal(3, saved.GetLevelStar(1, false));
            Assert.Equal(2, saved.GetMaxSelectableLevel(LevelPack.Original));
            Assert.Equal("ACE", saved.GetUserName());
            Do("tap CONTINUE", "wait 1");
            Assert.Equal("PostComplete", Scene);

            // A worse run shows its own result and keeps the saved ones.
            LevelCompleteScreen.Result = new LevelCompleteResult { LevelNum = 1, CompletionTime = 300f, OrbsOnLevel = 10, OrbsCollected = 4, PlayerLostShields = 1 };
            Open("LevelComplete");
            Do("tap Background");
            Assert.Contains("ResultValue \"BRONZE STAR!\"", Screen);
            Assert.Contains("PlayerValue \"1 SHIELD LOST\"", Screen);
            Assert.Equal(time, UserSettings.I.GetBestTime(1, false));
            Assert.Equal(3, UserSettings.I.GetLevelStar(1, false));
            AssertNoScriptErrors();
        }

        [Theory]
        [InlineData(false, "YOU ARE THE TRUE MASTER", "UI_Superstar")]
        [InlineData(true, "THE TRUE MASTERS ENVY", "UI_SuperstarExpert")]
        public void AllGoldShowsTheSuperStarBeforeContinuing(bool expert, string text, string star)
        {
            UserSettings.I.SetExpert(expert);
            // Gold on levels 2 to 19, plus the gold run on level 1, makes levels 1 to 19 all gold
            // for the chosen mode.
            for (int level = 2; level <= 19; level++) UserSettings.I.SetLevelStar(level, 3, expert);
            Finish(1);
            Do("tap Background", "wait 2");
            Assert.Contains("\"" + text + "\"", Screen);
            Assert.Contains("SuperStar <" + star + ">", Screen);
            Assert.DoesNotContain("LEADERBOARD NAME", Screen);
            // The first CONTINUE swaps the super star for the name prompt; the second leaves for
            // PostComplete.
            Do("tap CONTINUE", "wait 1");
            Assert.Contains("LEADERBOARD NAME", Screen);
            Assert.DoesNotContain("SuperStar", Screen);
            Do("tap CONTINUE", "wait 1");
            Assert.Equal("PostComplete", Scene);
            AssertNoScriptErrors();
        }

        [Fact]
        public void PostCompleteAddsTheResultToTheTopTenAndGoesOn()
        {
            Finish(1);
            float time = LevelCompleteScreen.Result.CompletionTime;
            // Ten entries run from 2.5 s faster to 6.5 s slower than the run: P2 at time - 0.5
            // ranks 3rd, so the run ranks 4th, and P9 at time + 6.5 falls off the ten-entry board.
            for (int i = 0; i < 10; i++) AddEntry("P" + i, time - 2.5f + i, false, 1);
            // This expert entry only appears once the board is switched to Expert.
            AddEntry("EVE", 30f, true, 1);
            Do("tap Background", "tap CONTINUE", "wait 1");
            Assert.Contains("Title \"LEADERBOARD\"", Screen);
            Assert.Contains("Name \"3. P2\"", Screen);
            Assert.Contains("Name \"4. Player\"", Screen);
            string saved = SettingsAfterRestart().GetString("Leaderboard(False,1)");
            // Counting "name" keys in the stored text gives the number of entries, 10.
            Assert.Equal(10, saved.Split("\"name\"").Length - 1);
            Assert.Contains("Player", saved);
            Assert.DoesNotContain("P9", saved);

            Do("tap Expert");
            Assert.Contains("Name \"1. EVE\"", Screen);
            Assert.Contains("Expert <UI_LeaderboardExpertOn>", Screen);
            // TRY AGAIN asks first and hides the rows behind the dialog; NO brings them back.
            Do("tap TRY AGAIN");
            Assert.Contains("ConfirmTitle \"RESTART LEVEL?\"", Screen);
            Assert.DoesNotContain("Row", Screen);
            Do("tap NO");
            Assert.Contains("Name \"1. EVE\"", Screen);
            Do("tap MAIN MENU");
            Assert.Contains("ConfirmTitle \"EXIT TO MAIN MENU?\"", Screen);
            Do("tap YES");
            Assert.Equal("MainMenu", Scene);

            Open("PostComplete");
            // NEXT LEVEL queues level 2 as a fresh start; TRY AGAIN with YES queues level 1 again
            // as a restart.
            Do("tap NEXT LEVEL");
            Assert.Equal("LoadLevel", Scene);
            Assert.Equal(2, LoadLevelScreen.LevelToLoad);
            Assert.False(World.IsRestart);
            RunUntil(() => Scene == "level2-2");
            Open("PostComplete");
            Do("tap TRY AGAIN", "tap YES");
            Assert.Equal("LoadLevel", Scene);
            Assert.Equal(1, LoadLevelScreen.LevelToLoad);
            Assert.True(World.IsRestart);
            AssertNoScriptErrors();
        }

        [Fact]
        public void LeaderboardsShowEachLevelAndModeThenGoBack()
        {
            // Entries only exist for level 2: level 1 shows four empty rows, LevelRight reaches
            // level 2, and 61.5 s is formatted as 01:01.500.
            AddEntry("ACE", 61.5f, false, 2);
            AddEntry("EVE", 70f, true, 2);
            Do("tap LEADERBOARDS");
            float largeY = GameObject.Find("LeaderboardViewport").camera.rect.y;
            Assert.Contains("Value \"LEVEL 1\"", Screen);
            Assert.Equal(4, Rows);
            Assert.DoesNotContain("Name \"", Screen);
            Do("tap LevelRight");
            Assert.Contains("Name \"1. ACE\"", Screen);
            Assert.Contains("Time \"01:01.500\"", Screen);
            Do("tap Expert");
            Assert.Contains("Name \"1. EVE\"", Screen);
            Assert.Contains("Star <SkillstarsExpert/1>", Screen);
            // Two LevelLeft steps from level 2 wrap around to level 32.
            Do("tap LevelLeft", "tap LevelLeft");
            Assert.Contains("Value \"LEVEL 32\"", Screen);
            Assert.DoesNotContain("Name \"", Screen);
            Do("tap GO BACK", "wait 1");
            Assert.Equal("MainMenu", Scene);
            Do("tap LEADERBOARDS", "key Escape");
            Assert.Equal("MainMenu", Scene);
            // Unity fixes no Start order: the view may start before the screen.
            Engine.ExecutionOrder[typeof(LeaderboardView)] = -1;
            try
            {
                Do("tap LEADERBOARDS");
                Assert.Equal(largeY, GameObject.Find("LeaderboardViewport").camera.rect.y);
            }
            finally
            {
                // Removed in finally, so the changed start order cannot carry into other tests.
                Engine.ExecutionOrder.Remove(typeof(LeaderboardView));
            }
            AssertNoScriptErrors();
        }

        [Fact]
        public void CreditsShowCardsAndNamesAndReturnOnATapEscapeOrTheEnd()
        {
            // The Background tap on the menu opens the credits; from then on the cards follow a
            // fixed timeline, with PRODUCER by 12 s and a cloned title by 60 s.
            Do("tap CREDITS", "tap Background");
            Assert.Equal("Credits", Scene);
            Do("wait 12");
            Assert.Contains("Title \"PRODUCER\"", Screen);
            Do("wait 48");
            Assert.Contains("Title(Clone) \"ORIGINAL PROGRAMMING\"", Screen);
            // A tap or Escape in the credits returns to the main menu.
            Do("tap Background");
            Assert.Equal("MainMenu", Scene);
            Do("tap CREDITS", "wait 2", "key Escape");
            Assert.Equal("MainMenu", Scene);
            // Left alone, the credits are still running at 102 s and have returned to the menu by
            // 104 s.
            Do("tap CREDITS", "wait 102");
            Assert.Equal("Credits", Scene);
            Do("wait 2");
            Assert.Equal("MainMenu", Scene);
            AssertNoScriptErrors();
        }

        [Fact]
        public void FlagNinetyFiveEndsTheGameAndYouAreGoodShowsOnce()
        {
            // A level's script raises the flag, as the last level does when it ends the game.
            PlayCourse(new Course(20).Entity(224, 1120, Course.VesselStart).Scripts("[intro 1]\nspawn\nwait 2\nflag 95\n"));
            // The script raises flag 95 two seconds after spawning, so three seconds is enough to
            // reach Credits; Escape from these credits leads to EndOfGame.
            Do("wait 3");
            Assert.Equal("Credits", Scene);
            Do("wait 2", "key Escape");
            Assert.Equal("EndOfGame", Scene);
            Assert.Contains("Title \"CONGRATULATIONS! YOU HAVE COMPLETED THE GAME!\"", Screen);
            Assert.DoesNotContain("FACEBOOK", Screen);
            // YouAreGood follows EndOfGame the first time, and the fact that it was shown is
            // saved.
            Do("tap MAIN MENU");
            Assert.Equal("YouAreGood", Scene);
            Assert.Contains("\"YOU ARE REALLY GOOD! BUT ARE YOU GOOD ENOUGH TO RECEIVE GOLD STARS ON ALL THE LEVELS?\"", Screen);
            Assert.True(SettingsAfterRestart().GetHasShownYouAreGood());
            Do("tap Background");
            Assert.Equal("MainMenu", Scene);

            // Once it has been shown, EndOfGame goes straight to the menu.
            Open("EndOfGame");
            Do("tap MAIN MENU");
            Assert.Equal("MainMenu", Scene);
            // Nor when levels 1 to 20 are all gold.
            UserSettings.I.SetHasShownYouAreGood(false);
            for (int level = 1; level <= 20; level++) UserSettings.I.SetLevelStar(level, 3, false);
            Open("EndOfGame");
            Do("tap MAIN MENU");
            Assert.Equal("MainMenu", Scene);
            AssertNoScriptErrors();
        }

        [Fact]
        public void EpisodeTwoOpensTheTrailerAndGoesBack()
        {
            // Only the trailer button is offered; tapping it opens a web page, recorded in
            // lastOpenedURL.
            Open("EpisodeTwo");
            Assert.DoesNotContain("BUY EP2", Screen);
            Do("tap VIEW TRAILER");
            Assert.StartsWith("http://www.youtube.com/", UnityEngine.Application.lastOpenedURL);
            Do("tap GO BACK", "wait 1");
            Assert.Equal("MainMenu", Scene);
            AssertNoScriptErrors();
        }
    }
}
