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
            Debug.verbose = false;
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

        public virtual void Dispose()
        {
            Engine.Reset();
            try { Directory.Delete(Folder, true); } catch (IOException) { }
        }
    }
}
