/*
 * Plays one pooled AudioSource and drives its fades, pause, clip swap and end-of-clip cleanup from
 * Update, timing everything with Time.realtimeSinceStartup. Stop arms a linear fade-out. When the
 * fade ends, Update does one of four things: it pauses the source if Pause asked for it, loads the
 * clip queued by ChangeTo and fades it in through Resume, rewinds a looping source, or calls
 * Remove. Resume fades from 0 up to the target volume. Remove raises Removed so the owner can
 * return the unit to its pool, and Play re-arms that event for the next use. While muted, every
 * volume write is suppressed.
 */
using UnityEngine;

public class AudioUnit : MonoBehaviour {

	/// <summary>
	/// Stops Remove from raising Removed more than once per use; Play clears it when the unit is
	/// handed out again.
	/// </summary>
	private bool _isRemoved = false;
	private bool _isMute = false;

    public string Id = string.Empty;
    public AudioSource AudioSource;
    public AudioType Type = AudioType.SoundEffect;

    /// <summary>
    /// Target level that fade-ins climb to and that unmuting restores; FadeVolume writes never
    /// change it.
    /// </summary>
    private float _volume = 1;

    private bool _pause = false;
    private bool _isPaused = false;
    private bool _stop = false;
    private float _fadeOutCompleteTime;
    private float _fadeOutDuration;
    private float _fadeOutFromVolume;

    private bool _fadeIn = false;
    private float _fadeInCompleteTime;
    private float _fadeInDuration;

    /// <summary>
    /// Source position that Resume restarts from when the source is no longer playing.
    /// </summary>
    private float _pausedAt;

    /// <summary>
    /// Clip queued by ChangeTo; while it is non-null, the end of the fade-out loads it instead of
    /// removing the unit.
    /// </summary>
    private AudioClip _changeToMusic;
    private float _changeToFadeTime;
    private bool _changeToLoop;
    private float _changeToVolume;

    public enum AudioType
    {
        SoundEffect,
        Music
    }

    public event System.Action<AudioUnit> Removed;

    /// <summary>
    /// Clears the removed and paused flags so a pooled unit can be removed again on this new use.
    /// </summary>
    public void Play()
    {
        _isRemoved = false;
        _isPaused = false;
    }

    /// <summary>
    /// Fades out like Stop, but the source is paused at the end instead of the unit being removed,
    /// and it stays until Resume. _pausedAt is where Resume restarts.
    /// </summary>
    public void Pause(float pFadeTime = 0)
    {
        _pause = true;
        _pausedAt = AudioSource.time;
        Stop(pFadeTime);
    }

    public void Resume(float pFadeTime = 0, float pVolume = -1)
    {
        _stop = false;
        _pause = false;
        _isPaused = false;

        if (pVolume != -1)
        {
            _volume = pVolume;
        }

        if (pFadeTime <= 0)
        {
            _fadeIn = false;
            FadeVolume = _volume;
        }
        else
        {
            _fadeInDuration = pFadeTime;
            _fadeInCompleteTime = Time.realtimeSinceStartup + _fadeInDuration;
            _fadeIn = true;
            FadeVolume = 0;
        }

        // A source that is still playing keeps its position; only a paused or stopped source
        // restarts at _pausedAt.
        if (!AudioSource.isPlaying) {
            AudioSource.Play();
            AudioSource.time = _pausedAt;
        }
    }

    public void ChangeTo( AudioClip pMusic, float pVolume, float pFadeTime, bool pLoop )
    {
        Debug.Log("AudioUnity.ChangeTo " + pMusic.name);
        _changeToMusic = pMusic;
        _changeToFadeTime = pFadeTime;
        _changeToLoop = pLoop;
        _changeToVolume = pVolume;
        // Half the fade time goes to fading out here and half to the fade-in started in Update, so
        // ChangeTo(clip, v, 2, loop) fades out over 1 s and then in over 1 s.
        Stop(pFadeTime / 2);
    }

