/*
 * Shows the end-of-level summary. On wake it grades the static Result into three sub-stars for
 * orbs, time and lives, and takes the lowest as the level star. It saves the best time and star to
 * user settings, then plays four sections one after another. The camera fade-in finishing starts
 * section 0, each section's completion event starts the next, and the last section calls OnDone.
 * OnDone shows Continue, or first fades to a separate star screen and back. Holding the mouse
 * button before the sequence ends forces every section to finish. Continue saves the player name,
 * fades out and passes Result on to the next scene.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

/**
 * A summary of whether you got the stars or not.
 */
public class LevelCompleteScreen : MonoBehaviour {
    /// <summary>
    /// Read by the time section when it starts. CalculateScore sets it from the saved best time, or
    /// to this run's time when the saved value is 0. It stays NaN until Awake runs.
    /// </summary>
    static public float PreviousBestCompletionTime = float.NaN;
    /// <summary>
    /// Expected to be filled in before this scene loads. It is graded and stored in Awake and
    /// handed to PostCompleteScreen on Continue.
    /// </summary>
    static public LevelCompleteResult Result;

    public GameObject PlayerGroup;
    public GameObject TimeGroup;
    public GameObject ResultGroup;
    public GameObject NameInput;
    public GameObject OrbsGroup;
    public GameObject ContinueButton;
    public GameObject GfxSuperStarScreen;

    /// <summary>
    /// These stay Unset until CalculateScore runs in Awake. Setup copies them into the sections
    /// afterwards, so grading must come first.
    /// </summary>
    private StarValue StarOrb = StarValue.Unset;
    private StarValue StarTime = StarValue.Unset;
    private StarValue StarLife = StarValue.Unset;

    public GameObject CameraObject;
    private CameraFade fade;

    private string userName;
    private TouchScreenKeyboard keyboard;
    private LevelCompleteSection[] sections;
    private Alert _alertScreen;
    /// <summary>
    /// Starts at -1 because OnNextSection increments before it indexes, so the first call starts
    /// section 0.
    /// </summary>
    private int currentSection = -1;
    /// <summary>
    /// Set by OnDone. It stops the mouse-hold shortcut in Update from forcing completion again on
    /// later frames.
    /// </summary>
    private bool _done;
    /// <summary>
    /// True only when this run's star is higher than the stored one. Together with the all-gold
    /// check, it decides whether the star screen is shown.
    /// </summary>
    private bool _gotBetterStarThenLast;
    /// <summary>
    /// While the touch keyboard is up, the screen is raised 100 units from this position. It is
    /// restored here once typing is done.
    /// </summary>
    private Vector3 OriginalPosition;

    public AudioClip SfxTick;
    public AudioClip SfxStar;
    public AudioClip SfxStarBig;



    /// <summary>
    /// Par times per level, in the same units as CompletionTime, where level N is at index N-1.
    /// GetLevelParTime adds 1 to each entry, so an entry of 0 yields a par of 1.
    /// </summary>
    static private int[] parNormal = new int[] {
        135,        //1
        165,        //2
        175,        //3
        180,        //4
        210,        //5
        200,        //6
        90,         //7
        140,        //8
        160,        //9
        170,        //10
        200,        //11
        200,        //12
        90,         //13
        190,        //14
        190,        //15
        190,        //16
        225,        //17
        210,        //18
        420,        //19
        0,          //20 Boss1
        100,        //21
        80,         //22
        175,        //23
        50,         //24
        100,        //25
        110,        //26
        175,        //27
        50,         //28
        180,        //29
        130,        //30
        175,        //31
        0,          //32 Boss2
    };

    /// <summary>
    /// Expert-mode par table with the same indexing. It matches the normal table through level 21
    /// and differs in some later entries.
    /// </summary>
    static private int[] parExpert = new int[] {
        135,        //1
        165,        //2
        175,        //3
        180,        //4
        210,        //5
        200,        //6
        90,         //7
        140,        //8
        160,        //9
        170,        //10
        200,        //11
        200,        //12
        90,         //13
        190,        //14
        190,        //15
        190,        //16
        225,        //17
        210,        //18
        420,        //19
        0,          //20 Boss1
        100,        //21
        85,         //22
        150,        //23
        38,         //24
        112,        //25
        110,        //26
        230,        //27
        38,         //28
        180,        //29
        140,        //30
        180,        //31
        0,          //32 Boss2
    };

