/*
 * Exercises the game's store, ads, analytics, live settings, cross promotion and Facebook code,
 * setting and reading the services' static state directly, such as videoAvailable, adsAvailable
 * and the recorded events. StartLevel loads a level the way level select does and waits until it
 * is playable or showing its remove-ads offer, and Logged searches the recorded analytics events
 * by name and one parameter. Live settings come from a local SettingsServer opened in a using
 * block. FreshLiveSettings puts a new manager into the static Instance, so each load starts with
 * nothing loaded.
 */
extern alias Game;

using System.Linq;
using System.Reflection;
using EVDAFEN;
using UnityEngine;
using Xunit;

namespace EVDAFEN.Tests
{
    public class ServicesTests : PlayerTest
    {
        static bool Logged(string name, string key = null, string value = null)
        {
            // With no key, any event of that name matches; with a key, the event must carry that
            // key with exactly that value.
            return FlurryAgent.events.Any(e => e.name == name && (key == null || (e.parameters != null && e.parameters.ContainsKey(key) && e.parameters[key] == value)));
        }

        /// <summary>
        /// Loads a level as level select does and runs until it is playable or shows its remove-ads
        /// offer.
        /// </summary>
        static void StartLevel(int level)
        {
            LoadLevelScreen.LevelToLoad = level;
            // Cleared so that a restart flag left by an earlier test cannot make this load count
            // as a restart.
            World.IsRestart = false;
            Application.LoadLevel("LoadLevel");
            // Ready means the World is for this level and running, and either time runs at scale 1
            // or the remove-ads offer is on screen; the three extra seconds let whatever the load
            // started play out.
            RunUntil(() => World._world != null && World._world.LevelNum == level && (Time.timeScale == 1f || Screen.Contains("REMOVE ADS?")) && World.IsRunning);
            Do("wait 3");
        }

        [Fact]
        public void RemoveAdsFromLevelSelectFailsUnpaidAndUnlocksWhenOwned()
        {
            SolmeLioStore.Instance.Init();
            Do("tap CONTINUE GAME");
            Assert.Contains("RemoveAds [button] \"REMOVE ADS\"", Screen);
            // Each tap on the unpaid product fails and logs Bought_iAP_Failed, and the button
            // stays.
            Do("tap REMOVE ADS", "tap REMOVE ADS");
            Assert.False(SolmeLioStore.HasRemovedAds());
            Assert.False(UserSettings.I.GetIsPayingUser());
            Assert.Equal(2, FlurryAgent.events.Count(e => e.name == "Bought_iAP_Failed"));
            Assert.Contains("RemoveAds [button] \"REMOVE ADS\"", Screen);

            // Once the product is owned, a tap unlocks it, marks the user as paying, plays the
            // unlock effect and removes the button within 2 s.
            GooglePlayBilling.SetOwned(SolmeLioStore.ProductIdRemoveAds, true);
            Do("tap MAIN MENU", "tap CONTINUE GAME", "tap REMOVE ADS");
            Assert.True(SolmeLioStore.HasRemovedAds());
            Assert.True(UserSettings.I.GetIsPayingUser());
            Assert.NotNull(GameObject.Find("UnlockAllEffect(Clone)"));
            Do("wait 2");
            Assert.DoesNotContain("REMOVE ADS", Screen);
        }

        [Fact]
        public void NoAdComesBeforeTheThirdLevelNorForAPayingUser()
        {
            // A video is ready, yet level 2 shows no ad, and at level 4 a paying user gets no
            // impression either.
            VungleAndroid.videoAvailable = true;
            StartLevel(2);
            Assert.False(Game::SolmeLioAds.IsShowingOrAboutToShowAds);
            UserSettings.I.SetIsPayingUser(true);
            StartLevel(4);
            Assert.False(Logged("Ad_Impression"));
            Assert.True(((StandardVessel)World.vessel).canMove);
        }

        [Fact]
        public void AForcedAdPlaysBeforeANewLevelWhenOneIsAvailable()
        {
            // With nothing available, level 4 plays straight away; at level 6 the ready video is
            // shown, and at level 7, with no video, the prepared ads of the other network are
            // used. The vessel can move after each.
            StartLevel(4);
            Assert.True(((StandardVessel)World.vessel).canMove);
            Assert.False(Logged("Ad_Impression"));

            VungleAndroid.videoAvailable = true;
            StartLevel(6);
            Assert.True(Logged("Ad_Impression", "asType", "Vungle"));
            Assert.True(((StandardVessel)World.vessel).canMove);

            VungleAndroid.videoAvailable = false;
            Chartboost.adsAvailable = true;
            Game::SolmeLioAds.PrepareChartBoostAds();
            StartLevel(7);
            Assert.True(Logged("Ad_Impression", "asType", "ChartBoost"));
            Assert.True(((StandardVessel)World.vessel).canMove);
        }