    private void Update()
    {
        if (_stop)
        {
            // timePast holds the time left in the fade, so the volume falls linearly: Stop(2) from
            // 0.8 gives 0.8 * 0.5 / 2 = 0.2 when 0.5 s remain.
            float timePast = Mathf.Max(0, _fadeOutCompleteTime - Time.realtimeSinceStartup);
            FadeVolume = _fadeOutFromVolume * (timePast / _fadeOutDuration);

            // Recorded on every fade frame so a pause resumes where its fade ended.
            _pausedAt = AudioSource.time;
            if (timePast <= 0)
            {
                if (_pause)
                {
                    _pause = false;
                    _isPaused = true;
                    AudioSource.Pause();
                }
                else
                {
                    if (_changeToMusic != null)
                    {
                        AudioSource.Stop();
                        AudioSource.clip = _changeToMusic;
                        AudioSource.loop = _changeToLoop;
                        _volume = _changeToVolume;
                        _changeToMusic = null;
                        _pausedAt = 0;
                        // Resume clears _stop and starts the fade-in, and returning skips the
                        // end-of-clip check for this frame.
                        Resume(_changeToFadeTime / 2);
                        return;
                    }
                    else if (AudioSource.loop)
                    {
                        // A looping source rewinds and stays active at its faded volume instead of
                        // being removed.
                        AudioSource.time = 0;
                    }
                    else
                    {
                        Remove();
                    }
                }

                _stop = false;
            }
        }
        else if (_fadeIn)
        {
            float timePast = Mathf.Max(0, _fadeInCompleteTime - Time.realtimeSinceStartup);
            // The volume rises linearly from 0: with a 1 s fade and 0.25 s left, it is 0.75 *
            // _volume.
            FadeVolume = _volume * (1 - timePast / _fadeInDuration);

            if (timePast <= 0)
            {
                _fadeIn = false;
            }
        }

        // Checked every frame: a unit with no clip, or a non-looping clip that has ended and is not
        // paused, returns itself to the pool.
        if (AudioSource == null || AudioSource.clip == null) {
            Remove();
        } else if (!_isPaused && (AudioSource.time >= AudioSource.clip.length || !AudioSource.isPlaying)) {
            if (AudioSource.loop)
            {
                AudioSource.time = 0;
            }
            else
            {
                Remove();
            }
        }
    }

    /// <summary>
    /// A source already at volume 0 with no pending clip change is removed at once, since there is
    /// nothing to fade, unless it is being paused.
    /// </summary>
    public void Stop(float pFadeTime)
    {
        _stop = true;
        _fadeOutDuration = pFadeTime;
        _fadeOutCompleteTime = Time.realtimeSinceStartup + _fadeOutDuration;
        if (AudioSource != null)
        {
            _fadeOutFromVolume = AudioSource.volume;
        }
        else
        {
            _fadeOutFromVolume = 0;
        }

        if (_fadeOutFromVolume == 0 && _changeToMusic == null && !_pause)
        {
            Remove();
        }
    }

    /// <summary>
    /// Stores the target and applies it right away unless muted; a later unmute applies the stored
    /// value.
    /// </summary>
    public float Volume
    {
        set
        {
            _volume = value;
            if (_isMute) return;
            AudioSource.volume = _volume;
        }
    }

    /// <summary>
    /// Sets the source level for one fade step and leaves the target _volume untouched.
    /// </summary>
    public float FadeVolume
    {
        set
        {
	        if (_isMute) return;
            AudioSource.volume = value;
        }
    }

    public bool IsMute
    {
        get
        {
            return _isMute;
        }
        set
        {
            if (value)
            {
                _isMute = true;
                if (AudioSource != null)
                {
                    AudioSource.volume = 0;
                }
            }
            else
            {
                _isMute = false;
                if (AudioSource != null)
                {
                    // Unmuting restores the target _volume, not a level reached mid-fade.
                    AudioSource.volume = _volume;
                }
            }

        }
    }

    internal void Remove()
    {
        if (_isRemoved) return;
        _isRemoved = true;
        if (Removed != null)
        {
            Removed(this);
        }
    }
}
