/*
 * Sends gameplay, store, ad, social and screen analytics through one MetricsManager, which the
 * static constructor creates and initializes on first use of the class. Most event methods build a
 * fresh string dictionary and fill the event-specific keys. They then append the shared player
 * parameters from UserSettings and the Facebook login state, and log the result under the name of
 * a Metrics member. Screen tracking keeps one timed event open at a time in CurrentScreenLocation
 * and ends the previous one when a different screen starts. The static constructor also subscribes
 * to pause/resume and purchase-restore events and immediately logs a resume.
 */
using EVDAFEN;
using System.Collections.Generic;
using UnityEngine;

public class SolmeLioMetrics
{
	/// <summary>
	/// Created in the static constructor, so every static method can use it without a null check.
	/// </summary>
	private static MetricsManager _flurry;

	/// <summary>
	/// Name of the timed screen event now open; it is null until the first StartScreen or
	/// StartLevelScreen call, and Quit does not clear it.
	/// </summary>
	private static string CurrentScreenLocation;

	public static void LogEvent(string pEvent, Dictionary<string, string> data, StandardParams pParams = StandardParams.All)
	{
		// Only the exact value All (int.MaxValue, shared with Default) appends the standard keys;
		// None skips them. The keys go into the caller's dictionary itself and overwrite any keys
		// with the same name.
		if (pParams == StandardParams.All)
		{
			AppendStandardParameters(ref data);
		}
		_flurry.LogEvent(pEvent, data);
	}

	public static void LogEvent(string pEvent, StandardParams pParams = StandardParams.All)
	{
		Dictionary<string, string> dictionary = new Dictionary<string, string>();
		LogEvent(pEvent, dictionary, pParams);
	}

	/// <summary>
	/// Subscribed to SolmeLioStore.PurchaseRestored in the static constructor.
	/// </summary>
	private static void HandleSolmeLioStorePurchaseRestored(bool pSuccess)
	{
		Dictionary<string, string> dictionary = new Dictionary<string, string>();
		// bool.ToString gives True or False, so the value is sent as that text.
		dictionary["success"] = pSuccess.ToString();
		AppendStandardParameters(ref dictionary);
		_flurry.LogEvent(Metrics.RestorePurchase.ToString(), dictionary);
	}

	public static void SpheroConnected()
	{
		Dictionary<string, string> dictionary = new Dictionary<string, string>();
		AppendStandardParameters(ref dictionary);
		_flurry.LogEvent(Metrics.SpheroConnected.ToString(), dictionary);
	}

	public static void HasInternet(bool pOnline, int pLevel)
	{
		Dictionary<string, string> dictionary = new Dictionary<string, string>();
		dictionary["online"] = pOnline.ToString();
		dictionary["level"] = pLevel.ToString();
		AppendStandardParameters(ref dictionary);
		_flurry.LogEvent(Metrics.InternetCheck.ToString(), dictionary);
	}

	public static void FacebookLoggedout()
	{
		Dictionary<string, string> dictionary = new Dictionary<string, string>();
		// May be null if no screen has started yet; the dictionary accepts a null value.
		dictionary["location"] = CurrentScreenLocation;
		AppendStandardParameters(ref dictionary);
		_flurry.LogEvent(Metrics.FacebookLoggedout.ToString(), dictionary);
	}

	public static void FacebookClicked()
	{
		Dictionary<string, string> dictionary = new Dictionary<string, string>();
		dictionary["location"] = CurrentScreenLocation;
		AppendStandardParameters(ref dictionary);
		_flurry.LogEvent(Metrics.FacebookClicked.ToString(), dictionary);
	}

	public static void FacebookAuthorized()
	{
		Dictionary<string, string> dictionary = new Dictionary<string, string>();
		dictionary["location"] = CurrentScreenLocation;
		AppendStandardParameters(ref dictionary);
		_flurry.LogEvent(Metrics.FacebookAuthorized.ToString(), dictionary);
	}

	public static void FacebookDidNotAuthorize()
	{
		Dictionary<string, string> dictionary = new Dictionary<string, string>();
		dictionary["location"] = CurrentScreenLocation;
		AppendStandardParameters(ref dictionary);
		_flurry.LogEvent(Metrics.FacebookDidNotAuthorize.ToString(), dictionary);
	}

	public static void FacebookPartiallyAuthorized()
	{
		Dictionary<string, string> dictionary = new Dictionary<string, string>();
		dictionary["location"] = CurrentScreenLocation;
		AppendStandardParameters(ref dictionary);
		_flurry.LogEvent(Metrics.FacebookPartiallyAuthorized.ToString(), dictionary);
	}

