/*
 * Hierarchical profiler: named entries gather time over repeated Start/Stop pairs, and a call
 * stack nests each entry under whichever entry was on top when it first started. GetReport then
 * adds up the root durations and prints an indented tree with percentages and star bars. Reset
 * must run before Start, Stop or StopAll, because Entries and CallStack stay null until then.
 * Every method marked Conditional is removed at call sites unless ENABLE_PROFILER is defined, but
 * GetReport is not.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;
using System.Diagnostics;

public class StopWatch
{
    private class TimeEntry
    {
        public List<TimeEntry> Children;
        public string Name;
        public float Start;
        public float End;
        public bool HasParent;

        public float Duration
        {
            get
            {
                // A running entry has no End yet, so this returns the time elapsed so far.
                if (IsRunning)
                {
                    UnityEngine.Debug.LogWarning("Checking duration of something that is not stopped!");
                    return UnityEngine.Time.realtimeSinceStartup - Start;
                }
                else
                {
                    return End - Start;
                }
            }
        }

        public bool IsRunning
        {
            get
            {
                // Start sets End to -1 and Stop sets End to the current time, which is never below
                // Start, so Start > End means running.
                return Start > End;
            }
        }

        public void AddChild(TimeEntry child)
        {
            // An entry is kept under its first parent only; starting it later under another parent
            // leaves the tree unchanged, so each entry prints once.
            if (child.HasParent)
            {
                return;
            }
            child.HasParent = true;
            if (Children == null)
            {
                Children = new List<TimeEntry>();
            }
            Children.Add(child);
        }

        public string ToString(string pPrefix, float pTotal)
        {
            StringBuilder sb = new StringBuilder();

            // Example: a 2s entry with 1.5s of children and a 4s total prints 50% overall, then
            // 12.5% for its own time.
            float percent = Duration / pTotal;
            sb.Append(pPrefix + Name + " " + percent.ToString("P"));

            // Becomes true once the own-time line is written before the first child; entries
            // without children get their stars at the end instead.
            bool bFirstChild = false;
            if (Children != null)
            {
                foreach (TimeEntry child in Children)
                {
                    if (!bFirstChild)
                    {
                        bFirstChild = true;
                        float myPercent = (Duration - GetChildDuration()) / pTotal;
                        sb.AppendLine(" (" + myPercent.ToString("P") + ")" + ToStars(myPercent));
                    }

                    sb.Append(child.ToString(pPrefix + " ", pTotal));
                }
            }

            if (!bFirstChild)
            {
                sb.AppendLine(ToStars(percent));
            }

            return sb.ToString();
        }

        private string ToStars(float percent)
        {
            // One star per full 10 percent, so 0.125 gives (int)1.25 = 1 star.
            return "\t\t\t" + new string('*', (int)(percent * 10));
        }

        private float GetChildDuration()
        {
            if (Children == null)
            {
                return 0;
            }
            float total = 0;
            foreach (TimeEntry child in Children)
            {
                total += child.Duration;
            }

            return total;
        }
    }

    /// <summary>
    /// Shared instance, created lazily on first read; the setter can swap it out.
    /// </summary>
    private static StopWatch _current;
    private Dictionary<string, TimeEntry> Entries;
    private List<TimeEntry> CallStack;

    public StopWatch()
    {
    }

    public static StopWatch Current
    {
        get
        {
            if (_current == null)
            {
                _current = new StopWatch();
            }
            return _current;
        }
        set
        {
            _current = value;
        }
    }

    [Conditional("ENABLE_PROFILER")]
    public void Reset()
    {
        Entries = new Dictionary<string, TimeEntry>();
        CallStack = new List<TimeEntry>();
    }

    [Conditional("ENABLE_PROFILER")]
    public void Start(string pName)
    {
        TimeEntry entry = null;
        if (Entries.ContainsKey(pName))
        {
            entry = Entries[pName];
            if (entry.IsRunning)
            {
                UnityEngine.Debug.LogWarning("StopWatch already running " + pName);
                return;
            }
            // Shifting Start back by the earlier duration lets End - Start cover every run.
            // Example: 2s already recorded and now at 10s gives Start = 8.
            entry.Start = UnityEngine.Time.realtimeSinceStartup - entry.Duration;
            entry.End = -1;
        }
        else
        {
            entry = new TimeEntry() { Name = pName, Start = UnityEngine.Time.realtimeSinceStartup, End = -1 };
            Entries.Add(pName, entry);
        }

        // The entry on top of the stack is running, so the new entry becomes its child.
        if (CallStack.Count > 0)
        {
            CallStack[CallStack.Count - 1].AddChild(entry);
        }
        CallStack.Add(entry);
    }

    [Conditional("ENABLE_PROFILER")]
    public void Stop()
    {
        if (CallStack.Count == 0)
        {
            UnityEngine.Debug.LogWarning("StopWatch.Stop() there is nothing in the RunningStack");
            return;
        }
        Stop(CallStack[CallStack.Count - 1]);
    }

    [Conditional("ENABLE_PROFILER")]
    public void Stop(string pName)
    {
        if (!Entries.ContainsKey(pName))
        {
            UnityEngine.Debug.LogWarning("StopWatch.Stop() can't find " + pName);
            return;
        }
        Stop(Entries[pName]);
    }

    private void Stop(TimeEntry entry)
    {
        entry.End = UnityEngine.Time.realtimeSinceStartup;
        // Stopping by name an entry that is not on top records its End, but the entry stays on the
        // stack.
        if (CallStack.Count > 0 && CallStack[CallStack.Count - 1] == entry)
        {
            CallStack.RemoveAt(CallStack.Count - 1);
        }
        else
        {
            UnityEngine.Debug.LogWarning("Removing an entry not at the top of the stack! " + entry.Name);
        }
    }

    [Conditional("ENABLE_PROFILER")]
    public void StopAll()
    {
        // All running entries share one end time, and the stack is cleared whatever it held.
        float time = UnityEngine.Time.realtimeSinceStartup;
        foreach (KeyValuePair<string, TimeEntry> kvp in Entries)
        {
            if (kvp.Value.IsRunning)
            {
                kvp.Value.End = time;
            }
        }
        CallStack = new List<TimeEntry>();
    }

    public string GetReport()
    {
        // Only root entries count, since a child's time is already inside its parent's duration.
        float total = 0;
        foreach (KeyValuePair<string, TimeEntry> kvp in Entries)
        {
            if (!kvp.Value.HasParent)
            {
                total += kvp.Value.Duration;
            }
        }


        StringBuilder sb = new StringBuilder();
        sb.AppendLine();
        sb.AppendLine("=== StopWatch " + total + " sec ===");
        foreach (KeyValuePair<string, TimeEntry> kvp in Entries)
        {
            TimeEntry entry = kvp.Value;
            if (!entry.HasParent)
            {
                sb.AppendLine(entry.ToString(string.Empty, total));
            }
        }
        sb.AppendLine("=============");

        return sb.ToString();
    }
}
