/*
 * Shows a vertically scrolling list of leaderboard rows under two header toggles that choose
 * normal or expert. SetList reuses existing row objects, creates more from EntryPrefab when the
 * list grows and destroys surplus ones. Update turns a drag that began on this object's collider
 * into a content offset. After release it hands the motion to a ScrollPhysics instance, which
 * springs the content back into the allowed range. FixAspect, called once from Start, places the
 * view camera's viewport from the HUD camera's aspect ratio.
 */
using UnityEngine;
using System.Collections.Generic;

public class LeaderboardView : MonoBehaviour {
  private const float ViewHeight = 180;
  private const float FirstEntryPosition = 54;

  public GameObject GfxHeaderNormal;
  public GameObject GfxHeaderExpert;
  public GameObject GfxContent;
  
  public GameObject EntryPrefab;

  List<LeaderboardEntry> _entries;
  int _entryCount = 0;
  
  bool _expert = false;

  float _inputStartY = 0;
  float _contentYAtMouseDown = 0;
  bool _isMouseDown = false;
  Vector3 _contentOrigin;
  float _headerOriginY;
  Camera _viewCamera;
  
  ScrollPhysics _scroll;
  
  private bool _initialied = false;
  float origY = 0;
  
  public delegate void HandlerDelegate(bool value);
  public event HandlerDelegate EventDifficultyChanged;

  private bool _isUsingLargeView = false;
  float lastMouseDownY;

  // Use this for initialization
  void Start () {
    _viewCamera = transform.parent.gameObject.GetComponentInChildren<Camera>();

    FixAspect();

    Init(UserSettings.I.expert);
  }
  
  /// <summary>
  /// Runs only once, from Start or from the first SetList, whichever comes first.
  /// </summary>
  private void Init(bool pExpert) {
    if (_initialied)
        return;

    _initialied = true;
    _expert = pExpert;
    _scroll = new ScrollPhysics();
    _scroll.position = FirstEntryPosition;
    
    _contentOrigin = GfxContent.transform.localPosition;
    _contentOrigin.Scale(new Vector3(1, 0, 1));

    _headerOriginY = GfxHeaderNormal.transform.localPosition.y;

    GfxHeaderNormal.GetComponent<ToggleButton>().ButtonUpEvent += HandleButtonNormalUpEvent;
    GfxHeaderExpert.GetComponent<ToggleButton>().ButtonUpEvent += HandleButtonExpertUpEvent;
    
    UpdateToggles();
    
    _entries = new List<LeaderboardEntry>();
    var list = new List<LeaderboardEntryVO>();
    // An empty list is padded by SetList to four blank rows.
    SetList(list, _expert);
  }

  void OnDisable() {
  }
  
  private void UpdateToggles() {
    GfxHeaderNormal.GetComponent<ToggleButton>().SetToggle(!_expert);
    GfxHeaderExpert.GetComponent<ToggleButton>().SetToggle(_expert);
  }

  private void HandleButtonNormalUpEvent(ToggleButton source) {
    _expert = false;
    UpdateToggles();
    if (EventDifficultyChanged != null) {
      EventDifficultyChanged(_expert);
    }
  }

  private void HandleButtonExpertUpEvent(ToggleButton source) {
    _expert = true;
    UpdateToggles();
    if (EventDifficultyChanged != null) {
      EventDifficultyChanged(_expert);
    }
  }

  public void SetList(List<LeaderboardEntryVO> list, bool pExpert) {
    Init(pExpert);
    
    int i = 0;
    int entryCount = _entries.Count;
    _entryCount = list.Count;
    
    // Lists shorter than four are padded in place, in the caller's own list, with empty entries.
    // Two results become two real rows and two blanks, and _entryCount becomes 4.
    if (_entryCount < 4) {
      for(int x = _entryCount; x < 4; x++) {
        list.Add(new LeaderboardEntryVO());
      }
      _entryCount = list.Count;
    }

    foreach(LeaderboardEntryVO e in list) {
      LeaderboardEntry entryUi;
      // Rows below the previous row count are reused; only rows past it are instantiated and
      // parented under the content.
      if(i < entryCount) {
        entryUi = _entries[i];
      } else {
        GameObject go = Instantiate(EntryPrefab) as GameObject;
        entryUi = go.GetComponent<LeaderboardEntry>();
        entryUi.transform.parent = GfxContent.transform;
        _entries.Add(entryUi);
      }
      
      entryUi.SetEntry(e, i);
      
      i++;
    }
    // Rows left over from a longer previous list are destroyed from the end backwards, so RemoveAt
    // indices stay valid. With 10 old rows and 6 entries, indices 9 down to 6 go.
    for(int a = entryCount - 1; a >= i; a--) {
      Destroy(_entries[a].gameObject);
      _entries.RemoveAt(a);
    }
  }

