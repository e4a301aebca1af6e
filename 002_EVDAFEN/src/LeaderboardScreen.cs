/*
 * Drives the leaderboard menu screen. In Awake it switches the attached LeaderboardView to its
 * large layout. In Start it fades in, builds the level flipper and loads the local list for the
 * stored difficulty. Level flipper changes and the view's difficulty event both go through
 * FeedLeaderboardList, which keeps the last level and difficulty in fields, so a change to one
 * reloads the list with the other unchanged. The back button and Escape start one coroutine that
 * disables input, fades out and then loads the main menu.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;

public class LeaderboardScreen : MonoBehaviour {
  public GameObject GfxLeaderboardFlipper;
  public GameObject GfxLevelFlipper;
  public GameObject GfxTimePeriodFlipper;
  public GameObject GfxGoBackButton;
  public GameObject GfxLeaderboardView;

  private CameraFade fade;
  private int _levelIndex = 0;
  private bool _expert = false;
  private LeaderboardView _leaderboardView;
  
  private bool _isEnabled = true;

  private enum TimePeriod {
    AllTime = 0,
    ThisWeek = 1,
    Today = 2
  }

  /// <summary>
  /// Round-trips one entry through LeaderboardEntry.Serialize, the JSON encoder, the decoder and
  /// Deserialize, logging the JSON before and after so the two strings can be compared.
  /// </summary>
  private void TestSerialization() {
    LeaderboardEntryVO e = new LeaderboardEntryVO();
    e.name = "First!";
    e.time = 83.139f;
    e.expert = true;
    e.date = System.DateTime.Now;


    List<object> arr = new List<object>();
    arr.Add(LeaderboardEntry.Serialize(e));

    string json = SelvoroJSON.jsonEncode(arr);

    Debug.Log("json: " + json);
    Debug.Log("e: " + e);

    object result = SelvoroJSON.jsonDecode(json);
    // The decoder returns a plain object; only a list result is walked, and each element is cast
    // to a string-keyed dictionary before Deserialize.
    if (result is List<object>) {
      List<object> resdict = result as List<object>;

      foreach (object d in resdict) {
        Debug.Log("o=" + d);
        LeaderboardEntryVO er = LeaderboardEntry.Deserialize((Dictionary<string, object>)d);

        List<object> arr2 = new List<object>();
        arr2.Add(LeaderboardEntry.Serialize(er));

        string jsonr = SelvoroJSON.jsonEncode(arr2);

        Debug.Log("jsonr: " + jsonr);
      }
    } else {
      Debug.Log("result != List");
    }

  }

  void Awake() {
    // Set before any Start, since the view reads it in its own Start.
    _leaderboardView = GfxLeaderboardView.GetComponent<LeaderboardView>();
    _leaderboardView.SetUseLargeView();
  }

  void Start() {
    bool useExpert = UserSettings.I.expert;
      
    fade = gameObject.AddComponent<CameraFade>();
    fade.FadeIn();
    
    _leaderboardView.EventDifficultyChanged += FeedLeaderboardList;

    GfxGoBackButton.GetComponent<SimpleButton>().ButtonUpEvent += HandleButtonUpEvent;

    SolmeLioMetrics.StartScreen(SolmeLioMetrics.Screens.MainMenu_Leaderboard);
    
    GfxLeaderboardFlipper.SetActive(false);
    
    // Show level select flipper
    
    List<string> levelChoices = new List<string>();
    int levelCount = UserSettings.I.GetMaxLevel();

    // Without extended levels the count is the original pack's maximum minus one; if that maximum
    // is 32, the flipper lists LEVEL 1 to LEVEL 31.
    if (!BuildSettings.Current.ExtendedLevelsEnabled) {
      levelCount = UserSettings.I.GetPackMaxLevel(LevelPack.Original) - 1;
    }
    
    for(int i = 0; i < levelCount; i++) {
      // Labels are 1-based while the flipper reports a 0-based index, which FeedLeaderboardList
      // turns back into a level number.
      levelChoices.Add(Language.Get("LEVEL") + " " + (i + 1));
    }

    GfxLevelFlipper.GetComponent<FlipperButtonMultipleValues>().Init(0, levelChoices.ToArray(), "LEADERBOARD");
    GfxLevelFlipper.GetComponent<FlipperButtonMultipleValues>().EventValueChanged += LevelChanged;

    GfxTimePeriodFlipper.SetActive(false);
    
    // Also sets _expert, which stays false until this call. SetList runs the view's Init if the
    // view's Start has not run yet, so either Start order works.
    FeedLeaderboardList(useExpert);
  }

  void OnDestroy() {
    _leaderboardView.EventDifficultyChanged -= FeedLeaderboardList;
    _leaderboardView = null;
  }
  
  private void LevelChanged(int pLevelIndex) {
    _levelIndex = pLevelIndex;
    FeedLeaderboardList(_expert);
  }
  
  /// <summary>
  /// Stores the difficulty so later level changes reuse it, then builds a new LocalLeaderboard for
  /// each call; flipper index 0 requests level 1.
  /// </summary>
  private void FeedLeaderboardList(bool pExpert) {
    _expert = pExpert;
    LocalLeaderboard localLeaderboard = new LocalLeaderboard();
    var theList = localLeaderboard.GetList(_expert, _levelIndex + 1);
    _leaderboardView.SetList(theList, _expert);
  }
  
  private void HandleButtonUpEvent(SimpleButton source) {
    // Uses the same guard as Escape in Update.
    if(_isEnabled) {
      StartCoroutine(LoadLevel("MainMenu"));
    }
  }
  
  void Update() {
    // _isEnabled stops repeated Escape or back presses from starting a second fade and load.
    if(_isEnabled && Input.GetKeyUp(KeyCode.Escape)) {
      StartCoroutine(LoadLevel("MainMenu"));
    }
  }
  
  private IEnumerator LoadLevel(string levelName) {
    // Cleared first so input is ignored during the half-second fade.
    _isEnabled = false;
    fade.FadeOut();
    yield return new WaitForSeconds(0.5f);
    Application.LoadLevel(levelName);
  }
}
