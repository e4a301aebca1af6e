/*
 * A level-complete section that counts collected orbs up from zero over TickDuration seconds after
 * startTime, shown as a two-digit count over the level's orb total.
 */
using UnityEngine;

public class LevelCompleteOrbsSection : LevelCompleteSection {
  private bool done;
  
  public override void Start() {
    base.Start();
    Title.GetComponent<SimpleText>().SetStringID("ORBS COLLECTED");
  }
  
  public override void Update() {
    base.Update();
    
    if(startTime == 0 || done) return;
    
    float t = Time.time - startTime;
    float p = Mathf.Min(1, t / TickDuration);
    
    // Rounding up means that with 7 of 10 orbs at the halfway point it shows 04/10.
    int value = Mathf.CeilToInt(LevelCompleteScreen.Result.OrbsCollected * p);
    Value.GetComponent<SimpleText>().SetText(value.ToString("D2") + "/" + LevelCompleteScreen.Result.OrbsOnLevel);
    
    // Updates stop once p is clamped to 1.
    if(p == 1) done = true;
  }
}
