// Stand-in for the Flurry analytics service (an analytics service, not rebuilt). Nothing is sent
// anywhere: every call is recorded, in order, in FlurryAgent.events (session start and end, events
// with their parameters, timed event begin and end) for a test to read; FlurryAgent.Clear() empties
// the record.
using System.Collections.Generic;

public enum FlurryEventKind
{
    SessionStart,
    SessionEnd,
    Event,
    TimedEventBegin,
    TimedEventEnd
}

/// <summary>
/// One recorded call. name is the API key for SessionStart, null for SessionEnd; parameters is a copy
/// of what was given (null if none).
/// </summary>
public sealed class FlurryEvent
{
    public FlurryEventKind kind;
    public string name;
    public Dictionary<string, string> parameters;

    public override string ToString() { return kind + " " + name; }
}

public static class FlurryAgent
{
    public static readonly List<FlurryEvent> events = new List<FlurryEvent>();

    static readonly List<string> _openTimedEvents = new List<string>();

    public static string apiKey { get; private set; }
    public static bool sessionActive { get; private set; }

    /// <summary>
    /// Timed events begun and not yet ended, oldest first.
    /// </summary>
    public static IList<string> openTimedEvents { get { return _openTimedEvents.AsReadOnly(); } }

    public static void StartSession(string key)
    {
        apiKey = key;
        sessionActive = true;
        Record(FlurryEventKind.SessionStart, key, null);
    }

    public static void EndSession()
    {
        sessionActive = false;
        Record(FlurryEventKind.SessionEnd, null, null);
    }

    public static void LogEvent(string name, Dictionary<string, string> parameters = null, bool timed = false)
    {
        if (timed && !_openTimedEvents.Contains(name)) _openTimedEvents.Add(name);
        Record(timed ? FlurryEventKind.TimedEventBegin : FlurryEventKind.Event, name, parameters);
    }

    public static void EndTimedEvent(string name)
    {
        _openTimedEvents.Remove(name);
        Record(FlurryEventKind.TimedEventEnd, name, null);
    }

    /// <summary>
    /// Forgets the record and the session; for tests.
    /// </summary>
    public static void Clear()
    {
        events.Clear();
        _openTimedEvents.Clear();
        apiKey = null;
        sessionActive = false;
    }

    static void Record(FlurryEventKind kind, string name, Dictionary<string, string> parameters)
    {
        events.Add(new FlurryEvent
        {
            kind = kind,
            name = name,
            parameters = parameters == null ? null : new Dictionary<string, string>(parameters)
        });
    }
}
