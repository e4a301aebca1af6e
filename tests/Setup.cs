using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace EVDAFEN.Tests
{
    /// <summary>
    /// Each test starts from an empty scene, with PlayerPrefs in a file of its own temporary folder.
    /// </summary>
    public abstract class EngineTest : IDisposable
    {
        protected readonly string Folder;

        protected EngineTest()
        {
            Folder = Path.Combine(Path.GetTempPath(), "evdafen-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Folder);
            Environment.SetEnvironmentVariable("UNITY_PLAYERPREFS", Path.Combine(Folder, "prefs.txt"));
            PlayerPrefs.Reload();
            Storage.persistent.Delete();
            UserSettings.I.ResetToDefaults();
            Engine.Reset();
            qualeVex.Instance.name = "qualeVex";
            Debug.verbose = false;
            Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            typeof(SolmeLioStore).GetField("_hasPurchasedRemoveAds", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).SetValue(null, false);
            GooglePlayBilling.SetOwned(SolmeLioStore.ProductIdRemoveAds, false);
            VungleAndroid.videoAvailable = false;
            VungleAndroid.watchedFraction = 1.0;
            Chartboost.adsAvailable = false;
            FlurryAgent.Clear();
        }

        /// <summary>
        /// Runs frames for the given seconds of real time, for answers from across the network.
        /// </summary>
        protected static void RunRealTime(double seconds)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (DateTime.Now < end)
            {
                Engine.Frame(1f / 30f);
                System.Threading.Thread.Sleep(1);
            }
        }

        /// <summary>
        /// No script has thrown since the test began.
        /// </summary>
        protected static void AssertNoScriptErrors()
        {
            Assert.True(Engine.Exceptions.Count == 0, string.Join("\n", Engine.Exceptions));
        }

        /// <summary>
        /// Runs frames until the condition holds, failing after the given real seconds.
        /// </summary>
        protected static void RunUntil(Func<bool> condition, float seconds = 10f)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (!condition())
            {
                Assert.True(DateTime.Now < end, "timed out");
                Engine.Frame(1f / 30f);
                System.Threading.Thread.Sleep(1);
            }
        }

        /// <summary>
        /// The user settings as the next run of the program finds them in the saved preferences.
        /// </summary>
        protected static UserSettings SettingsAfterRestart()
        {
            PlayerPrefs.Save();
            PlayerPrefs.Reload();
            StorageUnit running = Storage.persistent;
            Storage.persistent = new StorageUnit("persistent", true);
            try { return new UserSettings(); }
            finally { Storage.persistent = running; }
        }

        public virtual void Dispose()
        {
            Environment.SetEnvironmentVariable("UNITY_RESOURCES", null);
            Engine.Reset();
            try { Directory.Delete(Folder, true); } catch (IOException) { }
        }
    }
}

namespace EVDAFEN.Tests
{
    /// <summary>
    /// Drives the game as the player does: from the main menu, with typed commands.
    /// </summary>
    public abstract class PlayerTest : EngineTest
    {
        protected PlayerTest()
        {
            UnityEngine.Application.systemLanguage = UnityEngine.SystemLanguage.English;
            Language.SetLanguage(UnityEngine.SystemLanguage.English);
            global::Player.Program.Start();
        }

        protected static void Do(params string[] commands)
        {
            foreach (string command in commands) global::Player.Program.Execute(command);
        }

        protected static string Screen { get { return global::Player.Program.Look(); } }

        protected static string Scene { get { return UnityEngine.Application.loadedLevelName; } }

        /// <summary>
        /// Plays a course the test made, as level 1.
        /// </summary>
        protected StandardVessel PlayCourse(Course course)
        {
            course.Install(Folder, 1);
            return PlayLevel(1);
        }

        /// <summary>
        /// Loads a level through the loading screen, as level select does, until the vessel can move.
        /// </summary>
        protected static StandardVessel PlayLevel(int levelNum, bool restart = false)
        {
            LoadLevelScreen.LevelToLoad = levelNum;
            World.IsRestart = restart;
            UnityEngine.Application.LoadLevel("LoadLevel");
            Engine.Frame(1f / 30f);
            string scene = UserSettings.I.GetSceneName(levelNum);
            RunUntil(() => Scene == scene && World._world != null && World.vessel is StandardVessel && World.vessel && ((StandardVessel)World.vessel).canMove
                && ((StandardVessel)World.vessel).dieTimer < 0 && UnityEngine.Time.timeScale == 1f);
            return (StandardVessel)World.vessel;
        }
    }
}
