/*
 * Holds the build platform in a static field, which defaults to IOS_GENERIC as the first enum
 * value, and logs each assignment.
 */
using EVDAFEN;

public static class ProgramEdition
{
	[System.Serializable]
	public enum Platforms{
		IOS_GENERIC,
		ANDROID_GENERIC,
		ANDROID_AMAZON,
		STANDALONE_MAC,
		STANDALONE_WIN,
		STANDALONE_WEB

	}

	static Platforms _platform;
	public static Platforms platform 
	{
		get
		{
			return _platform;		}
		set
		{
			_platform = value;
			uDebug.Info("Platform set to: "+value);
		}
	}
}
