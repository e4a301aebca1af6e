/*
 * Keeps best-time tables of up to ten entries for each level and mode. They are stored as JSON
 * lists in UserSettings and mirrored in a static cache that all instances share. GetList loads a
 * table once and then returns the same cached list object. AddEntry edits that list in place,
 * sorts and trims it, then writes both the cache and the settings. ResetLeaderboards drops the
 * cache and blanks the stored keys.
 */
using System.Collections.Generic;
using System;

public class LocalLeaderboard
{
	private const int MaxEntries = 10;

	static Dictionary<string, List<LeaderboardEntryVO>> _cache = new Dictionary<string, List<LeaderboardEntryVO>>();

	public List<LeaderboardEntryVO> GetList(bool pExpert, int pLevelNum)
	{
		// The bool formats as True or False, so expert level 3 uses the key Leaderboard(True,3).
		string key = string.Format("Leaderboard({0},{1})", pExpert, pLevelNum);

		List<LeaderboardEntryVO> list = null;

		// Query cache
		if (_cache.ContainsKey(key))
		{
			list = _cache[key];
		}

		// Return cache if exists
		if (list != null)
		{
			return list;
		}

		// Return new list
		list = new List<LeaderboardEntryVO>();

		// Try to deserialize settings
		string json = UserSettings.I.GetString(key, string.Empty);
		if (string.IsNullOrEmpty(json))
		{
			return list;
		}
		object data = SelvoroJSON.jsonDecode(json);
		if (data is List<object>)
		{
			List<object> arr = data as List<object>;
			foreach (var item in arr)
			{
				list.Add(LeaderboardEntry.Deserialize((Dictionary<string, object>)item));
			}
		}

		// Add to cache
		_cache.Add(key, list);
		return list;
	}

	private static int CompareScores(LeaderboardEntryVO x, LeaderboardEntryVO y)
	{
		return x.time.CompareTo(y.time);
	}

	public void AddEntry(LeaderboardEntryVO entry, bool pExpert, int pLevelNum)
	{
		List<LeaderboardEntryVO> list = GetList(pExpert, pLevelNum);

		list.Add(entry);

		// Sorts ascending by time, so the smallest time ranks first and trimming drops the slowest
		// entries.
		list.Sort(CompareScores);

		// Trim invalid
		for (int i = list.Count - 1; i >= 0; i--)
		{
			if (float.IsNaN(list[i].time) || list[i].time <= 0)
			{
				list.RemoveAt(i);
			}
		}

		// Trim list
		while (list.Count > MaxEntries)
		{
			list.RemoveAt(list.Count - 1);
		}

		// Save to cache
		string key = string.Format("Leaderboard({0},{1})", pExpert, pLevelNum);
		if (_cache.ContainsKey(key))
		{
			_cache[key] = list;
		}
		else
		{
			_cache.Add(key, list);
		}

		// Save to settings
		List<object> data = new List<object>();
		foreach (var item in list)
		{
			data.Add(LeaderboardEntry.Serialize(item));
		}

		string json = SelvoroJSON.jsonEncode(data);
		UserSettings.I.SetString(key, json);
	}

	public static void ResetLeaderboards()
	{
		_cache = new Dictionary<string, List<LeaderboardEntryVO>>();

		// Only levels 1 to 20 are blanked, in both modes.
		for(int i=1;i<=20;i++)
		{
			UserSettings.I.SetString(string.Format("Leaderboard({0},{1})", false, i), string.Empty);
			UserSettings.I.SetString(string.Format("Leaderboard({0},{1})", true, i), string.Empty);
		}
	}
}
