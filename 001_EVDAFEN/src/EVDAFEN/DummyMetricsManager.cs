/*
 * Stands in for a real metrics backend: every logging and timing call has an empty body, yet both
 * capability flags report true.
 */
using System.Collections.Generic;
using UnityEngine;

namespace EVDAFEN
{
	public class DummyMetricsManager : MetricsManager
	{
#region MetricsManager Implementaiton

		/// <summary>
		/// Both flags return true, so callers still take their timed and parameterised paths.
		/// </summary>
		public override bool SupportsTimedEvents { get { return true; } }
		public override bool SupportsEventParameters { get { return true; } }

		public override void Initialize()
		{
		
		}

		public override void LogEvent( string pLogEvent )
		{
		}

		public override void LogEvent( string pLogEvent, Dictionary<string, string> pParameters )
		{
		}

		public override void BeginTimedEvent( string pLogEvent, Dictionary<string, string> pParameters )
		{
		}

		public override void BeginTimedEvent( string pLogEvent )
		{
		}

		public override void EndTimedEvent( string pLogEvent )
		{
		}

#endregion
	}
}
