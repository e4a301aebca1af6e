/*
 * Drives the pause menu built on SimpleScreen's title and four buttons. Resume and options are
 * handed to the owner through events. Restart and exit to main menu first open a confirm screen,
 * whose YES starts the scene load. While the confirm screen or options are open, SetEnabled(false)
 * disables the buttons and the Escape and Menu keys.
 */
using UnityEngine;

public class PauseScreen : SimpleScreen
{
	public GameObject ConfirmScreenPrefab;
	public ConfirmScreen confirmScreen;
	private bool _isEnabled = true;

	public event SimpleScreen.HandlerDelegate EventResumeGame;

	public event SimpleScreen.HandlerDelegate EventLaunchOptions;

	private void Start()
	{
		this.lblTitle.GetComponentInChildren<SimpleText>().SetStringID("GAME PAUSED");
		this.btn0.GetComponentInChildren<SimpleText>().SetStringID("RESUME GAME");
		this.btn0.GetComponentInChildren<SimpleButton>().ButtonUpEvent += delegate(SimpleButton a)
		{
			this.EventResumeGame();
		};
		this.btn1.GetComponentInChildren<SimpleText>().SetStringID("OPTIONS");
		this.btn1.GetComponentInChildren<SimpleButton>().ButtonUpEvent += delegate(SimpleButton a)
		{
			if (this.EventLaunchOptions != null)
			{
				this.EventLaunchOptions();
			}
			// The owner must call SetEnabled(true) when options close, or the pause menu stays
			// disabled.
			this.SetEnabled(false);
		};
		this.btn2.GetComponentInChildren<SimpleText>().SetStringID("RESTART LEVEL");
		this.btn2.GetComponentInChildren<SimpleButton>().ButtonUpEvent += delegate(SimpleButton a)
		{
			this.Confirm("RESTART LEVEL?");
			// A YES handler is added on each opening; OnCloseConfirmScreen removes both kinds of
			// YES handler and its own NO handler.
			this.confirmScreen.EventYES += new SimpleScreen.HandlerDelegate(this.OnRestartGame);
		};
		this.btn3.GetComponentInChildren<SimpleText>().SetStringID("MAIN MENU");
		this.btn3.GetComponentInChildren<SimpleButton>().ButtonUpEvent += delegate(SimpleButton a)
		{
			this.ShowMainMenuPrompt();
		};
	}

	private void ShowMainMenuPrompt()
	{
		this.Confirm("EXIT TO MAIN MENU?");
		this.confirmScreen.EventYES += new SimpleScreen.HandlerDelegate(this.OnMainMenu);
	}

	private void Update()
	{
		if (this._isEnabled)
		{
			// Escape resumes the game at once, while the Menu key asks before leaving.
			if (Input.GetKeyUp(KeyCode.Escape))
			{
				this.EventResumeGame();
			}
			if (Input.GetKeyUp(KeyCode.Menu))
			{
				this.ShowMainMenuPrompt();
			}
		}
	}

	public void SetEnabled(bool on)
	{
		this._isEnabled = on;
		if (on)
		{
			// Reports the pause screen to metrics each time it is enabled again, including after a
			// confirm is dismissed.
			SolmeLioMetrics.StartScreen(SolmeLioMetrics.Screens.Pause);
		}
		this.btn0.GetComponentInChildren<SimpleButton>().enabled = on;
		this.btn1.GetComponentInChildren<SimpleButton>().enabled = on;
		this.btn2.GetComponentInChildren<SimpleButton>().enabled = on;
		this.btn3.GetComponentInChildren<SimpleButton>().enabled = on;
	}

	private void Confirm(string stringID)
	{
		this.SetEnabled(false);
		this.confirmScreen.gameObject.SetActive(true);
		this.confirmScreen.EventNO += new SimpleScreen.HandlerDelegate(this.OnCloseConfirmScreen);
		this.confirmScreen.SetTitle(stringID);
	}

	private void OnCloseConfirmScreen()
	{
		this.SetEnabled(true);
		this.confirmScreen.EventNO -= new SimpleScreen.HandlerDelegate(this.OnCloseConfirmScreen);
		this.confirmScreen.EventYES -= new SimpleScreen.HandlerDelegate(this.OnMainMenu);
		this.confirmScreen.EventYES -= new SimpleScreen.HandlerDelegate(this.OnRestartGame);
		this.confirmScreen.gameObject.SetActive(false);
	}

	private void OnRestartGame()
	{
		Debug.Log("OnRestartGame Level" + World.levelNum);
		// Restarts the level being played by reopening the loading scene with World.IsRestart set.
		LoadLevelScreen.LevelToLoad = World.levelNum;
		World.IsRestart = true;
		World.LoadLevel("LoadLevel", 0.5f);
	}

	private void OnMainMenu()
	{
		Debug.Log("OnMainMenu");
		World.LoadLevel("MainMenu", 0.5f);
	}
}
