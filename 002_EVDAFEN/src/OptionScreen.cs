/*
 * Extends the in-game option screen with a difficulty flipper and a social login button. The
 * button's click handler is added on enable and removed on disable. Update checks the login state
 * every 60 frames and refreshes the label when it differs from the last value seen.
 */
using UnityEngine;

public class OptionScreen : IngameOptionScreen
{
	public GameObject FlipperDifficulty;
	public GameObject BtnFacebookConnect;
	private SimpleButton _facebookConnectButton;
	private bool _lastLoggedInStatus;

	/// <summary>
	/// Looked up lazily and cached; OnDisable clears the cache so the next enable looks it up
	/// again.
	/// </summary>
	private SimpleButton FacebookConnectButton
	{
		get
		{
			if (this._facebookConnectButton == null)
			{
				this._facebookConnectButton = this.BtnFacebookConnect.GetComponent<SimpleButton>();
			}
			return this._facebookConnectButton;
		}
	}

	protected override void Start()
	{
		base.Start();
		// The flipper starts at the saved expert flag and writes each change straight back through
		// SetExpert.
		this.FlipperDifficulty.GetComponent<FlipperButton>().Init(UserSettings.I.expert, "EXPERT", "NORMAL", "DIFFICULTY");
		this.FlipperDifficulty.GetComponent<FlipperButton>().EventValueChanged += new FlipperButton.HandlerDelegate(OnDifficultyValueChanged);
		this.UpdateFacebookButton();
	}

	protected override void OnEnable()
	{
		base.OnEnable();
		if (this.FacebookConnectButton == null)
		{
			return;
		}
		this.FacebookConnectButton.ButtonUpEvent += new SimpleButton.ButtonHandlerDelegate(this.HandleClickFacebookConnectButton);
	}

	private void OnDisable()
	{
		if (this._facebookConnectButton == null)
		{
			return;
		}
		this._facebookConnectButton.ButtonUpEvent -= new SimpleButton.ButtonHandlerDelegate(this.HandleClickFacebookConnectButton);
		this._facebookConnectButton = null;
	}

	private void HandleClickFacebookConnectButton(SimpleButton source)
	{
		if (SolmeLioFacebook.IsLoggedIn)
		{
			SolmeLioFacebook.Logout();
		}
		else
		{
			SolmeLioFacebook.AssertLoggedIn(null);
		}
	}

	public override void Update()
	{
		base.Update();
		if (this.FacebookConnectButton == null)
		{
			return;
		}
		if (Time.frameCount % 60 == 0 && this._lastLoggedInStatus != SolmeLioFacebook.IsLoggedIn)
		{
			// The saved status only gets here by differing from the current one, so flipping the
			// bool makes it match.
			this._lastLoggedInStatus = !this._lastLoggedInStatus;
			this.UpdateFacebookButton();
		}
	}

	private void UpdateFacebookButton()
	{
		if (BuildSettings.Current.FacebookEnabled)
		{
			if (SolmeLioFacebook.IsLoggedIn)
			{
				this.BtnFacebookConnect.GetComponentInChildren<SimpleText>().SetStringID("LOGOUT FACEBOOK");
			}
			else
			{
				this.BtnFacebookConnect.GetComponentInChildren<SimpleText>().SetStringID("CONNECT TO FACEBOOK");
			}
		}
		else
		{
			// Builds with the feature off hide the button instead of labelling it.
			this.BtnFacebookConnect.SetActive(false);
		}
	}

	private static void OnDifficultyValueChanged(bool value)
	{
		UserSettings.I.SetExpert(value);
	}
}
