/*
 * Options panel for the pause menu and, through the OptionScreen subclass, the main menu. Start
 * labels the buttons and sets up the flippers so each shows the current music, sound or vibration
 * setting and writes changes back. ButtonSphero either disconnects through SpheroAccelerometer, or
 * hides this panel and shows SpheroConnectScreen, whose EventGoBack brings this panel back. Going
 * back and calibration are raised as events for the owner. SetEnabled and the Escape or Menu key
 * check control input.
 */
using UnityEngine;

public class IngameOptionScreen : MonoBehaviour {

    public delegate void HandlerDelegate();
    public event HandlerDelegate EventGoBack;
    public event HandlerDelegate EventLaunchCalibrateControls;
    public GameObject BtnCalibrateControls;
    public GameObject BtnGoBack;
    public GameObject FlipperMusic;
    public GameObject FlipperSound;
    public GameObject FlipperPostResults;
    public GameObject Title;

    public GameObject ButtonSphero;

    public SpheroConnectScreen SpheroConnectScreen;

    bool _isEnabled = true;

    bool isFirstTime = true;

    /// <summary>
    /// True only when this instance is the OptionScreen subclass; it chooses which metric screen is
    /// reported.
    /// </summary>
    public bool IsInMainMenu { get { return (this is OptionScreen); } }

    void Awake() {
        // Hidden in Awake so that only this panel shows until the connect button is used.
        SpheroConnectScreen.gameObject.SetActive(false);
    }

    // Use this for initialization
    protected virtual void Start() {
        Title.GetComponent<SimpleText>().SetStringID("GAME OPTIONS");

        BtnGoBack.GetComponentInChildren<SimpleText>().SetStringID("GO BACK");
        BtnGoBack.GetComponent<SimpleButton>().ButtonUpEvent += (a) => { if (EventGoBack != null) EventGoBack(); };

        BtnCalibrateControls.GetComponentInChildren<SimpleText>().SetStringID("CALIBRATE CONTROLS");
        BtnCalibrateControls.GetComponent<SimpleButton>().ButtonUpEvent += (a) => { if (EventLaunchCalibrateControls != null) EventLaunchCalibrateControls(); };

        // The flipper shows "enabled" for true, so the muted flags are inverted here and again in
        // the handlers.
        FlipperMusic.GetComponent<FlipperButton>().Init(!EVDAFEN.Audio.IsMusicMuted, "ENABLED", "DISABLED", "MUSIC");
        FlipperMusic.GetComponent<FlipperButton>().EventValueChanged += OnMusicValueChanged;

        FlipperSound.GetComponent<FlipperButton>().Init(!EVDAFEN.Audio.IsSoundEffectsMuted, "ENABLED", "DISABLED", "SOUND EFFECTS");
        FlipperSound.GetComponent<FlipperButton>().EventValueChanged += OnSoundValueChanged;

        // This flipper reads and writes the vibration setting.
        FlipperPostResults.GetComponent<FlipperButton>().Init(UserSettings.I.GetVibration(), "ENABLED", "DISABLED", "VIBRATION");
        FlipperPostResults.GetComponent<FlipperButton>().EventValueChanged += OnVibrationValueChanged;

        SpheroConnectScreen.EventGoBack += OnExitSpheroConnectScreen;

        UpdateSpheroButton();
        ButtonSphero.GetComponent<SimpleButton>().ButtonUpEvent += OnClickSphero;
    }

    void UpdateSpheroButton() {

        if (BuildSettings.Current.SpheroEnabled) {
            if (SolmeLioInput.UseSphero) {
                ButtonSphero.GetComponentInChildren<SimpleText>().SetStringID("DISCONNECT SPHERO");
            }
            else {
                ButtonSphero.GetComponentInChildren<SimpleText>().SetStringID("CONNECT SPHERO");
            }
        }
        else {
            // When the feature is off, the calibrate button takes the hidden button's slot.
            BtnCalibrateControls.transform.position = ButtonSphero.transform.position;
            ButtonSphero.SetActive(false);
        }
    }

    void OnClickSphero(SimpleButton source) {
        if (SolmeLioInput.UseSphero) {
            SpheroAccelerometer.Instance.Disconnect();
            UpdateSpheroButton();
        }
        else {

            if (IsInMainMenu) SolmeLioMetrics.StartScreen(SolmeLioMetrics.Screens.MainMenu_Sphero);
            else SolmeLioMetrics.StartScreen(SolmeLioMetrics.Screens.Pause_Sphero);

            // Swaps panels: this one is hidden while the connect screen searches, and
            // OnExitSpheroConnectScreen swaps them back.
            gameObject.SetActive(false);
            SpheroConnectScreen.gameObject.SetActive(true);
            SpheroConnectScreen.Search(true);
        }
    }

    void OnExitSpheroConnectScreen() {
        SpheroConnectScreen.gameObject.SetActive(false);
        gameObject.SetActive(true);

        UpdateSpheroButton();

        
    }

    protected virtual void OnEnable() {
        // The first enable happens when the panel first becomes active, before Start runs.
        // Skipping it means the label refresh and metric run only on later re-openings.
        if (isFirstTime) {
            isFirstTime = false;
            return;
        }

        UpdateSpheroButton();

        if (IsInMainMenu) SolmeLioMetrics.StartScreen(SolmeLioMetrics.Screens.MainMenu_Options);
        else SolmeLioMetrics.StartScreen(SolmeLioMetrics.Screens.Pause_Options);
    }

    public void SetEnabled(bool on) {
        _isEnabled = on;
        // Toggles every child button, including those of nested objects, while _isEnabled gates
        // the key check in Update.
        foreach (SimpleButton b in GetComponentsInChildren<SimpleButton>()) {
            b.enabled = on;
        }


        if (IsInMainMenu) SolmeLioMetrics.StartScreen(SolmeLioMetrics.Screens.MainMenu_Options);
        else SolmeLioMetrics.StartScreen(SolmeLioMetrics.Screens.Pause_Options);
    
        UpdateSpheroButton();
    }

    // Update is called once per frame
    public virtual void Update() {
        if (_isEnabled) {
            if (Input.GetKeyUp(KeyCode.Menu) || Input.GetKeyUp(KeyCode.Escape)) {
                if (EventGoBack != null) EventGoBack();
            }
        }
    }

    private void OnMusicValueChanged(bool value) {
        EVDAFEN.Audio.IsMusicMuted = !value;
        SolmeLioMetrics.MuteMusic(EVDAFEN.Audio.IsMusicMuted);
    }

    private void OnSoundValueChanged(bool value) {
        EVDAFEN.Audio.IsSoundEffectsMuted = !value;
        SolmeLioMetrics.MuteSound(EVDAFEN.Audio.IsSoundEffectsMuted);
    }

    private void OnPostResultValueChanged(bool value) {
        UserSettings.I.SetPostResults(value);
    }

    private void OnVibrationValueChanged(bool value) {
        UserSettings.I.SetVibration(value);
    }
}
