/*
 * Keeps server-driven settings (an A/B cohort, a cross-promotion flag and URL, the newest live
 * version and a refresh interval) in persistent storage and refreshes them from a server. Preload
 * first restores the stored copy, then decides from the install version, the interval and the last
 * update date whether to fetch. A fetch posts the device identifier, checks the response's
 * HMAC-SHA1 signature, decodes the base64 JSON, saves it with a new timestamp and raises
 * SettingsUpdated. The callback given to Preload runs either at once or when the fetch ends,
 * whether or not it succeeded. One Serialize method defines the keys for both the stored and the
 * downloaded JSON.
 */
using System;
using EVDAFEN.JSON;
using System.Security.Cryptography;
using System.Text;
using System.Collections;

namespace EVDAFEN
{
	public class LiveSettingsManager
	{
		public struct AdSpotSettings
		{
			public int First;

			public int Interval;

			internal void Serialize(SimpleJSerializer s)
			{
				s.Serialize("first", ref First);
				s.Serialize("interval", ref Interval);
			}
		}

		private int _lastUpdatedTimestamp;

		private int _daysBetweenUpdates;

		private string _lastInstalledVersionString;

		private VersionNumber _latestLiveVersion;

		private Action _loadedCallback;

		public string ABCohort;

		public string CrossPromoURL;

		public bool CrossPromo;

		public static LiveSettingsManager Instance
		{
			get;
			private set;
		}

		public Action SettingsUpdated;

		private LiveSettingsManager()
		{
		}

		/// <summary>
		/// The static constructor creates the one shared instance; the private constructor keeps
		/// other code from creating more.
		/// </summary>
		static LiveSettingsManager()
		{
			Instance = new LiveSettingsManager();
		}

		public VersionNumber LatestLiveVersion
		{
			get
			{
				return _latestLiveVersion;
			}
		}

		/// <summary>
		/// Works in both directions: in Decode mode each ref field is filled from the JSON, in
		/// Encode mode it is written out, so storage and server responses share these keys.
		/// </summary>
		private void Serialize(SimpleJSerializer s)
		{
			s.Serialize("_lastUpdated", ref _lastUpdatedTimestamp);
			s.Serialize("_lastInstalledVersion", ref _lastInstalledVersionString);
			// VersionNumber is kept as its string form, so each mode converts it separately.
			if (s.Mode == SimpleJSerializer.SerializationMode.Decode)
			{
				string value = string.Empty;
				s.Serialize("latest_live_version", ref value);
				_latestLiveVersion = new VersionNumber(value);
			}
			else if (s.Mode == SimpleJSerializer.SerializationMode.Encode)
			{
				string value2 = _latestLiveVersion.ToString();
				s.Serialize("latest_live_version", ref value2);
			}
			s.Serialize("ab_cohort", ref ABCohort).Serialize("crosspromo_url", ref CrossPromoURL).Serialize("crosspromo", ref CrossPromo)
				.Serialize("callhome_freq", ref _daysBetweenUpdates);
		}

		public void DeleteLocalData()
		{
			StorageUnit persistent = qualeVex.Storage.persistent;
			string key = "liveSettings";
			persistent.Delete(key);
		}

		public void Clear()
		{
		}

		public void Preload(Action pCallback)
		{
			Clear();
			LoadFromStorage();
			// A fetch is needed when the stored install version is older than this build, no
			// interval is known (0, as when nothing was stored), or enough calendar days have
			// passed. Example: interval 3, last update on the 10th at 23:00, now the 13th at
			// 01:00; only dates are compared, they differ by 3 days, 3 >= 3, so it fetches.
			bool num = new VersionNumber(_lastInstalledVersionString) < BuildVersion.Version;
			bool flag = _daysBetweenUpdates == 0;
			DateTime dateTime = global::DateTimeExtensions.FromUnixTime(_lastUpdatedTimestamp);
			DateTime now = DateTime.Now;
			bool flag2 = (now.Date - dateTime.Date).TotalDays >= _daysBetweenUpdates;
			if (num || flag || flag2)
			{
				// The callback is held until the coroutine finishes, because the fetch completes
				// over later frames.
				_loadedCallback = pCallback;
				LoadFromInternet();
			}
			else if (pCallback != null)
			{
				pCallback();
			}
		}