	public static void OnApplicationPause(bool pPause)
	{
		// Called for both pause and resume, so the day stats update on every transition, not only
		// when the app comes back.
		int dayAndUpdateDayStats = UserSettings.I.GetDayAndUpdateDayStats();
		if (pPause)
		{
			Dictionary<string, string> dictionary = new Dictionary<string, string>();
			dictionary["day"] = dayAndUpdateDayStats.ToString();
			AppendStandardParameters(ref dictionary);
			_flurry.LogEvent(Metrics.Application_Paused.ToString(), dictionary);
			return;
		}
		// The resume event carries day counters but no standard parameters.
		Dictionary<string, string> dictionary2 = new Dictionary<string, string>();
		dictionary2["day"] = dayAndUpdateDayStats.ToString();
		dictionary2["consecutiveDay"] = UserSettings.I.GetConsecutiveDay().ToString();
		dictionary2["totalDays"] = UserSettings.I.GetTotalDays().ToString();
		_flurry.LogEvent(Metrics.Application_Resumed.ToString(), dictionary2);
	}

	/// <summary>
	/// Runs once, before the first static member is used, so the first event call also triggers
	/// setup.
	/// </summary>
	static SolmeLioMetrics()
	{
		_flurry = new FlurryMetricsManager();
		_flurry.Initialize();
		// This class never unsubscribes from these two events.
		qualeVex.ApplicationPausedOrResumed += new System.Action<bool>(OnApplicationPause);
		SolmeLioStore.PurchaseRestored += new System.Action<bool>(HandleSolmeLioStorePurchaseRestored);
		// Logs a resume right away, so the launch itself counts as a resumed session with its day
		// statistics.
		OnApplicationPause(false);
	}

	public static void RemoveAds(int levelNum, RemoveAdsAction action)
	{
		Dictionary<string, string> dictionary = new Dictionary<string, string>();
		dictionary["level"] = levelNum.ToString();
		dictionary["action"] = action.ToString();
		AppendStandardParameters(ref dictionary);
		_flurry.LogEvent(Metrics.RemoveAds.ToString(), dictionary);
	}

	public static void ShareFacebook(int levelNum)
	{
		Dictionary<string, string> dictionary = new Dictionary<string, string>();
		dictionary["level"] = levelNum.ToString();
		AppendStandardParameters(ref dictionary);
		_flurry.LogEvent(Metrics.ShareFacebook.ToString(), dictionary);
	}

	public static void GameOver(int levelNum, GameOverAction action)
	{
		Dictionary<string, string> dictionary = new Dictionary<string, string>();
		dictionary["level"] = levelNum.ToString();
		dictionary["action"] = action.ToString();
		AppendStandardParameters(ref dictionary);
		_flurry.LogEvent(Metrics.GameOverAction.ToString(), dictionary);
	}

	public static void LevelCompletedFirstTime(int pLevelNum)
	{
		Dictionary<string, string> dictionary = new Dictionary<string, string>();
		AppendStandardParameters(ref dictionary);
		// Add is used after the standard keys are in place; it would throw if a level key already
		// existed, and the standard set never adds one.
		dictionary.Add("level", pLevelNum.ToString());
		_flurry.LogEvent(Metrics.LevelCompletedFirstTime.ToString(), dictionary);
	}

	public static void NewHighscore(int pLevelNum, StarValue star)
	{
		Dictionary<string, string> dictionary = new Dictionary<string, string>();
		dictionary["star"] = star.ToString();
		dictionary["level"] = pLevelNum.ToString();
		AppendStandardParameters(ref dictionary);
		_flurry.LogEvent(Metrics.Highscore.ToString(), dictionary);
	}

	public static void ShowAd(AdType pType)
	{
		Dictionary<string, string> dictionary = new Dictionary<string, string>();
		dictionary["asType"] = pType.ToString();
		AppendStandardParameters(ref dictionary);
		_flurry.LogEvent(Metrics.Ad_Impression.ToString(), dictionary);
	}

	private static void AppendStandardParameters(ref Dictionary<string, string> data)
	{
		// Writes by indexer, so these five keys replace any same-named values the caller set;
		// BoughtIAP's highestPlayedLevel is overwritten with the same value.
		data["isPayingUser"] = UserSettings.I.GetIsPayingUser().ToString();
		data["highestPlayedLevel"] = UserSettings.I.GetHighestPlayedLevel(UserSettings.I.GetCurrentPack()).ToString();
		data["timesPlayed"] = UserSettings.I.GetSegmentedTimesPlayed();
		data["connectedToFacebook"] = SolmeLioFacebook.IsLoggedIn.ToString();
		data["isExpert"] = UserSettings.I.expert.ToString();
	}