    // Use this for initialization
    void Awake() {
        // Invoke delays and the fades run on scaled time, so the scale is reset to 1 in case a
        // previous scene left it changed.
        Time.timeScale = 1f;

        OriginalPosition = transform.position;
        SleepTimeoutManager.AllowSleepIn(60);
        // The fade lives on the camera object, not on this GameObject, so it keeps running when
        // this screen is deactivated for the star screen. Its first completion starts the section
        // sequence.
        fade = CameraObject.AddComponent<CameraFade>();
        fade.FadeIn();
        fade.FadeComplete += OnFadeInComplete;

        // A LevelNum of 0 is treated as no result, and a sample level-1 result is filled in so the
        // screen can still run. The Star set here is overwritten by CalculateScore.
        if (Result.LevelNum == 0) {
            Result.LevelNum = 1;
            Result.CompletionTime = 84.24f; // kind of gold
            Result.Star = StarValue.Gold;
            Result.Expert = false;
        }

        // Must run before Setup, which copies the computed sub-stars into the sections.
        CalculateScore();

        SolmeLioMetrics.StartLevelScreen(SolmeLioMetrics.LevelScreens.LevelComplete_, Result.LevelNum);
        Setup();
    }

    private void Setup() {
        userName = UserSettings.I.GetUserName();
        // The index order is the play order: orbs, lives, time, then the overall result.
        sections = new LevelCompleteSection[4];

        sections[0] = OrbsGroup.GetComponent<LevelCompleteSection>();
        sections[0].StarResult = StarOrb;
        sections[1] = PlayerGroup.GetComponent<LevelCompleteSection>();
        sections[1].StarResult = StarLife;
        sections[2] = TimeGroup.GetComponent<LevelCompleteSection>();
        sections[2].StarResult = StarTime;
        sections[3] = ResultGroup.GetComponent<LevelCompleteSection>();
        sections[3].StarResult = Result.Star;

        // The first three sections chain to the next one, and the result section ends the
        // sequence.
        sections[0].EventComplete += OnNextSection;
        sections[1].EventComplete += OnNextSection;
        sections[2].EventComplete += OnNextSection;
        sections[3].EventComplete += OnDone;

        sections[0].EventStar += OnPlayStarSound;
        sections[1].EventStar += OnPlayStarSound;
        sections[2].EventStar += OnPlayStarSound;
        sections[3].EventStar += OnPlayStarSound;

        // Only the orbs and time sections play the tick loop.
        sections[0].EventStartTick += OnStartTick;
        sections[2].EventStartTick += OnStartTick;

        NameInput.GetComponentInChildren<SimpleText>().SetText(userName);
        NameInput.GetComponent<SimpleButton>().ButtonUpEvent += OnChangeName;
        
        ContinueButton.GetComponentInChildren<SimpleText>().SetStringID("CONTINUE");
        ContinueButton.GetComponent<SimpleButton>().ButtonUpEvent += OnContinue;

        _alertScreen = GetComponentInChildren<Alert>();

        // Continue, the alert and the star screen stay hidden until OnDone or the return from the
        // star screen.
        SetEnabled();
    }

    private void SetEnabled() {
        ContinueButton.SetActive(false);
        _alertScreen.gameObject.SetActive(false);
        GfxSuperStarScreen.SetActive(false);
    }

    private void OnPlayStarSound(bool big) {
        // The key includes a random number, so each star sound is played under a different key.
        EVDAFEN.Audio.Play("star" + Random.value, big ? SfxStarBig : SfxStar);
    }

    private void OnDisable() {
        // Any exception while unsubscribing, such as sections being null, is swallowed so that
        // disabling always clears the array.
        try {
            sections[0].EventComplete -= OnNextSection;
            sections[1].EventComplete -= OnNextSection;
            sections[2].EventComplete -= OnNextSection;
            sections[3].EventComplete -= OnDone;
            sections[0].EventStar -= OnPlayStarSound;
            sections[1].EventStar -= OnPlayStarSound;
            sections[2].EventStar -= OnPlayStarSound;
            sections[3].EventStar -= OnPlayStarSound;
            sections[0].EventStartTick -= OnStartTick;
            sections[2].EventStartTick -= OnStartTick;
        } catch (Exception) {
            
        }
        sections = null;
    }

