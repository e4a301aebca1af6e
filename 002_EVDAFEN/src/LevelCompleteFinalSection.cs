/*
 * A level-complete section titled with the leaderboard-name prompt, whose value is the localized
 * star earned, prefixed for expert mode. The value is written once, on the first frame after the
 * base class sets startTime.
 */
using UnityEngine;

public class LevelCompleteFinalSection : LevelCompleteSection {
  public GameObject ClickToChange;
  private bool done;
  
  public override void Start() {
    base.Start();
    Title.GetComponent<SimpleText>().SetStringID("LEADERBOARD NAME");
    ClickToChange.GetComponent<SimpleText>().SetStringID("(CLICK TO CHANGE)");

    // Removes the star delay from the base timing, so the star animation starts at once and the
    // total duration shrinks by the same amount.
    animationDuration -= starAnimationBeginTime;
    starAnimationBeginTime = 0;
  }
  
  public override void Update() {
    base.Update();
    
    if(startTime == 0 || done) return;
    
    Value.GetComponent<SimpleText>().SetText(GetResultText());
    
    done = true;
  }
  
  private string GetResultText() {
    string prefix = UserSettings.I.expert ? "EXPERT " : string.Empty;

    switch(StarResult) {
    case StarValue.Silver:
      return Language.Get(prefix + "SILVER STAR!");
    case StarValue.Gold:
      return Language.Get(prefix + "GOLD STAR!");
    // Any result other than Silver or Gold shows the bronze text.
    default:
      return Language.Get(prefix + "BRONZE STAR!");
    }
  }
}
