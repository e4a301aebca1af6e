/*
 * Logs an "ABTest" metrics event carrying the cohort key read from LiveSettingsManager. It logs
 * once when the lazily created singleton is built, again on every settings update, and on every
 * resume from pause. Nothing is logged while the cohort key is null or empty. The constructor
 * subscribes both handlers, so only the first Instance access registers them.
 */
using System.Collections.Generic;
using EVDAFEN;

namespace EVDAFEN
{
    /// <summary>
    /// qualeVex AB testing helper.
    /// </summary>
    public sealed class ABTestManager
    {
        private static ABTestManager _instance;

        private ABTestManager()
        {
            LiveSettingsManager.Instance.SettingsUpdated += OnSettingsUpdated;
            qualeVex.ApplicationPausedOrResumed += OnApplicationPaused;

            LogCohort();
        }

        /// <summary>
        /// Only the resume half of the pause notification logs, so a pause followed by a resume
        /// produces one event.
        /// </summary>
        void OnApplicationPaused(bool pPaused)
        {
            if (!pPaused)
            {
                LogCohort();
            }
        }

        void OnSettingsUpdated()
        {
            LogCohort();
        }

        void LogCohort()
        {
            if (!string.IsNullOrEmpty(CohortKey))
            {
                var eventName = "ABTest";
                var parameters = new Dictionary<string, string>();
                parameters.Add("cohort", CohortKey);

                SolmeLioMetrics.LogEvent(eventName, parameters, SolmeLioMetrics.StandardParams.None);
            }
        }

		public string DeviceIdentifier { get { return DeviceIdentity.UniqueIdentifier; } }

        public string CohortKey { get { return LiveSettingsManager.Instance.ABCohort; } }

        /// <summary>
        /// Created on first access without locking, which ties the first log to whoever touches
        /// Instance first.
        /// </summary>
        public static ABTestManager Instance
        {
            get
            {
                if (_instance == null) _instance = new ABTestManager();
                return _instance;
            }
        }
    }
}
