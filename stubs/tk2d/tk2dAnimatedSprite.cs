// Stand-in for 2D Toolkit's animated sprite: a sprite that plays named clips from its library.
// Each Update advances the playing clip by Time.deltaTime times the clip's fps and shows the
// reached frame's sprite id. A looping clip runs until stopped; a clip played once stops on its
// last frame and then calls animationCompleteDelegate with the sprite and the clip id. Reaching a
// frame whose eventInfo is set calls animationEventDelegate (from Update, so a delegate assigned
// just after Play still hears the first frame). Missing art: a clip with no frames shows nothing
// new; played once it ends (and reports its end) on the next Update, looping it stays playing.
using UnityEngine;

public class tk2dAnimatedSprite : tk2dSprite
{
    public delegate void AnimationCompleteDelegate(tk2dAnimatedSprite sprite, int clipId);

    public delegate void AnimationEventDelegate(tk2dAnimatedSprite sprite, tk2dSpriteAnimationClip clip, tk2dSpriteAnimationFrame frame, int frameNum);

    /// <summary>
    /// The clip library; set by whoever builds the scene.
    /// </summary>
    public tk2dSpriteAnimation anim;

    /// <summary>
    /// The default clip: played at Awake when playAutomatically is set, and by Play() when no clip
    /// is current.
    /// </summary>
    public int clipId;

    public bool playAutomatically;

    public AnimationCompleteDelegate animationCompleteDelegate;
    public AnimationEventDelegate animationEventDelegate;

    int _current = -1;
    bool _paused;
    float _clipTime;
    int _eventsDone = -1;
    int _generation;

    /// <summary>
    /// The clip started last, until it is stopped or ends; null when none plays (also after
    /// playing a name the library does not hold).
    /// </summary>
    public tk2dSpriteAnimationClip CurrentClip
    {
        get
        {
            if (anim == null || _current < 0 || _current >= anim.clips.Length)
            {
                return null;
            }
            return anim.clips[_current];
        }
    }

    void Awake()
    {
        if (playAutomatically)
        {
            StartClip(clipId);
        }
    }

    /// <summary>
    /// Starts the named clip from its first frame, restarting it if it already plays. An unknown
    /// name stops the sprite.
    /// </summary>
    public void Play(string name)
    {
        StartClip(anim == null ? -1 : anim.GetClipIdByName(name));
    }

    /// <summary>
    /// Resumes a paused clip and carries on a playing one; with no current clip, starts the default
    /// clip (clipId).
    /// </summary>
    public void Play()
    {
        if (CurrentClip != null)
        {
            _paused = false;
            return;
        }
        StartClip(clipId);
    }

    /// <summary>
    /// Stops playing; the sprite keeps showing the frame it was on.
    /// </summary>
    public void Stop()
    {
        _current = -1;
        _paused = false;
        _generation++;
    }

    /// <summary>
    /// Holds the current clip on its frame until Play().
    /// </summary>
    public void Pause()
    {
        _paused = true;
    }

    /// <summary>
    /// Jumps the current clip to a frame (clamped to the clip) without raising its event.
    /// </summary>
    public void SetFrame(int frame)
    {
        tk2dSpriteAnimationClip clip = CurrentClip;
        if (clip == null || clip.frames.Length == 0)
        {
            return;
        }
        frame = Mathf.Clamp(frame, 0, clip.frames.Length - 1);
        _clipTime = frame;
        _eventsDone = frame;
        ShowFrame(clip, frame);
    }

    void StartClip(int id)
    {
        Stop();
        if (anim == null || id < 0 || id >= anim.clips.Length || anim.clips[id] == null)
        {
            return;
        }
        _current = id;
        _clipTime = 0f;
        _eventsDone = -1;
        ShowFrame(anim.clips[id], 0);
    }

    void ShowFrame(tk2dSpriteAnimationClip clip, int frame)
    {
        if (frame < clip.frames.Length && clip.frames[frame] != null)
        {
            spriteId = clip.frames[frame].spriteId;
        }
    }

    void Update()
    {
        tk2dSpriteAnimationClip clip = CurrentClip;
        if (clip == null || _paused)
        {
            return;
        }
        int count = clip.frames.Length;
        bool once = clip.wrapMode == tk2dSpriteAnimationClip.WrapMode.Once;
        if (count == 0)
        {
            if (once)
            {
                Finish();
            }
            return;
        }
        if (clip.fps > 0f)
        {
            _clipTime += Time.deltaTime * clip.fps;
        }
        int reached = (int)_clipTime;
        if (once && reached >= count)
        {
            reached = count - 1;
        }
        ShowFrame(clip, reached % count);
        if (!RaiseEvents(clip, reached))
        {
            return;
        }
        if (once)
        {
            if (_clipTime >= count)
            {
                Finish();
            }
            return;
        }
        if (_clipTime >= count)
        {
            int laps = (int)(_clipTime / count);
            _clipTime -= laps * count;
            _eventsDone -= laps * count;
        }
    }

    /// <summary>
    /// Raises the events of the frames passed since the last Update (at most one lap). False when a
    /// delegate started, stopped or changed the clip.
    /// </summary>
    bool RaiseEvents(tk2dSpriteAnimationClip clip, int reached)
    {
        int count = clip.frames.Length;
        int first = Mathf.Max(_eventsDone + 1, reached - count + 1);
        _eventsDone = reached;
        int generation = _generation;
        for (int f = first; f <= reached; f++)
        {
            tk2dSpriteAnimationFrame frame = clip.frames[f % count];
            if (frame == null || string.IsNullOrEmpty(frame.eventInfo) || animationEventDelegate == null)
            {
                continue;
            }
            animationEventDelegate(this, clip, frame, f % count);
            if (generation != _generation)
            {
                return false;
            }
        }
        return true;
    }

    void Finish()
    {
        int id = _current;
        Stop();
        if (animationCompleteDelegate != null)
        {
            animationCompleteDelegate(this, id);
        }
    }
}
