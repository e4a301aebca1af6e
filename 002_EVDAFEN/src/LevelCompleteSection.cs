/*
 * Plays one animated row of the level summary. It stays hidden until StartAnimation, which shows
 * its children and picks a star sprite for StarResult. The star then pops in after a set delay,
 * and EventComplete is raised once. Timing comes from Time.time minus startTime, with a startTime
 * of 0 meaning not started. SetComplete backdates startTime so the next Update finishes the row at
 * once, without sounds.
 */
using UnityEngine;

public class LevelCompleteSection : MonoBehaviour {
    /// <summary>
    /// Equals 5000/3000, about 1.667 seconds. The screen uses it for the tick loop and the time row
    /// uses it for its count-up.
    /// </summary>
    internal const float TickDuration = 5000/3000f;
    internal float animationDuration = 4f;
    /// <summary>
    /// The star appears 2.5 s after the start, and the row completes after 4 s.
    /// </summary>
    internal float starAnimationBeginTime = 2.5f;

    public GameObject Title;
    public GameObject Value;
    public GameObject Star;

    public StarValue StarResult;


    internal float startTime = 0f;
    private float _starScale;
    private bool _playSound = true;
    private bool _done;
    /// <summary>
    /// Renderers stay off until StartAnimation. The star's starting x scale is kept as the size it
    /// shrinks back to.
    /// </summary>
    public virtual void Start() {
        foreach (Renderer r in GetComponentsInChildren<Renderer>()) {
            r.enabled = false;
        }
        if (Star != null) {
            _starScale = Star.transform.localScale.x;
        }
    }

    public virtual void SetComplete() {
        if (_done) {
            return;
        }
        _playSound = false;
        if (startTime == 0f) {
            StartAnimation();
        }
        // Backdating by 6000 s puts currentTime past both thresholds. The direct Update call then
        // finishes the row in this frame.
        startTime = Time.time - 6000;
        Update();
    }

    public delegate void Signal();
    public event Signal EventComplete;
    public event Signal EventStartTick;

    public delegate void SignalStar(bool big);
    public event SignalStar EventStar;

    private void PlayTick() {
        if (_playSound && EventStartTick != null) {
            EventStartTick();
        }
    }

    public virtual void Update() {
        if (startTime == 0f || _done) {
            return;
        }
        float currentTime = Time.time - startTime;
        if (currentTime > starAnimationBeginTime && Star != null) {
            if (_playSound) {
                EventStar(StarResult == StarValue.Gold);
                _playSound = false;
            }
            Star.renderer.enabled = true;
            // The scale factor falls from 1 to 0 over 0.1666 s. With a base scale of 1, the star
            // shrinks from 5 to 1, and Star is then set to null so resizing stops.
            float scale = 1 - Mathf.Min(1, (currentTime-starAnimationBeginTime)/0.1666f);
            Star.transform.localScale = Vector3.one * (_starScale + scale * 4f);
            if (scale == 0) {
                Star = null;
            }
        }
        if (currentTime > animationDuration) {
            // _done is set before the event, so the handler starting the next row cannot make this
            // row complete twice.
            _done = true;
            EventComplete();
        }
    }

    public void StartAnimation() {
        if (startTime != 0f) {
            return;
        }
        startTime = Time.time;
        foreach (Renderer r in GetComponentsInChildren<Renderer>()) {
            r.enabled = true;
        }
        if (Star != null) {
            string path =string.Empty;
            // The row named "Result" uses the large sprite set. For example, the expert result row
            // asks for "SkillstarsExpertLarge/" followed by the star's integer value.
            if (gameObject.name == "Result") {
                path = "Large";
            }
            string starName = string.Format("Skillstars{0}{1}/{2}", LevelCompleteScreen.Result.Expert ? "Expert" : string.Empty, path, (int)StarResult);
            Star.GetComponent<tk2dSprite>().spriteId = Star.GetComponent<tk2dSprite>().GetSpriteIdByName(starName);
            Star.renderer.enabled = false;
        }
        PlayTick();
    }

}