        [Fact]
        public void LevelFiveOffersToRemoveAdsThenPlays()
        {
            SolmeLioStore.Instance.Init();
            // Level 5 stops for the offer; PLAY is not there at first and is tapped after 3 s.
            StartLevel(5);
            Assert.Contains("\"REMOVE ADS?\"", Screen);
            Assert.DoesNotContain("\"PLAY\"", Screen);
            Do("wait 3", "tap PLAY", "wait 2");
            Assert.Equal(1f, Time.timeScale);
            Assert.True(((StandardVessel)World.vessel).canMove);
        }

        [Fact]
        public void AWatchedVideoGivesThreeLivesAfterGameOver()
        {
            // A game over with a video ready offers three lives; watching it and tapping CONTINUE
            // keeps the player in level2-1 with 3 lives and time running.
            StandardVessel vessel = PlayLevel(1);
            VungleAndroid.videoAvailable = true;
            Vessel._lives = 1;
            vessel.TriggerSpike();
            Do("wait 1");
            Assert.Contains("\"CONTINUE?\"", Screen);
            Assert.Contains("\"GET 3 LIVES!\"", Screen);
            Do("tap GET 3 LIVES!", "tap CONTINUE", "wait 2");
            Assert.Equal(3, Vessel.Lives);
            Assert.Equal(1f, Time.timeScale);
            Assert.Equal("level2-1", Scene);
            // A second game over in the level offers the video and the menu again.
            Vessel._lives = 1;
            vessel.TriggerSpike();
            Do("wait 1");
            Assert.Contains("GetLives [button] \"GET 3 LIVES!\"", Screen);
            Assert.Contains("GameOverMainMenu [button] \"MAIN MENU\"", Screen);
        }

        [Fact]
        public void ASkippedVideoEndsInTheMainMenu()
        {
            StandardVessel vessel = PlayLevel(1);
            VungleAndroid.videoAvailable = true;
            // Watching only half the video gives nothing and ends in the main menu.
            VungleAndroid.watchedFraction = 0.5;
            Vessel._lives = 1;
            vessel.TriggerSpike();
            Do("wait 1", "tap GET 3 LIVES!");
            Assert.Equal("MainMenu", Scene);
        }

        [Fact]
        public void TheGameOverCountdownEndsInTheMainMenu()
        {
            StandardVessel vessel = PlayLevel(1);
            VungleAndroid.videoAvailable = true;
            Vessel._lives = 1;
            vessel.TriggerSpike();
            // Left alone, the game over screen goes to the menu within 8 s.
            Do("wait 8");
            Assert.Equal("MainMenu", Scene);
        }

        [Fact]
        public void MetricsRecordTheGameAndThePausesSession()
        {
            PlayLevel(1);
            // StartLevel logs the level number and isPayingUser as text; Clear then drops those
            // events, so the pause checks see only new ones.
            Assert.True(Logged("StartLevel", "level", "1"));
            Assert.True(Logged("StartLevel", "isPayingUser", "False"));
            FlurryAgent.Clear();
            Do("pause");
            // An application pause ends the analytics session and logs the pause; resuming opens a
            // new session.
            Assert.Contains(FlurryAgent.events, e => e.kind == FlurryEventKind.SessionEnd);
            Assert.True(Logged("Application_Paused"));
            Do("resume");
            Assert.True(FlurryAgent.sessionActive);
            Assert.True(Logged("Application_Resumed"));
        }

        static LiveSettingsManager FreshLiveSettings()
        {
            // Builds the manager through its non-public constructor and sets the static Instance
            // by reflection, so each call gives a manager with nothing loaded.
            LiveSettingsManager fresh = (LiveSettingsManager)System.Activator.CreateInstance(typeof(LiveSettingsManager), true);
            typeof(LiveSettingsManager).GetProperty("Instance").SetValue(null, fresh);
            return fresh;
        }