    private void OnStartTick() {
        EVDAFEN.Audio.PlayLoop("Tick", SfxTick);
        // The loop stops after TickDuration, the same span over which the time section counts up
        // its value.
        Invoke("OnStopTick", LevelCompleteSection.TickDuration);
    }

    private void OnStopTick() {
        EVDAFEN.Audio.Stop("Tick", 0.1f);
    }

    private void OnFadeInComplete() {
        // Unsubscribing here keeps the later star-screen fades from starting sections again.
        fade.FadeComplete -= OnFadeInComplete;
        OnNextSection();
    }

    private void OnNextSection() {
        // The fade-in calls this once and the first three sections call it once each, so the index
        // ends at 3, the result section.
        currentSection++;
        sections[currentSection].StartAnimation();
    }

    private void OnDone() {
        _done = true;
        // Stops the tick loop in case a forced finish cut the sequence short.
        OnStopTick();

        // The star screen appears only when this run improved the stored star and the settings
        // report all gold for the range given as 1 to 19. Otherwise Continue appears at once.
        if (_gotBetterStarThenLast && UserSettings.I.GetIsAllGold(1, 19, Result.Expert)) {
            Invoke("ShowSuperStar", 1f);
        } else {
            ContinueButton.SetActive(true);
        }
    }

    private void ShowSuperStar() {
        // After the fade-out, OnFadeInSuperStar swaps this screen for the star screen and fades
        // back in.
        fade.FadeOut();
        fade.FadeComplete += OnFadeInSuperStar;
    }

    private void OnFadeInSuperStar() {
        // Deactivating this object runs OnDisable, which drops the sections array. _done is
        // already true, so Update never indexes the array again.
        gameObject.SetActive(false);
        GfxSuperStarScreen.SetActive(true);
        GfxSuperStarScreen.GetComponent<SuperStarScreen>().ScreenClosed += OnSuperStarClose;
        fade.FadeComplete -= OnFadeInSuperStar;
        fade.FadeIn();
    }

    private void OnSuperStarClose() {
        fade.FadeComplete += OnFadeOutSuperStar;
        fade.FadeOut();
    }

    /// <summary>
    /// Returning from the star screen re-enables this screen. SetEnabled hides the star graphic
    /// again before Continue is shown.
    /// </summary>
    private void OnFadeOutSuperStar() {
        fade.FadeComplete -= OnFadeOutSuperStar;
        fade.FadeIn();
        gameObject.SetActive(true);
        SetEnabled();
        ContinueButton.SetActive(true);
    }

