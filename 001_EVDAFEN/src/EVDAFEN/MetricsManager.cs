/*
 * Defines the contract each metrics backend implements: an initialization step, plain and
 * parameterised event logging, and timed events that begin and end by event name.
 */
using System.Collections.Generic;

namespace EVDAFEN
{
	public abstract class MetricsManager
	{
		public abstract bool SupportsTimedEvents { get; }

		public abstract bool SupportsEventParameters { get; }

		public abstract void Initialize();

		public abstract void LogEvent(string pLogEvent);

		public abstract void LogEvent(string pLogEvent, Dictionary<string, string> pParameters);

		public abstract void BeginTimedEvent(string pLogEvent, Dictionary<string, string> pParameters);

		public abstract void BeginTimedEvent(string pLogEvent);

		public abstract void EndTimedEvent(string pLogEvent);

	}
}
