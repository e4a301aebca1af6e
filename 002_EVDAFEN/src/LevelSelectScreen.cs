/*
 * Runs the level-select scene with one LevelCircle per level pack. Start restores the saved pack
 * and each pack's last selected level, then shows the matching circle. While the mouse is held,
 * taps are raycast against colliders whose names hold a level number, and only levels up to the
 * pack's max selectable level are chosen. Starting, going back and Escape/Menu all use a coroutine
 * that fades out before loading a scene. A remove-ads purchase disables the controls until the
 * store reports success or failure.
 */
using System.Collections;
using UnityEngine;

public class LevelSelectScreen : MonoBehaviour {
    /// <summary>
    /// Another scene can set this flag to open on the extended pack. Start clears it after one use,
    /// so later visits use the saved pack.
    /// </summary>
    static public bool ForceExtendedPack = false;

    public GameObject btnStart;
    public GameObject btnBack;
    public GameObject btnCheat;
    public FlipperButton LevelPackFlipper;
    public GameObject btnRemoveAds;
    public GameObject title;

    public UnlockAllEffect UnlockEffect;
    public Camera viewCamera;
    private CameraFade fade;

    public LevelCircle levelCircle;
    public LevelCircle levelCircleExtended;
    private LevelCircle currentLevelCircle;

    private int _maxSelectableLevelAtStart;
    private LevelPack CurrentLevelPack;

    private bool _isEnabled = true;

    private void OnDisable() {
        fade = null;
    }

    void Awake() {
        // Both circles are activated so each can take its saved selection in Start.
        // ChangeLevelPack then snaps the unused circle out.
        levelCircle.gameObject.SetActive(true);
        levelCircleExtended.gameObject.SetActive(true);
    }

    // Use this for initialization
    void Start() {
        Time.timeScale = 1f;

        CurrentLevelPack = UserSettings.I.GetCurrentPack();

        if (ForceExtendedPack) {
            ForceExtendedPack = false;
            CurrentLevelPack = LevelPack.Extended;
        }

        // The flipper's true value means Original, which matches how OnLevelPackChanged maps it.
        LevelPackFlipper.Init(CurrentLevelPack == LevelPack.Original, "ORIGINAL", "EXTENDED", string.Empty);
        LevelPackFlipper.EventValueChanged += OnLevelPackChanged;

        fade = gameObject.AddComponent<CameraFade>();
        fade.FadeIn();

        title.GetComponentInChildren<SimpleText>().SetStringID("SELECT LEVEL");
        btnStart.GetComponentInChildren<SimpleText>().SetStringID("START LEVEL");
        btnStart.GetComponentInChildren<SimpleButton>().ButtonUpEvent += onStartLevel;
        btnBack.GetComponentInChildren<SimpleButton>().ButtonUpEvent += onMainMenu;
        btnRemoveAds.GetComponentInChildren<SimpleButton>().ButtonUpEvent += onRemoveAds;

        Destroy(btnCheat);

        _maxSelectableLevelAtStart = UserSettings.I.GetMaxSelectableLevel(CurrentLevelPack);
        Debug.Log("MaxLevel: " + _maxSelectableLevelAtStart + " lastLevel: " + UserSettings.I.GetLastSelectedLevel(LevelPack.Original) + ":" + UserSettings.I.GetLastSelectedLevel(LevelPack.Extended));

        UpdateRemoveAds();

        // Each circle gets its saved level first. Passing true for pSnapIn then places the circles
        // without animating.
        levelCircle.SelectLevel(UserSettings.I.GetLastSelectedLevel(LevelPack.Original));
        levelCircleExtended.SelectLevel(UserSettings.I.GetLastSelectedLevel(LevelPack.Extended));
        ChangeLevelPack(CurrentLevelPack, true, true);

        SolmeLioMetrics.StartScreen(SolmeLioMetrics.Screens.LevelSelect);

        // When extended levels are off, the flipper is hidden, and ChangeLevelPack also forces the
        // Original pack.
        if (!BuildSettings.Current.ExtendedLevelsEnabled) {
            LevelPackFlipper.gameObject.SetActive(false);
        }
    }

    private void OnLevelPackChanged(bool value) {
        if (value) {
            // The flipper's last tap side sets which way the circles slide.
            ChangeLevelPack(LevelPack.Original, LevelPackFlipper.LastTapWasLeft);
        } else {
            ChangeLevelPack(LevelPack.Extended, LevelPackFlipper.LastTapWasLeft);
        }
    }

    private void ChangeLevelPack(LevelPack pNewPack, bool pAnimateFromLeft, bool pSnapIn = false) {
        CurrentLevelPack = pNewPack;
        // The build setting overrides the requested pack, and it is the overridden pack that gets
        // saved.
        if (!BuildSettings.Current.ExtendedLevelsEnabled) {
            CurrentLevelPack = LevelPack.Original;
        }
        UserSettings.I.SetCurrentPack(CurrentLevelPack);

        if (CurrentLevelPack == LevelPack.Original) {
            currentLevelCircle = levelCircle;
            if (pSnapIn) {
                levelCircle.SnapIn();
                levelCircleExtended.SnapOut();
            } else {
                levelCircle.AnimateIn(pAnimateFromLeft);
                levelCircleExtended.AnimateOut(pAnimateFromLeft);
            }
            levelCircle.SelectLevel(levelCircle.selectedLevel);
        } else {
            currentLevelCircle = levelCircleExtended;
            if (pSnapIn) {
                levelCircle.SnapOut();
                levelCircleExtended.SnapIn();
            } else {
                levelCircle.AnimateOut(pAnimateFromLeft);
                levelCircleExtended.AnimateIn(pAnimateFromLeft);
            }
            levelCircleExtended.SelectLevel(levelCircleExtended.selectedLevel);
        }
    }

