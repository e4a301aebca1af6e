/*
 * Lazily creates one persistent GameObject-hosted instance that sets Screen.sleepTimeout.
 * NeverSleep keeps the screen awake at once, while AllowSleepIn schedules _allowSleep through
 * InvokeRealtime to restore the system setting after the delay. SleepMode records and logs the
 * latest state.
 */
using UnityEngine;

public class SleepTimeoutManager : MonoBehaviour
{
	public enum OverrideAction
	{
		None,
		NeverSleep
	}
	public static OverrideAction Override = OverrideAction.None;

	private static SleepTimeoutManager _instance;
	static SleepTimeoutManager Instance{ get {
			if (_instance == null) {
				var go = new GameObject("!SleepTimeoutManager");
				DontDestroyOnLoad (go);
				_instance = go.AddComponent<SleepTimeoutManager> ();
			}
			return _instance;
		}
	}

	public string SleepMode;

	public static void NeverSleep()
	{
		Instance._neverSleep ();
	}

	public static void AllowSleepIn(float pSeconds = 60)
	{
		// When the NeverSleep override is set, a sleep request keeps the screen awake instead.
		if (Override == OverrideAction.NeverSleep)
		{
			Instance._neverSleep();
			return;
		}

		Instance._allowSleepIn(pSeconds);
	}

	void _neverSleep()
	{
		if (Instance!=null)
			Instance.CancelInvokeRealtime ("_allowSleep");
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		SleepMode = "NeverSleep";
		Debug.Log (SleepMode);
	}

	void _allowSleepIn(float pSeconds)
	{
		// Cancelling first means only the latest delay counts: AllowSleepIn(30) after
		// AllowSleepIn(60) schedules a single 30-second restore.
		Instance.CancelInvokeRealtime ("_allowSleep");
		Instance.InvokeRealtime ("_allowSleep", pSeconds);
		SleepMode = "Sleep in " + pSeconds;
		Debug.Log (SleepMode);
	}

	void _allowSleep()
	{
		Screen.sleepTimeout = SleepTimeout.SystemSetting;
		SleepMode = "SystemSetting";
		Debug.Log (SleepMode);
	}
}
