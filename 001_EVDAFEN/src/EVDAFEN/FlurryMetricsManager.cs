using System.Collections.Generic;

namespace EVDAFEN
{
    /// <summary>
    /// Sends metrics to Flurry. Initialize starts the session with the build's metric key
    /// (BuildSettings.Current.MetricKey); every other call is passed straight to FlurryAgent.
    /// </summary>
    public class FlurryMetricsManager : MetricsManager
    {
        public override bool SupportsTimedEvents { get { return true; } }
        public override bool SupportsEventParameters { get { return true; } }

        /// <summary>
        /// The session also ends while the application is paused and starts again on resume.
        /// </summary>
        public override void Initialize()
        {
            FlurryAgent.StartSession(BuildSettings.Current.MetricKey);
            qualeVex.ApplicationPausedOrResumed += OnApplicationPausedOrResumed;
        }

        void OnApplicationPausedOrResumed(bool pPaused)
        {
            if (pPaused)
                FlurryAgent.EndSession();
            else
                FlurryAgent.StartSession(BuildSettings.Current.MetricKey);
        }

        public override void LogEvent(string pLogEvent)
        {
            FlurryAgent.LogEvent(pLogEvent, null, false);
        }

        public override void LogEvent(string pLogEvent, Dictionary<string, string> pParameters)
        {
            FlurryAgent.LogEvent(pLogEvent, pParameters, false);
        }

        public override void BeginTimedEvent(string pLogEvent, Dictionary<string, string> pParameters)
        {
            FlurryAgent.LogEvent(pLogEvent, pParameters, true);
        }

        public override void BeginTimedEvent(string pLogEvent)
        {
            FlurryAgent.LogEvent(pLogEvent, null, true);
        }

        public override void EndTimedEvent(string pLogEvent)
        {
            FlurryAgent.EndTimedEvent(pLogEvent);
        }
    }
}