	public static void Quit()
	{
		// Ends the open screen event but leaves CurrentScreenLocation set, so a later
		// BeginTimedEvent for the same screen would not reopen it.
		if (!string.IsNullOrEmpty(CurrentScreenLocation))
		{
			_flurry.EndTimedEvent(CurrentScreenLocation);
		}
	}

	public static void StartScreen(Screens pScreen)
	{
		// The event name is Screen_ plus the enum member name, e.g. Screens.Pause gives
		// Screen_Pause.
		BeginTimedEvent("Screen_" + pScreen.ToString());
	}

	public static void StartLevelScreen(LevelScreens pScreen, int pCurrentLevel)
	{
		// LevelScreens members end in an underscore, so GameOver_ with level 5 yields
		// Screen_GameOver_5.
		BeginTimedEvent("Screen_" + pScreen.ToString() + pCurrentLevel);
	}

	protected static void BeginTimedEvent(string screen)
	{
		// Repeating the current screen does nothing and keeps its original timer running instead
		// of restarting it.
		if (CurrentScreenLocation != screen)
		{
			// Skips ending on the first screen, when nothing is open yet.
			if (!string.IsNullOrEmpty(CurrentScreenLocation))
			{
				_flurry.EndTimedEvent(CurrentScreenLocation);
			}
			CurrentScreenLocation = screen;
			_flurry.BeginTimedEvent(CurrentScreenLocation);
		}
	}

	public static void StartGame()
	{
		// The first-time event is logged before StartGame, so it comes first in the stream.
		if (UserSettings.I.IsFirstTimePlaying())
		{
			FirstTimePlaying();
		}
		Dictionary<string, string> dictionary = new Dictionary<string, string>();
		AppendStandardParameters(ref dictionary);
		_flurry.LogEvent(Metrics.StartGame.ToString(), dictionary);
	}

	private static void FirstTimePlaying()
	{
		Dictionary<string, string> dictionary = new Dictionary<string, string>();
		// No standard parameters here, only language and network reachability.
		dictionary["languageId"] = Language.LanguageID;
		dictionary["internetReachability"] = Application.internetReachability.ToString();
		_flurry.LogEvent(Metrics.FirstTimePlaying.ToString(), dictionary);
	}

	public static void StartLevel(int pLevelNum, bool pExpert)
	{
		Dictionary<string, string> dictionary = new Dictionary<string, string>();
		AppendStandardParameters(ref dictionary);
		dictionary.Add("level", pLevelNum.ToString());
		_flurry.LogEvent(Metrics.StartLevel.ToString(), dictionary);
		// StartLevel's timesPlayed is read before this increment, while the GamesPlayed event's
		// name and parameters are read after it.
		UserSettings.I.IncreaseTimesPlayed();
		Dictionary<string, string> tBoundParameters = new Dictionary<string, string>();
		AppendStandardParameters(ref tBoundParameters);
		// The event name joins GamesPlayed, an underscore and the segment text, giving one event
		// name per segment.
		_flurry.LogEvent(Metrics.GamesPlayed.ToString() + "_" + UserSettings.I.GetSegmentedTimesPlayed(), tBoundParameters);
	}

	public static void EndLevel(int pLevelNum, bool pExpert)
	{
		Dictionary<string, string> dictionary = new Dictionary<string, string>();
		AppendStandardParameters(ref dictionary);
		dictionary.Add("level", pLevelNum.ToString());
		_flurry.LogEvent(Metrics.EndLevel.ToString(), dictionary);
		UserSettings.I.IncreaseLevelsCompleted();
	}

	public static void BoughtIAP(string pProductID)
	{
		Dictionary<string, string> dictionary = new Dictionary<string, string>();
		dictionary["highestPlayedLevel"] = UserSettings.I.GetHighestPlayedLevel(UserSettings.I.GetCurrentPack()).ToString();
		dictionary["tier"] = SolmeLioStore.GetPriceTier(pProductID).ToString();
		AppendStandardParameters(ref dictionary);
		// The product id is appended to the event name, so each product logs under its own name,
		// Bought_iAP_ followed by the id.
		_flurry.LogEvent(Metrics.Bought_iAP_.ToString() + pProductID, dictionary);
		// Follows with Bought_iAP_Total, whose productID value comes from
		// SolmeLioStore.GetBoughtProducts.
		BoughtIAPTotal();
	}

	public static void MuteMusic(bool mute)
	{
		Dictionary<string, string> dictionary = new Dictionary<string, string>();
		dictionary["mute"] = mute.ToString();
		AppendStandardParameters(ref dictionary);
		_flurry.LogEvent(Metrics.MuteMusic.ToString(), dictionary);
	}

