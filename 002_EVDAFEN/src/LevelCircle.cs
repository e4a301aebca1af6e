/*
 * Drives one pack's circular level-select graphic. Init runs once, from Start or the first
 * SelectLevel. It maps each level in the pack's range to its "Selected<n>" highlight child and
 * sets each "Star<n>" sprite from the stored star score. SelectLevel hides levels past the
 * selectable maximum, moves the highlight to the clamped level and shows its name. SnapIn,
 * SnapOut, AnimateIn and AnimateOut slide the whole circle sideways by animationDistance; for the
 * two animations, Update evaluates InCurve over a quarter second of real time.
 */
using UnityEngine;
using System.Collections.Generic;

public class LevelCircle : MonoBehaviour
{
  public GameObject levelMap;
  public GameObject levelName;

  private bool _inited = false;
  private Dictionary<int, LevelSelectGfx> selected = new Dictionary<int, LevelSelectGfx>();
  public int selectedLevel = 1;
  public LevelPack Pack;
  private int maxLevel;
  
  private Vector3 originalPosition;
  private float animationStart = 0;
  private Vector3 animationStartPosition;
  private float animationDistance = 400.0f;
  private float animationDirection = 0;
  public AnimationCurve InCurve;
  
  void OnDestroy() {
    // The dictionary is dropped only with the circle, so SelectLevel still works after a disable.
    selected = null;
  }
  
  // Use this for initialization
  void Start () {
    Init();
  }
  
  void Init() {
    if (_inited)
      return;
    _inited = true;
    
    // Every slide position is measured from this point, captured once.
    originalPosition = transform.position;

    selected.Clear();
    
    selectedLevel = UserSettings.I.GetPackMinLevel(Pack);
    
    Transform stars = transform.FindChild("Stars");
    // Walks from the pack minimum up to the maximum inclusive; i holds the maximum and e the
    // current level.
    for(int i = UserSettings.I.GetPackMaxLevel(Pack), e = UserSettings.I.GetPackMinLevel(Pack); e <= i; e++) {
      LevelSelectGfx selectGfx = transform.FindChild("Selected" + e).GetComponent<LevelSelectGfx>();
      selected.Add(e, selectGfx);
      if(selectGfx != null) {
        selectGfx.SetState(false);
        // Level 32's highlight starts hidden, and SelectLevel shows it again only when 32 is
        // chosen.
        if (e == 32) {
          selectGfx.gameObject.SetActive(false);
        }
      }
      Transform star = stars.FindChild("Star" + e);
      if(star != null) {
        
        // Scores 1, 2 and 3 pick frames /0, /1 and /2, so an expert score of 2 gives
        // "SkillstarsExpert/1". Any other nonzero score keeps the bare name.
        int starScore = (int)UserSettings.I.GetLevelStar(e, UserSettings.I.expert);
        // astars will have a 0 for no star and need to be removed
        if(starScore == 0) {
          Destroy(star.gameObject);
        } else {
          string spriteName = "Skillstars";
          if (UserSettings.I.expert) {
            spriteName += "Expert";
          } else {
            spriteName += "";
          }
          switch(starScore) {
          case 1:
            spriteName += "/0";
            break;
          case 2:
            spriteName += "/1";
            break;
          case 3:
            spriteName += "/2";
            break;
          }
          tk2dBaseSprite sprite = star.gameObject.GetComponent<tk2dBaseSprite>();
          // Without a sprite component this level's star is left as it is and the loop moves on.
          if(sprite == null) continue;
          sprite.spriteId = sprite.GetSpriteIdByName(spriteName);
        }
      }
    }
    
    Debug.Log("SelectCount " + selected.Count + " " + Pack);
    
    if(Pack == LevelPack.Original) {
      // Only the Original pack has this background, shown once the maximum selectable level
      // reaches the pack maximum.
      transform.FindChild("Background20").gameObject.SetActive(UserSettings.I.GetMaxSelectableLevel(Pack) >= UserSettings.I.GetPackMaxLevel(Pack));
    }
  }
  
  public void SnapOut() {
    transform.position = originalPosition + new Vector3(animationDistance, 0, 0);
  }
  
  public void SnapIn() {
    transform.position = originalPosition;
  }
  
  public void AnimateIn(bool pFromLeft) {
    animationStart = Time.realtimeSinceStartup;
    animationDirection = pFromLeft ? 1 : -1;
    // With pFromLeft true the circle starts 400 units left of its origin and moves right by
    // InCurve's value times 400; with false it starts on the right and moves left.
    animationStartPosition = originalPosition + new Vector3(animationDistance * (pFromLeft ? -1 : 1), 0, 0);
  }
  
  public void AnimateOut(bool pFromLeft) {
    animationStart = Time.realtimeSinceStartup;
    animationDirection = pFromLeft ? 1 : -1;
    animationStartPosition = originalPosition;
  }
  
  // Update is called once per frame
  void Update () {
    // A direction of 0 means no animation is running.
    if(animationDirection == 0) return;

    // Time.realtimeSinceStartup ignores Time.timeScale; multiplying by 4 makes t reach 1 after
    // 0.25 seconds, which ends the animation.
    float t = (Time.realtimeSinceStartup - animationStart) * 4;
    float x = InCurve.Evaluate(t);
    transform.position = animationStartPosition + new Vector3(x * animationDistance * animationDirection, 0, 0);
    if(t >= 1) {
      animationDirection = 0;
    }
  }
  
  private void SetMaxLevel(int level, LevelPack pack) {
    var userSettings = UserSettings.I;
    int minLevel = userSettings.GetPackMinLevel(pack);
    int maxLevel = userSettings.GetPackMaxLevel(pack);
    // For the Extended pack the last level is left out of the loop, so this call does not change
    // that level's visibility.
    if (pack == LevelPack.Extended) {
      maxLevel = maxLevel - 1;
    }
    int maxSelectableLevel = userSettings.GetMaxSelectableLevel(pack);
    for(int i = minLevel; i <= maxLevel; i++) {
      selected[i].gameObject.SetActive(i <= maxSelectableLevel);
    }
  }
  
  private int Clamp(int v, int min, int max) {
    if(v < min) return min;
    else if(v > max) return max;
    else return v;
  }
  
  public void SelectLevel(int pLevel) {
    Debug.Log(Pack + " Select: " + pLevel);
    Init();
    int maxLevel = UserSettings.I.GetPackMaxLevel(Pack);
    int minLevel = UserSettings.I.GetPackMinLevel(Pack);
    SetMaxLevel(UserSettings.I.GetMaxSelectableLevel(Pack), Pack);
    // The old highlight is cleared before the new level is clamped into the pack range.
    selected[selectedLevel].SetState(false);
    // The clamped level picks both the highlight and the name text.
    selectedLevel = Clamp(pLevel, minLevel, maxLevel);
    selected[selectedLevel].SetState(true);
    levelName.GetComponent<SimpleText>().SetText(LoadLevelScreen.GetLevelName(selectedLevel));

    // Level 32 hides every child of the circle, then re-enables only its own highlight.
    if(selectedLevel == 32) {
      for (int i = 0; i < transform.childCount; i++) {
        transform.GetChild(i).gameObject.SetActive(false);
      }
      selected[selectedLevel].gameObject.SetActive(true);
    }
  }
}
