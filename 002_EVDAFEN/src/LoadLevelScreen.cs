/*
 * Shows the loading screen for the level in LevelToLoad and then loads that level's scene in the
 * background. Start fills in the title, level name, level circle and a tip, fades in, and after
 * 0.6 seconds calls BeginLoad. BeginLoad either starts the Load coroutine or, when UserSettings
 * enforces internet, shows a retry dialog that loops back into BeginLoad. The object survives the
 * scene change and destroys itself when World raises GamePreStart. Meanwhile Update moves a
 * highlight across five bar sprites once per real second.
 */
using EVDAFEN;
using UnityEngine;

public class LoadLevelScreen : MonoBehaviour
{
	/// <summary>
	/// Other screens set this before this scene opens; 16 is the value used if nothing sets it.
	/// </summary>
	public static int LevelToLoad = 16;
	public GameObject title;
	public GameObject levelName;
	public SimpleText LoadingTip;
	public GameObject background;
	public GameObject helpGroup;
	public GameObject levelCircle;
	public GameObject levelCircleExtended;
	public GameObject instruction0;
	public GameObject instruction1;
	public GameObject instruction2;
	public GameObject instruction3;
	public GameObject bar0;
	public GameObject bar1;
	public GameObject bar2;
	public GameObject bar3;
	public GameObject bar4;
	private CameraFade fade;
	private bool isShowingDialog;
	private float lastBarChange;
	/// <summary>
	/// Starts at the last bar so the first step wraps to bar 0: (4 + 1) % 5 = 0.
	/// </summary>
	private int highlightedIndex = 4;
	private tk2dSprite[] bars = new tk2dSprite[5];

	private void Start()
	{
		Debug.Log("LoadLevelScreen.Start() LevelToLoad:" + LoadLevelScreen.LevelToLoad);
		this.bars[0] = this.bar0.GetComponent<tk2dSprite>();
		this.bars[1] = this.bar1.GetComponent<tk2dSprite>();
		this.bars[2] = this.bar2.GetComponent<tk2dSprite>();
		this.bars[3] = this.bar3.GetComponent<tk2dSprite>();
		this.bars[4] = this.bar4.GetComponent<tk2dSprite>();
		// Keeps this screen alive across the level load so it stays visible until GamePreStart.
		GameObject.DontDestroyOnLoad(base.gameObject);
		Time.timeScale = 1f;
		UserSettings.I.SetLastSelectedLevel(LoadLevelScreen.LevelToLoad);
		SolmeLioMetrics.StartLevelScreen(SolmeLioMetrics.LevelScreens.LoadLevel_, LoadLevelScreen.LevelToLoad);
		this.title.GetComponentInChildren<SimpleText>().SetStringID("LOADING");
		this.levelName.GetComponentInChildren<SimpleText>().SetText(LoadLevelScreen.GetLevelName(LoadLevelScreen.LevelToLoad));
		// Only one of the two level circles is shown, chosen by the pack the level belongs to.
		if (UserSettings.I.GetPackFromLevelNum(LoadLevelScreen.LevelToLoad) == LevelPack.Original)
		{
			this.levelCircle.GetComponent<LevelCircle>().SelectLevel(LoadLevelScreen.LevelToLoad);
			this.levelCircleExtended.SetActive(false);
		}
		else
		{
			this.levelCircleExtended.GetComponent<LevelCircle>().SelectLevel(LoadLevelScreen.LevelToLoad);
			this.levelCircle.SetActive(false);
		}
		this.helpGroup.SetActive(false);
		// Odd levels, or builds with both ad flags off, get the recalibration tip. For example,
		// level 16 with ads on falls through to the paid hint, or to the tip text already in the
		// component.
		if (LoadLevelScreen.LevelToLoad % 2 == 1 || (!BuildSettings.Current.ChartBoostEnabled && !BuildSettings.Current.VungleEnabled))
		{
			string str = Language.Get("YOU CAN RECALIBRATE");
			str = str + "\n" + Language.Get("AT ANY TIME DURING THE GAME");
			str = str + "\n" + Language.Get("BY PRESSING THE SCREEN");
			str = str + "\n" + Language.Get("WITH TWO FINGERS.");
			this.LoadingTip.SetText(str);
		}
		else if (SolmeLioStore.HasRemovedAds())
		{
			this.LoadingTip.SetStringID("LOADING HINT PAID");
		}
		else
		{
			this.LoadingTip.UseCurrentTextAsStringID();
		}
		// On wider screens the tip is moved up 15 units.
		if (Camera.main.aspect > 0.8f)
		{
			this.LoadingTip.transform.Translate(new Vector3(0f, 15f, 0f));
		}
		this.fade = base.gameObject.AddComponent<CameraFade>();
		this.fade.FadeIn();
		// The delay lets the fade-in play before loading begins.
		base.Invoke("BeginLoad", 0.6f);
	}