	public static void MuteSound(bool mute)
	{
		Dictionary<string, string> dictionary = new Dictionary<string, string>();
		dictionary["mute"] = mute.ToString();
		AppendStandardParameters(ref dictionary);
		_flurry.LogEvent(Metrics.MuteSound.ToString(), dictionary);
	}

	private static void BoughtIAPTotal()
	{
		Dictionary<string, string> dictionary = new Dictionary<string, string>();
		dictionary["productID"] = SolmeLioStore.GetBoughtProducts();
		AppendStandardParameters(ref dictionary);
		_flurry.LogEvent(Metrics.Bought_iAP_Total.ToString(), dictionary);
	}

	public static void BoughtIAPFailed(string pProductID, string pReason)
	{
		Dictionary<string, string> dictionary = new Dictionary<string, string>();
		dictionary["productID"] = pProductID;
		dictionary["reason"] = pReason;
		AppendStandardParameters(ref dictionary);
		_flurry.LogEvent(Metrics.Bought_iAP_Failed.ToString(), dictionary);
	}

	public static void BoughtIAPCancelled(string pProductID)
	{
		Dictionary<string, string> dictionary = new Dictionary<string, string>();
		dictionary["productID"] = pProductID;
		AppendStandardParameters(ref dictionary);
		_flurry.LogEvent(Metrics.Bought_iAP_Cancelled.ToString(), dictionary);
	}

	public static void Died(int pLevelNum, Vector3 pPosition, bool pExpert)
	{
		Dictionary<string, string> dictionary = new Dictionary<string, string>();
		AppendStandardParameters(ref dictionary);
		dictionary.Add("level", pLevelNum.ToString());
		_flurry.LogEvent(Metrics.Died.ToString(), dictionary);
	}

	/// <summary>
	/// The member name is sent as the asType value by ShowAd.
	/// </summary>
	public enum AdType
	{
		Vungle = 0,
		ChartBoost = 1,
		RemoveAds = 2
	}

	public enum GameOverAction
	{
		NoChoiceButMainMenu = 0,
		Continue_Success = 1,
		Continue_Abort = 2,
		Continue_Ignored = 3
	}

	public enum LevelScreens
	{
		Level_ = 0,
		PostComplete_ = 1,
		LevelComplete_ = 2,
		LoadLevel_ = 3,
		GameOver_ = 4
	}

	/// <summary>
	/// Member names become the logged event names via ToString, so renaming one changes what
	/// analytics receives; the numeric values are not sent.
	/// </summary>
	private enum Metrics
	{
		StartGame = 0,
		StartLevel = 1,
		EndLevel = 2,
		Bought_iAP_ = 3,
		Bought_iAP_Total = 4,
		Bought_iAP_Failed = 5,
		Bought_iAP_Cancelled = 6,
		Died = 7,
		FirstTimePlaying = 8,
		InterstitialAd = 9,
		ForcedAd = 10,
		IncentiveAd = 11,
		LevelCompletedFirstTime = 12,
		Highscore = 13,
		Ad_Impression = 14,
		RemoveAds = 15,
		GameOverAction = 16,
		Application_Paused = 17,
		Application_Resumed = 18,
		SpheroConnected = 19,
		ShareFacebook = 20,
		GamesPlayed = 21,
		MuteMusic = 22,
		MuteSound = 23,
		RestorePurchase = 24,
		FacebookClicked = 25,
		FacebookLoggedout = 26,
		FacebookPartiallyAuthorized = 27,
		FacebookAuthorized = 28,
		FacebookDidNotAuthorize = 29,
		InternetCheck = 30
	}

	/// <summary>
	/// Sent by name as the action value in RemoveAds.
	/// </summary>
	public enum RemoveAdsAction
	{
		Bought = 0,
		Cancelled = 1,
		Failed = 2,
		Ignored = 3
	}

	/// <summary>
	/// Member names form the screen event names after the Screen_ prefix.
	/// </summary>
	public enum Screens
	{
		EpisodeTwo = 0,
		MainMenu = 1,
		MainMenu_Options = 2,
		MainMenu_Sphero = 3,
		MainMenu_Leaderboard = 4,
		MainMenu_Calibrate = 5,
		LevelSelect = 6,
		Pause = 7,
		Pause_Options = 8,
		Pause_Sphero = 9,
		Pause_Calibrate = 10,
		YouAreGood = 11,
		InterstitialAd = 12,
		ForcedAd = 13,
		InsentiveAd = 14,
		RemoveAds = 15,
		Credits = 16
	}

	[System.Flags]
	public enum StandardParams
	{
		None = 0,
		/// <summary>
		/// All and Default share int.MaxValue, so they compare equal and both append the standard
		/// keys in LogEvent.
		/// </summary>
		All = int.MaxValue,
		Default = int.MaxValue
	}
}