        [Fact]
        public void LiveSettingsAreSignedDecodedAndKept()
        {
            // {server} in crosspromo_url is replaced with the server's own address, as the
            // CrossPromoURL assert shows.
            string settings = "{\"ab_cohort\":\"B\",\"crosspromo_url\":\"{server}promos.json\",\"crosspromo\":true,\"callhome_freq\":3,\"latest_live_version\":\"2.0.0\"}";
            using (SettingsServer server = new SettingsServer(BuildSettings.Current.ServerSettingsSecret, settings))
            {
                BuildSettings.Current.ServerSettingsURL = server.CallHomeUrl;
                LiveSettingsManager live = FreshLiveSettings();
                bool loaded = false;
                live.Preload(() => loaded = true);
                RunUntil(() => loaded);
                // The server saw exactly one call, made with this device's identifier.
                Assert.Equal(new[] { DeviceIdentity.UniqueIdentifier }, server.Callers);
                Assert.Equal("B", live.ABCohort);
                Assert.Equal(server.Address + "promos.json", live.CrossPromoURL);
                Assert.True(live.CrossPromo);
                Assert.True(live.IsLiveVersion);
                // The decoded settings are also stored under liveSettings.
                Assert.Contains("\"ab_cohort\":\"B\"", Storage.persistent.GetString("liveSettings"));

                // Three bad answers: with null, the server signs the normal settings using a wrong
                // secret; otherwise it returns the raw text as is. Each still completes Preload
                // but leaves ABCohort null.
                foreach (string answer in new[] { null, "no separator", "0a:" + System.Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(settings)) })
                {
                    server.Secret = answer == null ? "wrong" : BuildSettings.Current.ServerSettingsSecret;
                    server.RawAnswer = answer;
                    live = FreshLiveSettings();
                    Storage.persistent.Delete("liveSettings");
                    loaded = false;
                    int calls = server.Callers.Count;
                    live.Preload(() => loaded = true);
                    // Waits for the new call, then a little real time for the answer, before
                    // waiting for the callback.
                    RunUntil(() => server.Callers.Count > calls);
                    RunRealTime(0.3);
                    RunUntil(() => loaded);
                    Assert.Null(live.ABCohort);
                }
            }
            // An unreachable server plus unparsable stored settings: Preload must still call back.
            BuildSettings.Current.ServerSettingsURL = "http://127.0.0.1:1/";
            LiveSettingsManager offline = FreshLiveSettings();
            Storage.persistent.Set("liveSettings", "{not json");
            bool called = false;
            offline.Preload(() => called = true);
            RunUntil(() => called);
        }

        [Fact]
        public void TheMainMenuLoadsCrossPromotionsWhenTheSettingsAllow()
        {
            string settings = "{\"crosspromo_url\":\"{server}promos.json\",\"crosspromo\":true,\"callhome_freq\":3}";
            using (SettingsServer server = new SettingsServer(BuildSettings.Current.ServerSettingsSecret, settings))
            {
                server.Documents["/promos.json"] = "[{\"game\":\"Other\"}]";
                BuildSettings.Current.ServerSettingsURL = server.CallHomeUrl;
                // The menu runs its set-up only while the static _initialized is false, so it is
                // reset by reflection on each pass.
                FieldInfo initialized = typeof(MainMenuScreen).GetField("_initialized", BindingFlags.Static | BindingFlags.NonPublic);
                foreach (bool allowed in new[] { true, false })
                {
                    // Switches crosspromo between true and false; the promos document is loaded
                    // only when it is true.
                    server.Settings = settings.Replace("true", allowed ? "true" : "false");
                    FreshLiveSettings();
                    Storage.persistent.Delete("liveSettings");
                    initialized.SetValue(null, false);
                    CrossPromotionManager.Instance.ClearPromos();
                    Application.LoadLevel("MainMenu");
                    // Waits until the menu's settings load has stored liveSettings, then gives the
                    // promo request real time to finish.
                    RunUntil(() => Storage.persistent.GetString("liveSettings") != string.Empty);
                    RunRealTime(0.5);
                    if (allowed) Assert.Contains("Other", CrossPromotionManager.Instance.Promos.ToString());
                    else Assert.Null(CrossPromotionManager.Instance.Promos);
                }
            }
        }

        [Fact]
        public void FacebookStaysOffAsShippedAndPostsOnceLoggedIn()
        {
            Do("tap OPTIONS");
            Assert.DoesNotContain("Facebook", Screen);
            // As shipped, Facebook is hidden in the options and a post sends no request.
            SolmeLioFacebook.PostLevelComplete(2, 3, 42f, false, StarValue.Gold, null);
            Assert.Empty(Facebook.instance.requests);

            BuildSettings.Current.FacebookEnabled = true;
            try
            {
                FacebookAndroid.TestReset();
                // With Facebook enabled but no login, a post sends nothing; a login with only read
                // permission still does not count as logged in.
                SolmeLioFacebook.PostLevelComplete(2, 3, 42f, false, StarValue.Gold, null);
                Assert.False(SolmeLioFacebook.IsLoggedIn);
                Assert.Empty(Facebook.instance.requests);

                // Read permissions granted alone; a later post asks for the publish ones.
                FacebookAndroid.TestLogIn("email");
                SolmeLioFacebook.PostLevelComplete(2, 3, 42f, false, StarValue.Gold, null);
                Assert.False(SolmeLioFacebook.IsLoggedIn);

                // A full login makes the next post go out exactly once, to me/feed.
                FacebookAndroid.TestLogIn();
                SolmeLioFacebook.PostLevelComplete(2, 3, 42f, false, StarValue.Gold, null);
                Assert.True(SolmeLioFacebook.IsLoggedIn);
                Assert.Equal(1, Facebook.instance.requests.Count(r => r.path == "me/feed"));
            }
            finally
            {
                // Restored in finally, so the enabled setting and login do not carry into other
                // tests.
                BuildSettings.Current.FacebookEnabled = false;
                FacebookAndroid.TestReset();
            }
        }
    }
}
