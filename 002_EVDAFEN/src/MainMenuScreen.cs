/*
 * Runs the main menu: it does one-time service setup on the first visit, wires five menu buttons,
 * and moves between the menu and three child overlays (an option screen, a calibration screen and
 * a yes/no alert). Overlays are swapped under a fade: fade out, then after 0.5 seconds hide one
 * screen, show the next and fade back in. SetEnabled is the shared switch: it turns the menu
 * buttons and the Escape handler on or off, moves the button group out of view while an overlay is
 * open, and restarts the menu music when turned back on. Scene changes go through the LoadLevel
 * coroutine.
 */
using EVDAFEN;
using System;
using UnityEngine;

public class MainMenuScreen : MonoBehaviour
{
	public GameObject btn0;
	public GameObject btn1;
	public GameObject btn2;
	public GameObject btn3;
	public GameObject btn4;
	public GameObject btnMoreGames;
	public AudioClip Music;
	public GameObject smokeContainer;
	public GameObject EtceteraAndroidManagerPrefab;
	private OptionScreen _optionScreen;
	private CalibrateScreen _calibrateScreen;
	private Alert _alertScreen;
	private CameraFade fade;
	private bool _isEnabled = true;

	/// <summary>
	/// Static, so it stays true for the rest of the process and later returns to the menu skip the
	/// setup below.
	/// </summary>
	private static bool _initialized;

	private void Awake()
	{
		if (!MainMenuScreen._initialized)
		{
			MainMenuScreen._initialized = true;
			SolmeLioMetrics.StartGame();
			SolmeLioMetrics.StartScreen(SolmeLioMetrics.Screens.MainMenu);
			SolmeLioStore.Instance.Init();
			SolmeLioAds.Init();
			// The callback takes the cross-promotion URL from live settings, falling back to a
			// built-in one. It loads promos only when live settings enable cross-promotion;
			// otherwise any existing promos are cleared.
			EVDAFEN.LiveSettingsManager.Instance.Preload(delegate
			{
				string crossPromoURL = EVDAFEN.LiveSettingsManager.Instance.CrossPromoURL;
				if (string.IsNullOrEmpty(crossPromoURL))
				{
					string arg = "android";
					crossPromoURL = "http://promos.example/promo/promos-dn2-" + arg + ".json";
				}
				else
				{
					Debug.Log("Promo url: " + crossPromoURL);
				}
				if (!string.IsNullOrEmpty(crossPromoURL) && EVDAFEN.LiveSettingsManager.Instance.CrossPromo)
				{
					EVDAFEN.CrossPromotionManager.Instance.LoadPromosFromURL(crossPromoURL);
				}
				else
				{
					EVDAFEN.CrossPromotionManager.Instance.ClearPromos();
				}
			});
		}
		else
		{
			SolmeLioMetrics.StartScreen(SolmeLioMetrics.Screens.MainMenu);
		}
	}

	private void Start()
	{
		Time.timeScale = 1f;
		this.fade = base.gameObject.AddComponent<CameraFade>();
		this.fade.FadeIn();
		this.btn0.GetComponentInChildren<SimpleText>().SetStringID("NEW GAME");
		this.btn0.GetComponentInChildren<SimpleButton>().ButtonUpEvent += new SimpleButton.ButtonHandlerDelegate(this.OnNewGame);
		this.btn1.GetComponentInChildren<SimpleText>().SetStringID("CONTINUE GAME");
		this.btn1.GetComponentInChildren<SimpleButton>().ButtonUpEvent += new SimpleButton.ButtonHandlerDelegate(this.OnContinueGame);
		this.btn2.GetComponentInChildren<SimpleText>().SetStringID("OPTIONS");
		this.btn2.GetComponentInChildren<SimpleButton>().ButtonUpEvent += new SimpleButton.ButtonHandlerDelegate(this.OnOptions);
		this.btn3.GetComponentInChildren<SimpleText>().SetStringID("LEADERBOARDS");
		this.btn3.GetComponentInChildren<SimpleButton>().ButtonUpEvent += new SimpleButton.ButtonHandlerDelegate(this.OnLeaderboards);
		this.btn4.GetComponentInChildren<SimpleText>().SetStringID("CREDITS");
		this.btn4.GetComponentInChildren<SimpleButton>().ButtonUpEvent += new SimpleButton.ButtonHandlerDelegate(this.OnCredits);
		// The child screens start hidden and report back through events: closing options brings
		// the menu back, and closing calibration returns to options.
		this._optionScreen = base.GetComponentInChildren<OptionScreen>();
		this._optionScreen.gameObject.SetActive(false);
		this._optionScreen.EventGoBack += new IngameOptionScreen.HandlerDelegate(this.OnCloseOptionScreen);
		this._optionScreen.EventLaunchCalibrateControls += new IngameOptionScreen.HandlerDelegate(this.OnLaunchCalibrate);
		this._calibrateScreen = base.GetComponentInChildren<CalibrateScreen>();
		this._calibrateScreen.gameObject.SetActive(false);
		this._calibrateScreen.EventGoBack += new CalibrateScreen.HandlerDelegate(this.OnCloseCalibrateScreen);
		this._alertScreen = base.GetComponentInChildren<Alert>();
		this._alertScreen.gameObject.SetActive(false);
		// The flag is saved before playing, so the intro is tried only once, even if playback
		// fails.
		if (!UserSettings.I.GetHasPlayedIntroMovie())
		{
			UserSettings.I.SetHasPlayedIntroMovie(true);
			this.PlayIntro();
		}
		this.SetEnabled(true);
	}

