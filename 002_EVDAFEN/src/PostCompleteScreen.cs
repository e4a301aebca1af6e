/*
 * Shows the screen after a level is finished, using the static Result set before the scene opens.
 * Start saves a valid result to the local leaderboard, fills the leaderboard view for the result's
 * difficulty, and wires the buttons for next level, try again, main menu and sharing. Try again
 * and main menu ask first through one shared confirm screen. Each path then sets sceneToGoTo,
 * fades out, and loads that scene 0.6 seconds later through OnGotoScene.
 */
using System;
using UnityEngine;

public class PostCompleteScreen : MonoBehaviour
{
	public GameObject Flipper;
	public GameObject ButtonFacebook;
	public GameObject ButtonMainMenu;
	public GameObject ButtonTryAgain;
	public GameObject ButtonNextLevel;
	public GameObject GfxLeaderboardView;
	public static LevelCompleteResult Result;
	private CameraFade fade;
	private string sceneToGoTo;
	private ConfirmScreen _confirmScreen;
	private LeaderboardView _leaderboardView;
	/// <summary>
	/// The handlers last attached to the confirm screen, kept so the next Confirm can detach them
	/// instead of stacking them.
	/// </summary>
	private SimpleScreen.HandlerDelegate lastYes;
	private SimpleScreen.HandlerDelegate lastNo;
	private bool _isEnabled = true;

	private void Start()
	{
		// A NaN or zero time counts as no valid run: Expert is taken from the saved setting, and
		// SaveToLocalLeaderboard skips the entry.
		if (float.IsNaN(PostCompleteScreen.Result.CompletionTime) || PostCompleteScreen.Result.CompletionTime == 0f)
		{
			PostCompleteScreen.Result.Expert = UserSettings.I.expert;
		}
		SolmeLioMetrics.StartLevelScreen(SolmeLioMetrics.LevelScreens.PostComplete_, PostCompleteScreen.Result.LevelNum);
		Time.timeScale = 1f;
		this.fade = base.gameObject.AddComponent<CameraFade>();
		this.fade.FadeIn();
		this._confirmScreen = base.GetComponentInChildren<ConfirmScreen>();
		this._confirmScreen.gameObject.SetActive(false);
		SimpleText[] componentsInChildren = base.GetComponentsInChildren<SimpleText>();
		for (int i = 0; i < componentsInChildren.Length; i++)
		{
			SimpleText simpleText = componentsInChildren[i];
			// Each label's current text is used as its string ID.
			simpleText.UseCurrentTextAsStringID();
		}
		this.Flipper.GetComponent<FlipperButton>().Init(true, "LOCAL", "GLOBAL", "LEADERBOARD");
		this.Flipper.GetComponent<FlipperButton>().UseTitleOnly();
		this.ButtonNextLevel.GetComponent<SimpleButton>().ButtonUpEvent += delegate(SimpleButton a)
		{
			this.DoNextLevel();
		};
		this.ButtonTryAgain.GetComponent<SimpleButton>().ButtonUpEvent += delegate(SimpleButton a)
		{
			this.Confirm("RESTART LEVEL?", new SimpleScreen.HandlerDelegate(delegate
			{
				this.DoTryAgain();
			}), new SimpleScreen.HandlerDelegate(delegate
			{
				this.CloseConfirm();
			}));
		};
		this.ButtonMainMenu.GetComponent<SimpleButton>().ButtonUpEvent += delegate(SimpleButton a)
		{
			this.ConfirmMainMenu();
		};
		this.ButtonFacebook.GetComponent<SimpleButton>().ButtonUpEvent += delegate(SimpleButton a)
		{
			this.SetEnabled(false);
			// Buttons are disabled for one second after the share is requested. Invoke needs a
			// parameterless method, so it calls the SetEnabled overload that re-enables them.
			base.Invoke("SetEnabled", 1f);
			SolmeLioFacebook.PostLevelComplete(2, PostCompleteScreen.Result.LevelNum, PostCompleteScreen.Result.CompletionTime, PostCompleteScreen.Result.Expert, PostCompleteScreen.Result.Star, null);
		};
		this.ButtonFacebook.SetActive(BuildSettings.Current.FacebookEnabled);
		this.SaveToLocalLeaderboard();
		this._leaderboardView = this.GfxLeaderboardView.GetComponent<LeaderboardView>();
		// Switching difficulty in the view reloads the local list for that difficulty on this
		// level.
		this._leaderboardView.EventDifficultyChanged += new LeaderboardView.HandlerDelegate(this.FeedLeaderboardView);
		this.FeedLeaderboardView(PostCompleteScreen.Result.Expert);
	}

