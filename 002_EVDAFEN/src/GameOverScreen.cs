/*
 * Game-over panel that either offers extra lives for watching a rewarded video ad or offers only a
 * main-menu option. Show picks the mode. From level 1 onward, with a video available, it shows yes
 * and no buttons and a countdown that falls back to the main menu. Otherwise it shows the
 * main-menu button and, if the build allows, a continue button. Choosing yes plays the ad, and
 * OnViewAd shows the reward button when at least 80% was watched. The outcome is kept in action
 * and reported to metrics when the player resumes or leaves, and the owner reacts through the
 * three events.
 */
using UnityEngine;

public class GameOverScreen : SimpleScreen {

    public event HandlerDelegate EventResume;
    public event HandlerDelegate EventMainMenu;
    public event HandlerDelegate EventContinue;

    public tk2dTextMesh CountdownLabel;
    public tk2dTextMesh Description;

    string _yesID = "YES";
    string _noID = "NO";
    int countdown = 5;
    /// <summary>
    /// The outcome sent with the game-over metric; Show sets a default and OnViewAd overwrites it.
    /// </summary>
    SolmeLioMetrics.GameOverAction action;

	void Awake () {
        
        btn0.GetComponentInChildren<SimpleText>().SetStringID(_yesID);
        // The lambdas drop the button argument so these parameterless handlers can be attached.
        btn0.GetComponentInChildren<SimpleButton>().ButtonUpEvent += (a) => OnViewVideoAndContinue();

        btn1.GetComponentInChildren<SimpleText>().SetStringID(_noID);
        btn1.GetComponentInChildren<SimpleButton>().ButtonUpEvent += (a) => {
            OnGotoMainMenu();
        };

        btn2.GetComponentInChildren<SimpleText>().SetStringID("CONTINUE");
        btn2.GetComponentInChildren<SimpleButton>().ButtonUpEvent += (a) => {

            // This is the reward path: it reports the outcome, gives the lives, hides the panel
            // and then lets the owner resume play.
            SolmeLioMetrics.GameOver(World.levelNum, action);
            World.vessel.GainLives();

            gameObject.SetActive(false);

            if (EventResume != null) EventResume();
        };
        btn2.gameObject.SetActive(false);

        // Shown only on the no-ad path when the build allows continuing; the owner handles it
        // through EventContinue.
        btn3.GetComponentInChildren<SimpleButton>().ButtonUpEvent += (a) => {
            if (EventContinue != null) EventContinue();
        };
        btn3.gameObject.SetActive(false);
	}
    public void Show() {
         gameObject.SetActive(true);
        SolmeLioMetrics.StartLevelScreen(SolmeLioMetrics.LevelScreens.GameOver_, World.levelNum);

        // Hidden first so the ad path never shows it; ShowOnlyMainMenuButton may turn it back on.
        btn3.SetActive(false);

        if (World.levelNum >= 1 && EVDAFEN.VungleManager.Instance.isVideoAvailable()) {
            // Counts as ignored unless the player goes on to watch the ad.
            action = SolmeLioMetrics.GameOverAction.Continue_Ignored;
            ShowGainLivesScreen();
        }
        else {
            Debug.Log("No Vungle available or level(" + World.levelNum + ") < ShowGainLivesAdsFromLevel(" + 1 + ")");
            ShowOnlyMainMenuButton();
            action = SolmeLioMetrics.GameOverAction.NoChoiceButMainMenu;
        }
    }

    protected void ShowGainLivesScreen() {
        // An earlier reward or no-ad game over hid these.
        btn0.SetActive(true);
        btn1.SetActive(true);
        Description.gameObject.SetActive(true);
        CountdownLabel.gameObject.SetActive(true);
        SetTitle("CONTINUE?");
        SetNo("MAIN MENU");
        SetYes("GET 3 LIVES!");
        Description.text = Language.Get("GAIN LIVES");
        Description.Commit();

        btn2.SetActive(false);

        // The counter restarts at 5 for each showing. The first tick after one second shows 4, and
        // the tick after 0 leaves, so the offer lasts about six seconds.
        countdown = 5;
        this.InvokeRealtime("Countdown", 1);
    }
    void ShowMainMenuButton() {
        ShowMainMenuButton(true);
    }
    void ShowMainMenuButton(bool show) {
        btn1.SetActive(show);
    }