	private void SetEnabled(bool on)
	{
		this._isEnabled = on;
		// All menu buttons are found under btn0's parent, so any button placed there is enabled
		// and disabled with the rest.
		GameObject gameObject = this.btn0.transform.parent.gameObject;
		SimpleButton[] componentsInChildren = gameObject.GetComponentsInChildren<SimpleButton>();
		for (int i = 0; i < componentsInChildren.Length; i++)
		{
			SimpleButton simpleButton = componentsInChildren[i];
			simpleButton.enabled = on;
		}
		if (on)
		{
			gameObject.transform.localPosition = Vector3.zero;
			Audio.ChangeMusicWithFade(this.Music, 0.6f, 1.5f, true);
			SolmeLioMetrics.StartScreen(SolmeLioMetrics.Screens.MainMenu);
		}
		else
		{
			// The group is hidden by moving it 1000 units up rather than deactivating it.
			gameObject.transform.localPosition = Vector3.up * 1000f;
		}
	}

	private void Update()
	{
		// Escape is ignored while an overlay has disabled the menu, so repeated presses can't
		// stack quit prompts.
		if (this._isEnabled && Input.GetKeyUp(KeyCode.Escape))
		{
			this.PromptQuit();
		}
	}

	private void OnNewGame(SimpleButton source)
	{
		this.SetEnabled(false);
		// With saved progress the player must confirm; YES erases progress through
		// OnEraseProgress, which then starts level 1.
		if (UserSettings.I.GetHasAnyProgress())
		{
			this.Confirm("ARE YOU SURE?");
			// YES handlers are added each time the alert opens. OnCloseConfirmScreen removes every
			// one that may have been added, and removing one that was never added does nothing.
			this._alertScreen.EventYES += new SimpleScreen.HandlerDelegate(this.OnEraseProgress);
			this._alertScreen.SetBodyText(Language.Get("ALL PROGRESS") + "\n" + Language.Get("WILL BE LOST!"));
		}
		else
		{
			LoadLevelScreen.LevelToLoad = 1;
			World.IsRestart = false;
			base.StartCoroutine(this.LoadLevel("LoadLevel"));
		}
	}

	private void Confirm(string stringID)
	{
		this.SetEnabled(false);
		this._alertScreen.gameObject.SetActive(true);
		this._alertScreen.EventNO += new SimpleScreen.HandlerDelegate(this.OnCloseConfirmScreen);
		this._alertScreen.SetTitle(stringID);
	}

	private void PromptQuit()
	{
		this.Confirm("QUIT?");
		this._alertScreen.EventYES += new SimpleScreen.HandlerDelegate(this.OnQuit);
		this._alertScreen.SetBodyText(string.Empty);
	}

	private void OnQuit()
	{
		SolmeLioMetrics.Quit();
		Audio.StopMusic(1.5f);
		this.fade.FadeOut();
		this.fade.FadeComplete += delegate
		{
			Debug.Log("Quit");
			Application.Quit();
		};
		this.SetEnabled(false);
	}

	private void OnCloseConfirmScreen()
	{
		this.SetEnabled(true);
		this._alertScreen.EventNO -= new SimpleScreen.HandlerDelegate(this.OnCloseConfirmScreen);
		this._alertScreen.EventYES -= new SimpleScreen.HandlerDelegate(this.OnEraseProgress);
		this._alertScreen.EventYES -= new SimpleScreen.HandlerDelegate(this.OnQuit);
		this._alertScreen.gameObject.SetActive(false);
	}