	private void ConfirmMainMenu()
	{
		this.Confirm("EXIT TO MAIN MENU?", new SimpleScreen.HandlerDelegate(delegate
		{
			this.DoMainMenu();
		}), new SimpleScreen.HandlerDelegate(delegate
		{
			this.CloseConfirm();
		}));
	}

	private void SaveToLocalLeaderboard()
	{
		if (float.IsNaN(PostCompleteScreen.Result.CompletionTime) || PostCompleteScreen.Result.CompletionTime == 0f)
		{
			return;
		}
		LeaderboardEntryVO value = default(LeaderboardEntryVO);
		value.date = DateTime.Now;
		value.time = PostCompleteScreen.Result.CompletionTime;
		value.name = UserSettings.I.GetUserName();
		value.expert = PostCompleteScreen.Result.Expert;
		value.star = (int)PostCompleteScreen.Result.Star;
		// Stored under the result's difficulty and level, so FeedLeaderboardView in Start shows
		// the new entry.
		new LocalLeaderboard().AddEntry(value, PostCompleteScreen.Result.Expert, PostCompleteScreen.Result.LevelNum);
	}

	private void FeedLeaderboardView(bool pExpert)
	{
		this._leaderboardView.SetList(new LocalLeaderboard().GetList(pExpert, PostCompleteScreen.Result.LevelNum), pExpert);
	}

	private void Update()
	{
		if (this._isEnabled && Input.GetKeyUp(KeyCode.Menu))
		{
			this.ConfirmMainMenu();
		}
	}

	private void SetEnabled()
	{
		this.SetEnabled(true);
	}

	private void SetEnabled(bool on)
	{
		this._isEnabled = on;
		// The share button shows only while the screen is enabled and the build turns the feature
		// on, so it disappears while a dialog is open.
		this.ButtonFacebook.SetActive(on && BuildSettings.Current.FacebookEnabled);
		this.ButtonMainMenu.GetComponent<SimpleButton>().enabled = on;
		this.ButtonTryAgain.GetComponent<SimpleButton>().enabled = on;
		this.ButtonNextLevel.GetComponent<SimpleButton>().enabled = on;
	}

	private void OnDisable()
	{
		this.lastYes = null;
		this.lastNo = null;
		this._confirmScreen = null;
		// Detaches from the leaderboard view so it no longer calls back into this disabled screen.
		this._leaderboardView.EventDifficultyChanged -= new LeaderboardView.HandlerDelegate(this.FeedLeaderboardView);
		this._leaderboardView = null;
	}

	private void Confirm(string titleId, SimpleScreen.HandlerDelegate yes, SimpleScreen.HandlerDelegate no)
	{
		this.SetEnabled(false);
		this._confirmScreen.gameObject.SetActive(true);
		// The leaderboard view is hidden while the dialog shows; CloseConfirm restores it.
		this._leaderboardView.gameObject.SetActive(false);
		if (this.lastYes != null)
		{
			this._confirmScreen.EventYES -= this.lastYes;
		}
		if (this.lastNo != null)
		{
			this._confirmScreen.EventNO -= this.lastNo;
		}
		this._confirmScreen.EventYES += yes;
		this._confirmScreen.EventNO += no;
		this.lastYes = yes;
		this.lastNo = no;
		this._confirmScreen.SetTitle(titleId);
	}

	private void CloseConfirm()
	{
		this._confirmScreen.gameObject.SetActive(false);
		this._leaderboardView.gameObject.SetActive(true);
		this.SetEnabled(true);
	}

	private void DoNextLevel()
	{
		// The next level is LevelCompleteScreen.Result.LevelNum + 1, so finishing level 5 loads
		// level 6.
		LoadLevelScreen.LevelToLoad = LevelCompleteScreen.Result.LevelNum + 1;
		this.sceneToGoTo = "LoadLevel";
		this.fade.FadeOut();
		base.Invoke("OnGotoScene", 0.6f);
	}

	private void DoTryAgain()
	{
		World.IsRestart = true;
		// Loads the same level again, with World.IsRestart set for the loading scene.
		LoadLevelScreen.LevelToLoad = LevelCompleteScreen.Result.LevelNum;
		this.sceneToGoTo = "LoadLevel";
		this.fade.FadeOut();
		base.Invoke("OnGotoScene", 0.6f);
	}

	private void DoMainMenu()
	{
		this.sceneToGoTo = "MainMenu";
		this.fade.FadeOut();
		base.Invoke("OnGotoScene", 0.6f);
	}

	private void OnGotoScene()
	{
		// Stops if no navigation method has picked a scene yet.
		if (this.sceneToGoTo == null)
		{
			Debug.LogError("OnGotoScene NULL");
			return;
		}
		Debug.Log("OnGotoScene " + this.sceneToGoTo);
		StubLoader.LoadLevel(this.sceneToGoTo);
	}
}