		public bool IsLiveVersion
		{
			get
			{
				// True when this build is not newer than the newest live version; for example,
				// build 1.2 with live 1.3 gives true.
				return BuildVersion.Version <= LatestLiveVersion;
			}
		}

		private void LoadFromInternet()
		{
			qualeVex.Instance.StartCoroutine(LoadFromInternet_CR());
		}

		private IEnumerator LoadFromInternet_CR()
		{
			// Posts the device identifier and a fixed "s" field to the settings URL.
			UnityEngine.WWWForm form = new UnityEngine.WWWForm();
			form.AddField("abid", ABTestManager.Instance.DeviceIdentifier);
			form.AddField("s", 1);
			UnityEngine.WWW www = new UnityEngine.WWW(BuildSettings.Current.ServerSettingsURL, form);
			// On a network error or a bad signature the coroutine skips to the loaded callback,
			// which is called with the stored settings.
			yield return www;
			if (!string.IsNullOrEmpty(www.error))
			{
				UnityEngine.Debug.LogWarning("LiveSettings error: " + www.error);
				goto done;
			}
			if (!string.IsNullOrEmpty(www.text))
			{
				try
				{
					// The body must be exactly "signature:base64", split on its only colon.
					string[] parts = www.text.Split(':');
					if (parts.Length != 2)
					{
						UnityEngine.Debug.LogError("LiveSettings: Unexpected file format - missing separator");
						goto done;
					}
					string base64JsonString = parts[1];
					string signature = parts[0];
					// The HMAC key joins the build's secret with this device's identifier, so a
					// response signed for one device fails the check on another.
					string hmacSecret = BuildSettings.Current.ServerSettingsSecret + ABTestManager.Instance.DeviceIdentifier;
					string hashString = HashUtility.HMACSHA1(base64JsonString, hmacSecret);
					if (hashString != signature)
					{
						UnityEngine.Debug.LogError("LiveSettings: Signature check failed");
						goto done;
					}
					string jsonString = Encoding.UTF8.GetString(Convert.FromBase64String(base64JsonString));
					JValue json = JValue.Decode(jsonString);
					if (json != null && json.IsObject)
					{
						Serialize(new SimpleJSerializer(json, SimpleJSerializer.SerializationMode.Decode));
						// After a good decode the timestamp and install version are renewed, so
						// the next Preload measures its interval from now.
						_lastUpdatedTimestamp = (int)global::DateTimeExtensions.ToUnixTime(DateTime.Now);
						_lastInstalledVersionString = BuildVersion.Version.ToString();
						SaveToStorage();
						if (SettingsUpdated != null)
						{
							SettingsUpdated();
						}
					}
					else
					{
						UnityEngine.Debug.LogWarning("LiveSettings: Server response did not decode to anything useful");
					}
				}
				catch (Exception ex)
				{
					Exception exception = ex;
					UnityEngine.Debug.LogWarning("LiveSettings: Couldn't decode server response: " + exception.Message);
				}
			}
			else
			{
				UnityEngine.Debug.LogWarning("LiveSettings: Did not get a useful response from " + BuildSettings.Current.ServerSettingsURL);
			}
			done:
			if (_loadedCallback != null)
			{
				_loadedCallback();
				_loadedCallback = null;
			}
		}

		private void LoadFromStorage()
		{
			string @string = qualeVex.Storage.persistent.GetString("liveSettings");
			if (!string.IsNullOrEmpty(@string))
			{
				JValue json = JValue.Decode(@string);
				// Stored text that does not decode gives null and is ignored.
				if (json != null && json.IsObject)
				{
					Serialize(new SimpleJSerializer(json, SimpleJSerializer.SerializationMode.Decode));
				}
			}
		}

		private void SaveToStorage()
		{
			// Encodes into a new empty object and stores the JSON text under the key that
			// LoadFromStorage reads and DeleteLocalData removes.
			SimpleJSerializer simpleJSerializer = new SimpleJSerializer(JValue.EmptyObject, SimpleJSerializer.SerializationMode.Encode);
			Serialize(simpleJSerializer);
			StorageUnit persistent = qualeVex.Storage.persistent;
			string key = "liveSettings";
			object value = simpleJSerializer.Object.Encode(JValue.EncodeMode.Json);
			persistent.Set(key, value);
		}
	}
}