	private void OnEraseProgress()
	{
		// Clears stars and best times for each level from 1 to GetMaxLevel inclusive, under both
		// values of the boolean flag.
		for (int i = 1; i <= UserSettings.I.GetMaxLevel(); i++)
		{
			UserSettings.I.SetLevelStar(i, 0, false);
			UserSettings.I.SetLevelStar(i, 0, true);
			UserSettings.I.RemoveBestTime(i, false);
			UserSettings.I.RemoveBestTime(i, true);
		}
		UserSettings.I.ResetHighestPlayedLevel();
		// Each pack's last-selected and max-selectable level is reset to that pack's first level.
		UserSettings.I.SetLastSelectedLevel(UserSettings.I.GetPackMinLevel(LevelPack.Original));
		UserSettings.I.SetLastSelectedLevel(UserSettings.I.GetPackMinLevel(LevelPack.Extended));
		UserSettings.I.SetMaxSelectableLevel(UserSettings.I.GetPackMinLevel(LevelPack.Original));
		UserSettings.I.SetMaxSelectableLevel(UserSettings.I.GetPackMinLevel(LevelPack.Extended));
		LocalLeaderboard.ResetLeaderboards();
		LoadLevelScreen.LevelToLoad = 1;
		base.StartCoroutine(this.LoadLevel("LoadLevel"));
	}

	private void OnContinueGame(SimpleButton source)
	{
		base.StartCoroutine(this.LoadLevel("LevelSelect"));
	}

	private System.Collections.IEnumerator LoadLevel(string levelName)
	{
		// WaitForSeconds counts scaled time, which Start set back to 1, so the 0.5 second wait
		// matches the fade.
		this.fade.FadeOut();
		yield return new WaitForSeconds(0.5f);
		Application.LoadLevel(levelName);
		yield break;
	}

	private void OnOptions(SimpleButton source)
	{
		this.fade.FadeOut();
		// The option screen appears only after the 0.5 second fade-out; OnShowOption then fades
		// back in.
		base.Invoke("OnShowOption", 0.5f);
	}

	private void OnShowOption()
	{
		this.SetEnabled(false);
		this.fade.FadeIn();
		this._optionScreen.gameObject.SetActive(true);
	}

	private void OnCloseOptionScreen()
	{
		this.fade.FadeOut();
		base.Invoke("OnEnableMainMenu", 0.5f);
	}

	private void OnEnableMainMenu()
	{
		this._optionScreen.gameObject.SetActive(false);
		this.fade.FadeIn();
		this.SetEnabled(true);
	}

	private void OnLaunchCalibrate()
	{
		this.fade.FadeOut();
		// Calibration replaces the option screen, and closing it returns to options rather than to
		// the menu.
		base.Invoke("OnShowCalibrate", 0.5f);
	}

	private void OnShowCalibrate()
	{
		this._optionScreen.SetEnabled(false);
		this._optionScreen.gameObject.SetActive(false);
		this.fade.FadeIn();
		this._calibrateScreen.gameObject.SetActive(true);
		SolmeLioMetrics.StartScreen(SolmeLioMetrics.Screens.MainMenu_Calibrate);
	}

	private void OnCloseCalibrateScreen()
	{
		this.fade.FadeOut();
		base.Invoke("OnHideOption", 0.5f);
	}

	private void OnHideOption()
	{
		this._calibrateScreen.gameObject.SetActive(false);
		this.fade.FadeIn();
		this._optionScreen.gameObject.SetActive(true);
		this._optionScreen.SetEnabled(true);
	}

	private void OnLeaderboards(SimpleButton source)
	{
		base.StartCoroutine(this.LoadLevel("Leaderboard"));
	}

	private void OnCredits(SimpleButton source)
	{
		base.StartCoroutine(this.LoadLevel("Credits"));
	}

	private void PlayIntro()
	{
		string text = "intro.mp4";
		Debug.Log("Play " + text);
		// Any exception from movie playback is ignored, so Start goes on to enable the menu.
		try
		{
			Handheld.PlayFullScreenMovie(text, Color.black, FullScreenMovieControlMode.CancelOnInput);
		}
		catch (Exception)
		{
		}
	}

	private void OnEpisodeTwo(SimpleButton source)
	{
		base.StartCoroutine(this.LoadLevel("EpisodeTwo"));
	}
}