    private void UpdateRemoveAds() {
        // Hidden when the purchase has already been made or the store is not ready.
        if (SolmeLioStore.HasRemovedAds() || !SolmeLioStore.IsReadyForPurchase) {
            btnRemoveAds.SetActive(false);
        } else {
            btnRemoveAds.SetActive(true);
        }
    }

    // Update is called once per frame
    void Update() {
        // Back keys are ignored while the controls are disabled during a purchase.
        if (_isEnabled) {
            if (Input.GetKeyUp(KeyCode.Menu) || Input.GetKeyUp(KeyCode.Escape)) {
                MainMenu();
            }
        }
        // While the button is held, a ray is cast every frame, so the selection follows a dragging
        // finger.
        if (!Input.GetMouseButton(0)) {
            return;
        }
        Ray ray = viewCamera.ScreenPointToRay(Input.mousePosition);
        RaycastHit hit;
        if (Physics.Raycast(ray, out hit, 100000000)) {
            // A collider named "Collider12" gives "12", which is level 12. Names that don't parse
            // are ignored, as are levels above the pack's current max selectable level.
            string levelString = hit.collider.gameObject.name.Replace("Collider", string.Empty);
            int level = -1;
            if (int.TryParse(levelString, out level)) {
                if (level > UserSettings.I.GetMaxSelectableLevel(CurrentLevelPack)) {
                    return;
                }
                if (currentLevelCircle.selectedLevel != level) {
                    currentLevelCircle.SelectLevel(level);
                }
            }
        }
    }

    private void SetEnabled(bool on) {
        // This gates only the buttons and back keys. Tap selection in Update still works while
        // disabled.
        _isEnabled = on;

        btnStart.GetComponentInChildren<SimpleButton>().enabled = on;
        btnBack.GetComponentInChildren<SimpleButton>().enabled = on;
        btnRemoveAds.GetComponentInChildren<SimpleButton>().enabled = on;
        if (on) {
            // When turning the screen back on, the remove-ads button is also re-evaluated.
            UpdateRemoveAds();
        }
    }

    private IEnumerator LoadLevel(string levelName) {
        fade.FadeOut();
        // The scene loads half a second after the fade-out starts.
        yield return new WaitForSeconds(0.5f);
        Application.LoadLevel(levelName);
    }

    private void onStartLevel(SimpleButton source) {
        // The screen is kept awake from here on. The level number is passed to the loading scene
        // through a static field, and the run is marked as a fresh start rather than a restart.
        SleepTimeoutManager.NeverSleep();
        LoadLevelScreen.LevelToLoad = currentLevelCircle.selectedLevel;
        World.IsRestart = false;
        StartCoroutine(LoadLevel("LoadLevel"));
    }

    private void onMainMenu(SimpleButton source) {
        MainMenu();
    }

    private void MainMenu() {
        StartCoroutine(LoadLevel("MainMenu"));
    }

    private void onCheat(SimpleButton source) {
        LoadLevelScreen.LevelToLoad = 11;
        StartCoroutine(LoadLevel("LoadLevel"));
    }

    private void onRemoveAds(SimpleButton source) {
        if (SolmeLioStore.HasRemovedAds()) {
            Debug.Log("Already HasRemovedAds");
            return;
        }
        SetEnabled(false);
        // These handlers exist only for this attempt. CleanupTryPurchase removes both on either
        // outcome.
        SolmeLioStore.Instance.onPurchaseFailed += HandleSolmeLioStoreInstanceonPurchaseFailed;
        SolmeLioStore.Instance.onPurchaseFinished += HandleSolmeLioStoreInstanceonPurchaseFinished;
        SolmeLioStore.Instance.TryPurchaseRemoveAds();
    }

    private void HandleSolmeLioStoreInstanceonPurchaseFinished(string pId) {
        SolmeLioMetrics.BoughtIAP("solmelio.ep2.removeads");
        CleanupTryPurchase();
        Debug.Log("HandleSolmeLioStoreInstanceonPurchaseFinished " + pId);
    }

    private void HandleSolmeLioStoreInstanceonPurchaseFailed(bool pCanceled, string pId, string pMessage) {
        if (pCanceled) {
            SolmeLioMetrics.BoughtIAPCancelled("solmelio.ep2.removeads");
        } else {
            SolmeLioMetrics.BoughtIAPFailed("solmelio.ep2.removeads", pMessage);
        }
        CleanupTryPurchase();
        Debug.Log("HandleSolmeLioStoreInstanceonPurchaseFailed " + pCanceled + ", " + pId + ", " + pMessage);
    }

    private void CleanupTryPurchase() {
        SolmeLioStore.Instance.onPurchaseFailed -= HandleSolmeLioStoreInstanceonPurchaseFailed;
        SolmeLioStore.Instance.onPurchaseFinished -= HandleSolmeLioStoreInstanceonPurchaseFinished;
        // The purchase state is checked again after each outcome. On success, the controls stay
        // disabled until the unlock effect finishes. Otherwise they are re-enabled at once.
        if (SolmeLioStore.HasRemovedAds()) {
            Invoke("ShowUnlockEffect", 0.1f);
        } else {
            SetEnabled(true);
        }
    }

    private void ShowUnlockEffect() {
        // The effect is placed at this screen's position. After its UnlockDelay, the current
        // circle is refreshed and the controls come back.
        UnlockAllEffect unlockEffect = (UnlockAllEffect)Instantiate(UnlockEffect);
        unlockEffect.transform.position = transform.position;
        Invoke("UpdateLevelCircle", unlockEffect.UnlockDelay);
    }

    private void UpdateLevelCircle() {
        currentLevelCircle.SelectLevel(currentLevelCircle.selectedLevel);
        SetEnabled(true);
    }
}