	private void BeginLoad()
	{
		if (UserSettings.I.GetEnforceInternet())
		{
			SolmeLioMetrics.HasInternet(false, LoadLevelScreen.LevelToLoad);
			// Keeps a second dialog from being queued while one is pending.
			if (!this.isShowingDialog)
			{
				this.isShowingDialog = true;
				qualeVex.Instance.Delay(0.5f, new qualeVexBehavior.DelayableFunction(this.ShowInternetConnectionDialog));
			}
		}
		else
		{
			SolmeLioMetrics.HasInternet(true, LoadLevelScreen.LevelToLoad);
			base.StartCoroutine("Load");
		}
	}

	private void ShowInternetConnectionDialog()
	{
		SolmeLioPopupManager.Instance.ShowMessageWithButton(Language.Get("no internet"), Language.Get("no internet body"), Language.Get("Try again"), delegate(int x)
		{
			this.OnClickedTryAgain();
		});
	}

	private void OnClickedTryAgain()
	{
		this.isShowingDialog = false;
		this.BeginLoad();
	}

	private void Update()
	{
		int index;
		// Uses real time, so the animation keeps its pace whatever Time.timeScale is; it returns
		// early until a full second has passed.
		if (this.lastBarChange + 1f < Time.realtimeSinceStartup)
		{
			index = (this.highlightedIndex + 1) % 5;
			this.lastBarChange = Time.realtimeSinceStartup;
		}
		else
		{
			return;
		}
		this.bars[this.highlightedIndex].spriteId = this.bars[this.highlightedIndex].GetSpriteIdByName("UI_Loadingbar_Off");
		this.highlightedIndex = index;
		this.bars[this.highlightedIndex].spriteId = this.bars[this.highlightedIndex].GetSpriteIdByName("UI_Loadingbar_On");
	}

	private System.Collections.IEnumerator Load()
	{
		string level = UserSettings.I.GetSceneName(LoadLevelScreen.LevelToLoad);
		Debug.Log("LoadLevelAsync " + level + "'");
		AsyncOperation async = Application.LoadLevelAsync(level);
		yield return async;

		// Subscribed only after the new scene has loaded; OnDestroy removes it so the static event
		// holds no reference to a destroyed object.
		World.GamePreStart += OnGamePreStart;
	}

	private void OnGamePreStart()
	{
		GameObject.Destroy(base.gameObject);
	}

	private void OnDestroy()
	{
		World.GamePreStart -= OnGamePreStart;
	}

	public static string GetLevelName(int level)
	{
		string[] array = new string[]
		{
			"ROUGH LANDING",
			"THE FACTORY",
			"CONTACT",
			"PLATFORMS",
			"SHARP EDGES",
			"SHOWDOWN",
			"PLEXUS GATEWAY",
			"DARK CORNERS",
			"NARROW PATHS",
			"STEPSTONES",
			"CRITTERS",
			"HEART OF DARKNESS",
			"SECOND GATEWAY",
			"BATTLEGROUND",
			"LEAPFROG",
			"SERPENTS",
			"SLINGSHOT",
			"DUST",
			"ENDGAME",
			"UNITY"
		};
		// Levels past the 20 names fall back to a "LEVEL n" key, so 25 gives "25 " plus
		// Language.Get("LEVEL 25"). Level 3 gives "03 " plus the text for "CONTACT".
		if (array.Length < level)
		{
			return level.ToString("D2") + " " + Language.Get("LEVEL " + level);
		}
		return level.ToString("D2") + " " + Language.Get(array[level - 1]);
	}
}
