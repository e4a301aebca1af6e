/*
 * A level-complete section that keeps its value hidden until the base class sets startTime. It
 * then shows, once, lives lost if any, otherwise shields lost, otherwise a no-shield-lost message.
 * Like the final section, it drops the star delay from its timing.
 */
using UnityEngine;

public class LevelCompletePlayerSection : LevelCompleteSection {
  private bool done;
  
  public override void Start() {
    base.Start();
    Title.GetComponent<SimpleText>().SetStringID("PLAYER");
    Value.SetActive(false);

    animationDuration -= starAnimationBeginTime;
    starAnimationBeginTime = 0;
  }
  
  public override void Update() {
    base.Update();
    
    if(startTime == 0 || done) return;
    
    Value.SetActive(true);
    // The renderer is switched on too, so the text shows once the object becomes active.
    Value.renderer.enabled = true;
    Value.GetComponent<SimpleText>().SetText(GetResultText());
    
    done = true;
  }
  
  private string GetResultText() {
    // Lost lives take precedence over lost shields, and a count of exactly one uses the singular
    // string.
    if(LevelCompleteScreen.Result.PlayerLivesLost > 0) {
      if(LevelCompleteScreen.Result.PlayerLivesLost == 1) {
        return Language.Get("%d LIFE LOST", 1);
      } else {
        return Language.Get("%d LIVES LOST", LevelCompleteScreen.Result.PlayerLivesLost);
      }
    } else if(LevelCompleteScreen.Result.PlayerLostShields > 0) {
      if(LevelCompleteScreen.Result.PlayerLostShields == 1) {
        return Language.Get("%d SHIELD LOST", 1);
      } else {
        return Language.Get("%d SHIELDS LOST", LevelCompleteScreen.Result.PlayerLostShields);
      }
    }
    else {
      return Language.Get("NO SHIELD LOST");
    }
  }
}
