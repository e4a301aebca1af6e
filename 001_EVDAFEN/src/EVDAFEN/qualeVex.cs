using System;
using UnityEngine;

namespace EVDAFEN
{
    /// <summary>
    /// The framework's shared services: one qualeVexBehavior that lives across scenes, the storage
    /// units, and the application pausing and resuming.
    /// </summary>
    public static class qualeVex
    {
        static qualeVexBehavior _instance;

        /// <summary>
        /// Raised with true when the application pauses and false when it resumes.
        /// </summary>
        public static event Action<bool> ApplicationPausedOrResumed;

        /// <summary>
        /// The same storage units as EVDAFEN.Storage.
        /// </summary>
        public class Storage : EVDAFEN.Storage
        {
        }

        /// <summary>
        /// Made on first use, on a GameObject kept when scenes change.
        /// </summary>
        public static qualeVexBehavior Instance
        {
            get
            {
                if (_instance == null)
                {
                    GameObject go = new GameObject("qualeVex");
                    UnityEngine.Object.DontDestroyOnLoad(go);
                    _instance = go.AddComponent<qualeVexBehavior>();
                    _instance.onApplicationPause += OnApplicationPause;
                }
                return _instance;
            }
        }

        static void OnApplicationPause(bool pOnPause)
        {
            if (ApplicationPausedOrResumed != null)
                ApplicationPausedOrResumed(pOnPause);
        }
    }
}
