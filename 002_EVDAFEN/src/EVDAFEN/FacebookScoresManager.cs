/*
 * Keeps an in-memory leaderboard of the app's Facebook scores as Entry objects that hold user id,
 * name, highest floor and profile picture. RefreshScores fetches "{appId}/scores" through the
 * FacebookManager singleton, at most once every ten minutes while entries exist. It merges each
 * result by user id and raises ScoresRefreshed, and LoadScore picks out the entry that matches
 * FacebookManager.Instance.UserId as MyEntry. SubmitScore needs that entry and the publish_actions
 * permission, and it posts only scores that are not below the stored record.
 * DownloadProfilePictures is a coroutine that fills in missing portraits and caches textures per
 * user id.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace EVDAFEN
{
	public sealed class FacebookScoresManager
	{
		private static FacebookScoresManager _instance;

		private List<Entry> _allEntries = new List<Entry>();
		private Dictionary<string, Texture2D> _cachedProfilePictures = new Dictionary<string, Texture2D>();
		/// <summary>
		/// Starting far in the past makes sure the first refresh that finds entries goes to the
		/// network.
		/// </summary>
		private System.DateTime _lastRefreshedScores = new System.DateTime(1970, 1, 1);
		private Entry _myself = null;
		private bool _downloadingProfilePictures = false;

		public event System.Action ScoresRefreshed;
		public event System.Action PortraitsFetched;

		private FacebookScoresManager()
		{
		}

		public bool HasEntries
		{
			get { return _allEntries.Count > 0; }
		}

		public IList<Entry> AllEntries
		{
			get { return _allEntries; }
		}

		public IList<Entry> EntriesByScore
		{
			get
			{
				var sortedScores = new List<Entry>(AllEntries);
				// Each access sorts a new copy from highest floor down, and the stored list keeps
				// its own order.
				sortedScores.Sort((a, b) => b.HighestFloor.CompareTo(a.HighestFloor));
				return sortedScores;
			}
		}

		public IList<Entry> EntriesByScoreAscending
		{
			get
			{
				var sortedScores = new List<Entry>(AllEntries);
				sortedScores.Sort((a, b) => a.HighestFloor.CompareTo(b.HighestFloor));
				return sortedScores;
			}
		}

		public Entry MyEntry
		{
			get { return _myself; }
		}

		public void Initialize(bool pWasCancelled)
		{
		}

		public void RefreshScores()
		{
			if (!FacebookManager.Instance.HasBasicInformation)
			{
				Debug.LogWarning("Facebook: Don't have basic information - can't fetch scores");
				return;
			}

			// The cache applies only when entries exist; for example, a call seven minutes after
			// the last refresh raises ScoresRefreshed at once from memory.
			if (_allEntries.Count > 0)
			{
				// Return cached scores?
				if ((System.DateTime.UtcNow - _lastRefreshedScores).TotalMinutes < 10)
				{
					if (ScoresRefreshed != null)
					{
						ScoresRefreshed();
					}
					return;
				}
			}

			// The timestamp is set before the request, so a failed request still blocks a new
			// fetch for ten minutes when entries exist.
			_lastRefreshedScores = System.DateTime.UtcNow;

			FacebookManager.Instance.GraphGet(string.Format("{0}/scores", FacebookManager.Instance.ApplicationId), (pResult) =>
			{
				var response = pResult as Hashtable;
				if (response != null)
				{
					// Add scores to data
					var data = response["data"] as ArrayList;
					if(data != null)
					{
						foreach(var entryData in data)
						{
							LoadScore(entryData as Hashtable);
						}
					}

					if (ScoresRefreshed != null)
					{
						ScoresRefreshed();
					}
				}
				else
				{
					// ScoresRefreshed is not raised when the response is not a Hashtable.
					Debug.LogWarning("Facebook: Could not retrieve scores");
				}
			});
		}

		private void LoadScore(Hashtable pData)
		{
			if (pData == null)
			{
				Debug.LogError("Facebook: Invalid data");
				return;
			}

			var user = pData["user"] as Hashtable;
			if (user == null)
			{
				Debug.LogError("Facebook: Missing user data");
				return;
			}

			// The score must arrive boxed as a double, and any other type makes the cast throw;
			// the int conversion truncates, so 12.9 becomes 12.
			var data = new Entry() {
				UserId = (string) user["id"],
				FullName = (string) user["name"],
				HighestFloor = (int)((double)pData["score"]),
			};

			// Add or update score on list
			var gotScoreAlready = false;
			// An existing entry is updated in place and keeps its name and picture; users missing
			// from the response are never removed.
			foreach (var previousEntry in _allEntries)
			{
				if (previousEntry.UserId == data.UserId)
				{
					previousEntry.HighestFloor = data.HighestFloor;
					data = previousEntry;
					gotScoreAlready = true;
					break;
				}
			}

			if (!gotScoreAlready)
			{
				_allEntries.Add(data);
			}

			// Need to identify myself?
			if (_myself == null && data.UserId == FacebookManager.Instance.UserId)
			{
				Debug.Log("Facebook: Identified myself: I am " + data.FullName);
				_myself = data;
			}
		}

		public void SubmitScore(int pHighestFloor)
		{
			if (!FacebookManager.Instance.HasPermission("publish_actions"))
			{
				return;
			}

			if (_myself == null)
			{
				Debug.LogWarning("Can't submit score now; users haven't been loaded");
				return;
			}

			// An equal score passes this check and is posted again.
			if (pHighestFloor < _myself.HighestFloor)
			{
				Debug.Log(string.Format("Score of {0} is not enough to break record of {1}", pHighestFloor, _myself.HighestFloor));
				return;
			}

			Debug.Log("Facebook: Submitting new score of " + pHighestFloor);
			// The local record changes before the post, and the post has no callback, so a failed
			// post is not seen here.
			_myself.HighestFloor = pHighestFloor;
			FacebookManager.Instance.GraphPost(_myself.UserId + "/scores", new Dictionary<string, object>() { { "score", pHighestFloor.ToString() } });
		}

		public void ForceSubmitScore(int pHighestFloor)
		{
			// -1 is below any floor, so the record check passes. Without the permission nothing is
			// submitted, so the record is kept.
			if (_myself != null && FacebookManager.Instance.HasPermission("publish_actions"))
			{
				_myself.HighestFloor = -1;
			}

			SubmitScore(pHighestFloor);
		}

		private IEnumerator DownloadProfilePictures()
		{
			// This flag keeps a second run from starting while one is still downloading across
			// yields.
			if (_downloadingProfilePictures)
			{
				yield break;
			}
			_downloadingProfilePictures = true;

			// Fetch profile picture for everyone with missing profile pictures
			var uidsToFetch = new List<string>();
			// Ids are collected before any yield so that _allEntries is not enumerated across a
			// yield, where LoadScore adding an entry would make the enumerator throw.
			foreach (var entry in _allEntries)
			{
				if (entry.ProfilePicture == null)
				{
					uidsToFetch.Add(entry.UserId);
				}
			}

			foreach (var uid in uidsToFetch)
			{
				Texture2D texture = null;
				// A cached texture skips the download and is just assigned again.
				if (!_cachedProfilePictures.TryGetValue(uid, out texture))
				{
					// Fetch new
					string url = string.Format("http://graph.facebook.com/{0}/picture", uid);
					Debug.Log("Fetching profile picture from " + url);
					var www = new WWW(url);
					yield return www;
					if (www.textureNonReadable != null)
					{
						texture = www.textureNonReadable;
						_cachedProfilePictures.Add(uid, texture);
					}
					else
					{
						// Silently fail
						Debug.LogWarning("Couldn't download profile picture for " + uid);
					}
					www.Dispose();
				}

				// Assign profile picture to right user
				foreach (var entry in _allEntries)
				{
					if (entry.UserId == uid)
					{
						// On a failed download the texture is null and is still assigned, which
						// still raises PortraitFetched; only the first entry with that id is
						// updated.
						entry.ProfilePicture = texture;
						Debug.Log("Loaded profile picture for " + uid + "/" + entry.FullName);
						break;
					}
				}
			}

			_downloadingProfilePictures = false;

			if (PortraitsFetched != null)
			{
				PortraitsFetched();
			}
		}

		/// <summary>
		/// Lazily created singleton; the constructor is private, so this is the only instance.
		/// </summary>
		public static FacebookScoresManager Instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = new FacebookScoresManager();
				}
				return _instance;
			}
		}

		public class Entry
		{
			public string UserId;
			public string FullName;
			public int HighestFloor;

			private Texture2D _profilePicture;

			public event System.Action PortraitFetched;

			public Texture2D ProfilePicture
			{
				// Every assignment raises PortraitFetched, including an assignment of null.
				get { return _profilePicture; }
				set
				{
					_profilePicture = value;
					if (PortraitFetched != null)
					{
						PortraitFetched();
					}
				}
			}
		}
	}
}