    void ShowOnlyMainMenuButton() {
        btn0.SetActive(false);
        btn1.SetActive(true);
        btn2.SetActive(false);
        btn3.SetActive(BuildSettings.Current.GameOverAllowContinue);

        Description.gameObject.SetActive(false);
		CountdownLabel.gameObject.SetActive(false);
        SetTitle("GAME OVER");
        SetNo("MAIN MENU");

    }

    void OnDestroy() {
    }

    void OnViewVideoAndContinue() {
        // Stops the countdown so it cannot leave for the main menu while the ad plays.
        this.CancelInvokeRealtime("Countdown");

        EVDAFEN.VungleManagerAbstract manager = EVDAFEN.VungleManager.Instance;
        if (manager.isVideoAvailable()) {
            Debug.Log("displayIncentivizedAdvert");
            SolmeLioMetrics.StartScreen(SolmeLioMetrics.Screens.InsentiveAd);
            SolmeLioMetrics.ShowAd(SolmeLioMetrics.AdType.Vungle);
            // Subscribed just before playing, and OnViewAd unsubscribes, so each ad result is
            // handled once.
            manager.AdView += OnViewAd;
            manager.displayIncentivizedAdvert(true);
        }
        else {
            Debug.Log("No vungle ad found");
            ShowOnlyMainMenuButton();
        }
    }

    void ShowReward() {
        btn0.SetActive(false);
        btn1.SetActive(false);
        btn2.SetActive(true);
        btn3.SetActive(false);

        CountdownLabel.gameObject.SetActive(false);
        Description.gameObject.SetActive(false);
        Hud.disablePauseMenu();
    }

    void OnViewAd(double watched, double length) {
        EVDAFEN.VungleManager.Instance.AdView -= OnViewAd;

        SolmeLioMetrics.StartLevelScreen(SolmeLioMetrics.LevelScreens.GameOver_, World.levelNum);
        SolmeLioAds.ReportHaveSeenAd();

        // Compares the watched fraction of the ad's length. For example, 24 of 30 seconds gives
        // 0.8 and earns the reward, while 20 of 30 gives about 0.67 and returns to the main menu.
        if (watched/length >= 0.8) {
            Debug.Log("User watched >= 80% of the ad, add 3 lives!");
            action = SolmeLioMetrics.GameOverAction.Continue_Success;
            ShowReward();
        }
        else {
            Debug.Log("User did not watch 80% of the ad, goto main menu");
            action = SolmeLioMetrics.GameOverAction.Continue_Abort;
            OnGotoMainMenu();
        }
    }

    void Countdown() {
        countdown--;
        if (countdown < 0) {
            OnGotoMainMenu();
            return;
        }

        CountdownLabel.text = countdown.ToString();
        CountdownLabel.Commit();

        // Cancelling before rescheduling keeps exactly one pending tick.
        this.CancelInvokeRealtime("Countdown");
        this.InvokeRealtime("Countdown", 1);
    }

    void OnGotoMainMenu() {
        this.CancelInvokeRealtime("Countdown");
        // Reports the outcome before the owner changes screen.
        SolmeLioMetrics.GameOver(World.levelNum, action);

        if (EventMainMenu != null) EventMainMenu();
    }

    public void SetTitle(string stringID) {
        lblTitle.GetComponentInChildren<SimpleText>().SetStringID(stringID);
    }

    public void SetTitleText(string str) {
        lblTitle.GetComponentInChildren<SimpleText>().SetText(str);
    }

    public void SetYes(string stringID) {
        // The ID is stored as well as shown, so the field holds the latest label.
        _yesID = stringID;
        btn0.GetComponentInChildren<SimpleText>().SetStringID(_yesID);
    }

    public void SetNo(string stringID) {
        _noID = stringID;
        btn1.GetComponentInChildren<SimpleText>().SetStringID(_noID);
    }

}