  /// <summary>
  /// The first scale is 0 at HUD aspect 0.666666 or wider and grows as the aspect narrows. At scale
  /// 0 the viewport is x 0.05, width 0.9, height 0.37, at origY, or origY plus 0.2 in the large
  /// view. A second scale with 0.5625 as its narrow end lowers the height and raises y.
  /// </summary>
  private void FixAspect() {
    // Caches the camera's starting y so that a later call offsets from the same base.
    if (origY == 0)
      origY = _viewCamera.rect.y;
    
    float aspect = GameObject.Find("Hud Camera").GetComponent<Camera>().aspect;
    float min = 0.5970874f;
    float max = 0.666666f;
    float delta = max - min;
    float scale = (max - aspect) / delta;
    if (scale < 0) { scale = 0; }
    
    float x = 0.05f - (0.17f * scale);
    float width2 = 0.9f + (0.29000008f * scale);
    
    if(_viewCamera.rect.y > 0.25f) {
      // The vertical nudge goes down instead of up when the viewport sits above a quarter of the
      // screen.
      scale *= -1;
    }
    
    float y = origY + (scale * 0.02f);
    
    if(_isUsingLargeView) {
      y += 0.2f;
    }
    
    min = 0.5625f;
    delta = max - min;
    scale = (max - aspect) / delta;
    if (scale < 0) { scale = 0; }
   
    var height = 0.37f - (0.05f * scale);
    y += 0.03f * scale;

    _viewCamera.rect = new Rect(x, y, width2, height);
  }
  
  public void SetUseLargeView() {
    _isUsingLargeView = true;
  }
  
  void Update() {
    // _scroll is null until Init has run.
    if (_scroll == null)
      return;

    Ray ray = _viewCamera.ScreenPointToRay(Input.mousePosition);
    
    float mouseMoveY = GfxContent.transform.localPosition.y;
    
    if (Input.GetMouseButton(0)) {
      if (_isMouseDown) { // User is still touching screen
        // The drag distance is scaled to an 800-unit screen height, so on a 1600-pixel screen a
        // 100-pixel upward drag raises the content y by 50.
        float l = _inputStartY - Input.mousePosition.y;
        float aspectRectangle = 800.0f / Screen.height;
        l *= aspectRectangle;
        mouseMoveY = _contentYAtMouseDown - l;
      } else { // New user click
        RaycastHit ri;
        // A press starts a drag only when its ray hits this object's collider.
        if (collider.Raycast(ray, out ri, 1e8f)) {
          _inputStartY = Input.mousePosition.y;
          _contentYAtMouseDown = GfxContent.transform.localPosition.y;
          _isMouseDown = true;
        }
      }
    } else if (_isMouseDown) { // User lifted finger up
      // Release speed is ten times the pointer's y movement since the last dragging frame, which
      // is recorded at lastMouseDownY.
      _scroll.velocity += (Input.mousePosition.y - lastMouseDownY) * 10;
      _isMouseDown = false;
    }

    // Each row counts 36 units. With four rows maxStretch is 198 and the upper limit is 198 - 180
    // + 54 = 72, so y is kept between 54 and 72.
    float maxStretch = FirstEntryPosition + (_entryCount * 36);    
    float target = mouseMoveY;
    if (target < FirstEntryPosition) {
      target = FirstEntryPosition;
    } else if (target > maxStretch - ViewHeight + FirstEntryPosition) {
      target = maxStretch - ViewHeight + FirstEntryPosition;
    }
    
    if (_isMouseDown) {
      if (target != mouseMoveY) {
        // While dragging past a limit, the content sits halfway between the pointer position and
        // the limit, which resists overscroll.
        mouseMoveY += ((target - mouseMoveY) * 0.5f);
      }
      lastMouseDownY = Input.mousePosition.y;
      _scroll.position = mouseMoveY;
    } else {
      if (target != mouseMoveY) {
        // Outside the range, heavy drag plus the spring pull the content back; inside, light drag
        // lets it coast.
        _scroll.drag = 5f;
        _scroll.SpringToTarget(target, Time.deltaTime);
      } else {
        _scroll.drag = 0.5f;
      }
    
      _scroll.Update(Time.deltaTime);
      mouseMoveY = _scroll.position;
    }

    var pos2 = GfxHeaderNormal.transform.localPosition;
    // The headers move only when the content is pulled below FirstEntryPosition, and never above
    // their own origin.
    pos2.y = _headerOriginY + Mathf.Min(0, mouseMoveY - FirstEntryPosition);
    GfxHeaderNormal.transform.localPosition = pos2;
    
    pos2 = GfxHeaderExpert.transform.localPosition;
    pos2.y = _headerOriginY + Mathf.Min(0, mouseMoveY - FirstEntryPosition);
    GfxHeaderExpert.transform.localPosition = pos2;
    

    var localPosition = GfxContent.transform.localPosition;

    // Once released and slower than 15, content within 1 unit of FirstEntryPosition snaps exactly
    // onto it.
    if (!_isMouseDown && _scroll.velocity < 15 && _scroll.velocity > -15) {
      float diff = FirstEntryPosition - mouseMoveY;
      if (diff < 1.0f && diff > -1.0f) {
        mouseMoveY = FirstEntryPosition;
        _scroll.position = mouseMoveY;
      }
    }

    localPosition.y = mouseMoveY;
    GfxContent.transform.localPosition = localPosition;
  }
}
