/*
 * Reads Android device identifiers through Unity's Java bridge, and makes a numeric per-install
 * identifier that is stored in PlayerPrefs. The Java-backed properties share one lazy pattern. On
 * first read they set the cached field to empty, try the platform call, log any exception and turn
 * a null result into empty, so later reads return the cached string without retrying. In the
 * editor the context and service helpers return null, so those properties stay empty.
 */
using System;
using UnityEngine;

namespace EVDAFEN
{
	public static class DeviceIdentity
	{
		private static string _imei;

		private static string _androidId;

		/// <summary>
		/// Cached current activity, fetched once from UnityPlayer.currentActivity and reused as the
		/// Context for service and content-resolver calls.
		/// </summary>
		private static AndroidJavaObject _currentActivity;

		private static string _macAddress = null;

		private static AndroidJavaObject GetAndroidContext()
		{
			if (Application.isEditor)
			{
				return null;
			}

			if (_currentActivity == null)
			{
				AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
				if (unityPlayer != null)
				{
					_currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
				}
			}

			return _currentActivity;
		}

		private static AndroidJavaObject GetAndroidService(string pId)
		{
			if (Application.isEditor)
			{
				return null;
			}

			// Service names such as wifi or phone are passed straight to Context.getSystemService.
			AndroidJavaObject context = GetAndroidContext();
			if (context != null)
			{
				return context.Call<AndroidJavaObject>("getSystemService", pId);
			}

			return null;
		}


		/// Gets a unique identity for the device. Will always return a value.
		public static string UniqueIdentifier
		{
			get
			{
				// Once the key is saved, every later read returns the same stored string.
				if (PlayerPrefs.HasKey("UniqueDeviceIdentifier"))
				{
					// This device existed before we tracked unique-ness seperately, return the ID fetched via PlayerPrefs
					return PlayerPrefs.GetString("UniqueDeviceIdentifier");
				}
				else
				{
					//
					// Generate a new UUID
					// From: http://stackoverflow.com/questions/8483704/how-do-i-generate-a-uuid-number-in-c-sharp
					//
					string result;
					// The first part adds an offset of one, so the identifier never begins with a
					// zero digit; eight more random digit parts are appended below.
					string uuid = ((int)(UnityEngine.Random.value * 9.0f + 1.0f)).ToString();
					for (int i = 0; i < 8; i++)
					{
						uuid += ((int)(UnityEngine.Random.value * 10.0f)).ToString();
					}

					// Save the new UUID for next time, so that we can keep telling that it's...us
					PlayerPrefs.SetString("UniqueDeviceIdentifier", uuid);

					result = uuid;

					return result;
				}
			}
		}

		public static string MACAddress
		{
			get
			{
				if (_macAddress == null)
				{
					// Set before the call so a failed lookup is remembered as empty and is not
					// retried.
					_macAddress = string.Empty;
					try
					{
						using (AndroidJavaObject service = GetAndroidService("wifi"))
						{
							if (service != null)
							{
								// Java side is WifiManager.getConnectionInfo().getMacAddress().
								_macAddress = service.Call<AndroidJavaObject>("getConnectionInfo").Call<string>("getMacAddress");
							}
						}
					}
					catch (Exception e)
					{
						Debug.LogError("Failed to fetch MAC address: " + e.Message);
					}

					if (_macAddress == null)
					{
						_macAddress = string.Empty;
					}
				}

				return _macAddress;
			}
		}

		public static string IMEI
		{
			get
			{
				if (_imei == null)
				{
					_imei = string.Empty;

					try
					{
						using (AndroidJavaObject service = GetAndroidService("phone"))
						{
							if (service != null)
							{
								_imei = service.Call<string>("getDeviceId");
							}
						}
					}
					catch (Exception e)
					{
						Debug.LogError("Failed to fetch IMEI: " + e.Message);
					}

					if (_imei == null)
					{
						_imei = string.Empty;
					}
				}

				return _imei;
			}
		}

		/// Gets the Android ID of the device, returns empty string if it cannot be found (Android only)
		public static string AndroidId
		{
			get
			{
				if (_androidId == null)
				{
					_androidId = string.Empty;
					try
					{
						using (var actClass = new AndroidJavaClass("android.provider.Settings$Secure"))
						{
							AndroidJavaObject context = GetAndroidContext();
							if (context != null && actClass != null)
							{
								// Calls Settings.Secure.getString with the activity's content
								// resolver and the ANDROID_ID key name read from the same class.
								_androidId = actClass.CallStatic<string>("getString", context.Call<AndroidJavaObject>("getContentResolver"), actClass.GetStatic<string>("ANDROID_ID"));
							}
						}
					}
					catch (Exception e)
					{
						Debug.LogError("Failed to fetch Android ID: " + e.Message);
					}

					if (_androidId == null)
					{
						_androidId = string.Empty;
					}
				}

				return _androidId;
			}
		}
	}
}