    /// <summary>
    /// Orb star example with 20 orbs: 20 collected is Gold, 15 is Silver because 15 &gt;= 20 - 5,
    /// and 14 is Bronze.
    /// </summary>
    private void CalculateScore() {
        StarOrb = StarValue.Bronze;
        if (Result.OrbsCollected >= Result.OrbsOnLevel - 5) {
            StarOrb = StarValue.Silver;
        }
        if (Result.OrbsCollected == Result.OrbsOnLevel) {
            StarOrb = StarValue.Gold;
        }
        // Time example for normal level 1: par is 135 + 1 = 136. A time of 136 or less is Gold,
        // under 156 is Silver, and anything else is Bronze.
        int par = GetLevelParTime(Result.LevelNum, Result.Expert);
        StarTime = StarValue.Bronze;
        if (Result.CompletionTime < par + 20) {
            StarTime = StarValue.Silver;
        }
        if (Result.CompletionTime <= par) {
            StarTime = StarValue.Gold;
        }
        // Losing any life gives Bronze. Losing only shields gives Silver, and losing neither gives
        // Gold.
        if (Result.PlayerLivesLost > 0) {
            StarLife = StarValue.Bronze;
        } else if (Result.PlayerLostShields > 0) {
            StarLife = StarValue.Silver;
        } else {
            StarLife = StarValue.Gold;
        }

        // The overall star is the smallest enum value of the three. For example, Gold orbs, Silver
        // time and Gold life give Silver.
        Result.Star = StarOrb;
        if (StarTime < Result.Star) {
            Result.Star = StarTime;
        }
        if (StarLife < Result.Star) {
            Result.Star = StarLife;
        }

        // A stored best of 0 means the level was never completed. The first completion is
        // reported, and this run's time is used so the check below stores it.
        PreviousBestCompletionTime = UserSettings.I.GetBestTime(Result.LevelNum, Result.Expert);
        if (PreviousBestCompletionTime == 0) {
            SolmeLioMetrics.LevelCompletedFirstTime(Result.LevelNum);
            PreviousBestCompletionTime = Result.CompletionTime;
        }
        // Uses >=, so a time equal to the best is also written.
        if (PreviousBestCompletionTime >= Result.CompletionTime) {
            UserSettings.I.SetBestTime(Result.CompletionTime, Result.LevelNum, Result.Expert);
        }

        // Stored stars are the enum value plus one. A new value is written and flagged only when
        // it is higher than the stored one.
        int currentStar = UserSettings.I.GetLevelStar(Result.LevelNum, Result.Expert);
        if (currentStar < (int)Result.Star + 1) {
            _gotBetterStarThenLast = true;
            UserSettings.I.SetLevelStar(Result.LevelNum, (int)Result.Star + 1, Result.Expert);
            SolmeLioMetrics.NewHighscore(Result.LevelNum, Result.Star);
        }
        // The level is marked completed on every visit, whatever the grade.
        UserSettings.I.SetCompletedLevel(Result.LevelNum, Result.Expert);
    }

    /// <summary>
    /// Level N reads index N-1 and adds 1. A level beyond the table, such as 33, returns a flat
    /// 150.
    /// </summary>
    public static int GetLevelParTime(int level, bool pExpert) {
        if (pExpert) {
            if (parExpert.Length < level) {
                return 150;
            }
            return parExpert[level - 1] + 1;
        } else {
            if (parNormal.Length < level) {
                return 150;
            }
            return parNormal[level - 1] + 1;
        }
    }

    // Update is called once per frame
    private void Update() {
        // While the keyboard is open, its text is mirrored into the name label each frame. When
        // typing is done, the name is saved, the screen position is restored and the keyboard is
        // released.
        if (keyboard != null) {
            userName = keyboard.text;
            if (keyboard.done) {
                SaveUserName();
                transform.position = OriginalPosition;
                keyboard = null;
            }
            NameInput.GetComponentInChildren<SimpleText>().SetText(userName);
        }

        // Holding the mouse button before the sequence ends finishes all four sections at once. It
        // then calls OnDone a single time, because OnDone sets _done.
        if (Input.GetMouseButton(0) && !_done) {
            // Hack to prevent issues
            sections[0].SetComplete();
            sections[1].SetComplete();
            sections[2].SetComplete();
            sections[3].SetComplete();
            OnDone();
        }
    }

    private void SaveUserName() {
        // An empty name is replaced with the localized "Player" text before saving.
        if (string.IsNullOrEmpty(userName)) {
            userName = Language.Get("Player");
        }
        UserSettings.I.SetUserName(userName);
        
    }

    private void OnChangeName(SimpleButton button) {
        bool simulateKeyboardOnScreen = false;
        keyboard = TouchScreenKeyboard.Open(userName, TouchScreenKeyboardType.ASCIICapable);

        // The screen is moved up only when the keyboard reports a visible area.
        if (simulateKeyboardOnScreen || TouchScreenKeyboard.area.height > 0) {
            Debug.Log("TouchScreenKeyboard.area " + TouchScreenKeyboard.area);
            transform.position = OriginalPosition + new Vector3(0f, 100f, 0f);
        }
    }

    private void OnContinue(SimpleButton button) {
        // The name is saved before leaving. The scene change is delayed 0.6 s so the fade-out can
        // play first.
        SaveUserName();
        Invoke("OnGotoLevelCompleteLeaderboard", 0.6f);
        fade.FadeOut();
    }

    private void OnGotoLevelCompleteLeaderboard() {
        // The graded Result, including its computed Star, is handed to the next scene through a
        // static field.
        PostCompleteScreen.Result = Result;
        StubLoader.LoadLevel("PostComplete");
    }

}
