/*
 * Plays clips by string ID through pooled AudioUnit objects that live under a persistent "_Audio_"
 * container. Play takes a unit from the pool, configures its AudioSource and adds it to
 * _activeAudioUnits. When the unit later raises Removed, OnAudioRemoved moves it back to the pool
 * and the container. Music always uses the reserved ID "_music_"; a cross-fade renames the old
 * unit so that a new "_music_" unit can start beside it. Mute flags are saved to Storage.settings
 * and read lazily on first access.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

namespace EVDAFEN
{
	public static class Audio {

        private static IPool<AudioUnit> _availableAudioUnits;
        private static GameObject _audioContainer = null;
        private static List<AudioUnit> _activeAudioUnits = new List<AudioUnit>();
        private static bool _hasLoaded = false;
        private static bool _muteSound = false;
        private static bool _muteMusic = false;

        /// <summary>
        /// Reuses a container found by name before creating one; DontDestroyOnLoad keeps pooled
        /// units alive across scene loads.
        /// </summary>
        private static GameObject AudioContainer
        {
            get
            {
                if (_audioContainer == null)
                {
                    _audioContainer = GameObject.Find("_Audio_");
                    if (_audioContainer == null)
                    {
                        _audioContainer = new GameObject("_Audio_");
                        Object.DontDestroyOnLoad(_audioContainer);
                    }
                }
                return _audioContainer;
            }
        }

        public static bool IsSoundEffectsMuted
        {
            get
            {
                Load();
                return _muteSound;
            }
            // Saves the flag and applies it only to active sound effects; units started later take
            // the flag in Play.
            set
            {
                _muteSound = value;
                Storage.settings.Set("_muteSound", _muteSound);
                foreach (AudioUnit unit in _activeAudioUnits)
                {
                    if (unit.Type == AudioUnit.AudioType.SoundEffect)
                    {
                        unit.IsMute = _muteSound;
                    }
                }
            }
        }

        public static bool IsMusicMuted
        {
	        get
	        {
                Load();
	            return _muteMusic;
	        }
	        // Same as the sound-effect setter, but for music units.
	        set
	        {
                _muteMusic = value;
	            Storage.settings.Set("_muteMusic", _muteMusic);
	            foreach (AudioUnit unit in _activeAudioUnits)
                {
                    if (unit.Type == AudioUnit.AudioType.Music)
                    {
                        unit.IsMute = _muteMusic;
	                }
	            }
	        }
        }

        /// <summary>
        /// Reads both saved flags once; the mute getters call this, so the first read of either
        /// flag loads both.
        /// </summary>
        private static void Load()
        {
            if (_hasLoaded) return;

            _muteSound = Storage.settings.GetBool("_muteSound");
            _muteMusic = Storage.settings.GetBool("_muteMusic");

            _hasLoaded = true;
        }

        /// <summary>
        /// Handles five cases. A null clip stops the music. While muted, nothing happens. The same
        /// clip already playing only fades to the new volume. Different music playing cross-fades
        /// to the new clip. With no music playing, the new clip starts and fades in from 0 to
        /// pVolume, the target that PlayMusic set.
        /// </summary>
        public static void PlayMusicWithCrossFade(AudioClip pClip, float pVolume, float pCrossFadeTime = 1, bool pLoop = false)
        {
            // Stop current music if new clip is null.
            if (pClip == null) {
                StopMusic(pCrossFadeTime);
                return;
            }

            if (IsMusicMuted) return;

            if ( IsSameSoundPlaying("_music_", pClip) )
            {
                if (Audio.GetAudioUnit("_music_").audio.volume != pVolume)
                {
                    Debug.Log("FadeInMusic");
                    ResumeMusic(pCrossFadeTime, pVolume);
                }
            }
            else if (IsSoundPlaying("_music_"))
            {
                CrossFadeMusic(pCrossFadeTime, pClip, pVolume, pLoop);
            }
            else
            {
                PlayMusic(pClip, pVolume, pLoop);
                ResumeMusic(pCrossFadeTime);
            }
        }

        public static void ClearAllSounds()
        {
            // Iterates a copy because Stop can remove a silent unit right away, and OnAudioRemoved
            // then shrinks _activeAudioUnits during the loop.
            List<AudioUnit> activeAudio = _activeAudioUnits.ToList();
            foreach (AudioUnit unit in activeAudio)
            {
                if (unit != null && unit.Id != "_music_")
                {
                    unit.Stop(0.1f);
                }
            }
        }

        public static void PlayMusic(AudioClip pClip, float pVolume, bool pLoop = false)
        {
            if (IsMusicMuted) return;
            // Removing the current music first keeps the duplicate-ID check in Play from rejecting
            // the new clip.
            AudioUnit unit = Audio.GetAudioUnit("_music_");
            if (unit != null) {
                unit.Remove();
            }

            Audio.Play("_music_", pClip, Vector3.zero, null, AudioUnit.AudioType.Music, pLoop);
            Audio.SetMusicVolume(pVolume);
            unit = GetAudioUnit("_music_");
            if (unit != null && unit.AudioSource != null)
            {
                // Priority 0 is Unity's most important level, above the 128 that Play gives sound
                // effects.
                unit.AudioSource.priority = 0;
            }
        }

        public static void StopMusic(float pFadeTime = 0)
        {
            Debug.Log("StopMusic");
            Audio.Stop("_music_", pFadeTime);
        }

        public static void SetMusicVolume(float pVolume)
        {
            Audio.SetVolume("_music_", pVolume);
        }

        public static void PauseMusic(float pFadeTime = 0)
        {
            Audio.Pause("_music_", pFadeTime);
        }

        /// <summary>
        /// A pVolume of -1 keeps the unit's current target volume.
        /// </summary>
        public static bool ResumeMusic(float pFadeTime = 0, float pVolume = -1)
        {
            if (IsMusicMuted) return false;
            return Audio.Resume("_music_", pFadeTime, pVolume);
        }

        /// <summary>
        /// Blends into the new music volume by removing the current playing one (if any).
        /// </summary>
        /// <param name="pMusic"></param>
        /// <param name="pVolume"></param>
        /// <param name="pFadeTime"></param>
        public static void ChangeMusicWithFade(AudioClip pMusic, float pVolume, float pFadeTime, bool pLoop = false)
        {
            if (pMusic == null) {
                StopMusic(pFadeTime);
                return;
            }

            if (IsMusicMuted) return;

            // Pause(0) followed by an immediate Resume clears the pending pause and restarts the
            // volume from 0, fading the same clip to pVolume without restarting it.
            if (IsSameSoundPlaying("_music_", pMusic))
            {
                if (Audio.GetAudioUnit("_music_").audio.volume != pVolume)
                {
                    PauseMusic(0);
                    ResumeMusic(pFadeTime, pVolume);
                }
                return;
            }

            AudioUnit unit = Audio.GetAudioUnit("_music_");
            if (unit == null)
            {
                PlayMusic(pMusic, pVolume, pLoop);
                ResumeMusic(pFadeTime, pVolume);
                return;
            }

            // The existing unit fades out over half of pFadeTime, loads pMusic, then fades in over
            // the other half.
            unit.ChangeTo(pMusic, pVolume, pFadeTime, pLoop);
        }

        private static void CrossFadeMusic(float pFadeTime, AudioClip pMusic, float pVolume, bool pLoop = false)
        {
            AudioUnit unit = Audio.GetAudioUnit("_music_");
            if (unit != null)
            {
                // The random suffix frees the "_music_" ID, so GetAudioUnit no longer finds the
                // old unit and PlayMusic below does not remove it.
                unit.Id = "_music_crossfade_" + Random.value;
				unit.gameObject.name = unit.Id;
                // With looping off, the end of the fade-out removes the old unit instead of
                // rewinding it.
                if (unit.AudioSource != null) { unit.AudioSource.loop = false; }
                unit.Stop(pFadeTime);
            }

            // The new music fades in over the same time the old one fades out.
            PlayMusic(pMusic, pVolume, pLoop);
            Audio.ResumeMusic(pFadeTime);
        }

        /// <summary>
        /// IDs with no active unit are ignored.
        /// </summary>
        public static void Pause( string pID, float pFadeTime = 0 )
        {
            if( !Audio.IsSoundPlaying(pID) ) return;

            AudioUnit audio = Audio.GetAudioUnit(pID);
            audio.Pause(pFadeTime);
        }

        /// <summary>
        /// Returns false when no active unit has this ID; otherwise it resumes the unit and returns
        /// true.
        /// </summary>
        public static bool Resume( string pID, float pFadeTime = 0, float pVolume = -1 )
        {
            AudioUnit audio = Audio.GetAudioUnit(pID);
            if( audio == null ) return false;

            if (pVolume != -1)
            {
                audio.Resume(pFadeTime, pVolume);
            }
            else
            {
                audio.Resume(pFadeTime);
            }
	        return true;
        }

        /// <summary>
        /// An empty array yields a null clip; the unit still starts, and its Update then returns it
        /// to the pool because it has no clip.
        /// </summary>
        public static void PlayRandom(string pID, AudioClip[] pClips)
        {
            Play(pID, GetRandomClip(pClips));
        }

        public static void PlayRandom(string pID, AudioClip[] pClips, Vector3 pPosition)
        {
            Play(pID, GetRandomClip(pClips), pPosition);
        }

        public static void PlayRandom(string pID, AudioClip[] pClips, Transform pTransform)
        {
            Play(pID, GetRandomClip(pClips), pTransform);
        }

        /// <summary>
        /// Places the sound 10 units in front of the main camera.
        /// </summary>
        public static void Play(string pID, AudioClip pClip)
        {
            Play(pID, pClip, Camera.main.transform.position + Camera.main.transform.forward * 10);
        }

        public static void Play(string pID, AudioClip pClip, Vector3 pPosition)
        {
            Play(pID, pClip, pPosition, null, AudioUnit.AudioType.SoundEffect);
        }

        public static void Play(string pID, AudioClip pClip, Transform pTransform)
        {
            Play(pID, pClip, Vector3.zero, pTransform, AudioUnit.AudioType.SoundEffect);
        }

	    /// <summary>
	    /// Scans every active unit, skips null units and music, and returns the one with the
	    /// largest priority number. Because of &lt;=, ties go to the later unit.
	    /// </summary>
	    private static AudioUnit GetLowPrioActiveAudioUnit()
        {
            AudioUnit unitResult = null;
            foreach (AudioUnit unit in _activeAudioUnits)
            {
                if (unit == null || unit.AudioSource == null) continue;
                if (unitResult == null || unitResult.AudioSource.priority <= unit.AudioSource.priority)
                {
                    // Never stop the music.
                    if (unit.Id == "_music_") continue;
                    unitResult = unit;
                }
            }
            return unitResult;
        }

        private static void Play(string pID, AudioClip pClip, Vector3 pPosition, Transform pTransform, AudioUnit.AudioType pType = AudioUnit.AudioType.SoundEffect, bool pLoop = false)
        {
            // This mute check calls Load, so the mute fields read further down are already loaded.
            if (IsSoundEffectsMuted && pType == AudioUnit.AudioType.SoundEffect) return;

            if (IsSoundPlaying(pID)) return;	// Do not play the same audio multiple times
            if (pID == "extralife") Debug.Log("debug");

            if (_availableAudioUnits == null)
            {
                _availableAudioUnits = new Pool<AudioUnit>(CreateAudioUnit);
            }

            // When Take returns null, the sound is dropped and nothing is added.
            AudioUnit unit = _availableAudioUnits.Take();
            if (unit == null)
            {
                if (UnityEngine.Debug.isDebugBuild) { UnityEngine.Debug.Log("Don't allow to create more audiounits... drop this sound " + pID); }
                return;
            }

            // Setup the AudioUnit
            unit.gameObject.name       = pID;
            unit.Id                    = pID;
            unit.Type                  = pType;
            // Volume is set before IsMute so that the mute setter restores 1 when it unmutes.
            unit.Volume                = 1.0f;
            unit.IsMute                = (pType == AudioUnit.AudioType.Music) ? _muteMusic : _muteSound;
            unit.AudioSource.clip      = pClip;
            unit.AudioSource.loop      = pLoop;
            unit.AudioSource.playOnAwake = false;
            unit.AudioSource.priority  = 128;
            unit.AudioSource.Play();

            // Re-arms the unit's Removed event after any earlier use.
            unit.Play();

            // Set the Unit's parent (to stick to a specific object or our main container).
            if (pTransform == null) {
                unit.transform.parent = AudioContainer.transform;
			} else {
                unit.transform.parent = pTransform;
			}

            // Set the Unit's position (uses the parent's as a base).
            unit.transform.localPosition = pPosition;
            _activeAudioUnits.Add(unit);
        }

        private static AudioUnit CreateAudioUnit()
        {
            GameObject gameObject = new GameObject();
            gameObject.transform.parent = AudioContainer.transform;
            gameObject.transform.localPosition = Vector3.zero;
            AudioSource source = gameObject.AddComponent<AudioSource>();
            AudioUnit unit = gameObject.AddComponent<AudioUnit>();
            unit.AudioSource = source;
            // Subscribed once per created unit, and the subscription stays while the unit cycles
            // through the pool.
            unit.Removed += OnAudioRemoved;

            return unit;
        }

        public static void PlayLoop(string pID, AudioClip pClip)
        {
            Play(pID, pClip, Camera.main.transform.position + Camera.main.transform.forward * 10, null, AudioUnit.AudioType.SoundEffect, true);
        }

        public static void Stop(string pID)
        {
            Stop(pID, 0);
        }

        public static void Stop(string pID, float pFadeTime)
        {
            if (!IsSoundPlaying(pID)) return;	// Do not stop the audio if it is not playing because it may be stopped or for caching the audio

            AudioUnit audio = Audio.GetAudioUnit(pID);
            audio.Stop(pFadeTime);
        }

        /// <summary>
        /// IDs with no active unit are ignored; the new volume becomes the target and applies
        /// unless muted.
        /// </summary>
        public static void SetVolume( string pID, float pVolume )
        {
            if( !Audio.IsSoundPlaying(pID) ) return;

            AudioUnit audio = Audio.GetAudioUnit(pID);
            audio.Volume = pVolume;
        }

        private static void OnAudioRemoved(AudioUnit pUnit)
        {
            if (pUnit == null || _activeAudioUnits == null || _availableAudioUnits == null || AudioContainer == null) return;

			if(pUnit.gameObject.name == "_music_") Debug.Log("OnAudioRemoved _music_");

            // Moves the unit from the active list back to the pool and under the container, even
            // if it had followed another transform.
            _activeAudioUnits.Remove(pUnit);
            pUnit.gameObject.name = pUnit.gameObject.name + " (Free)";
            _availableAudioUnits.Recycle(pUnit);
            pUnit.transform.parent = AudioContainer.transform;
        }

        /// <summary>
        /// True for any active unit with this ID, including one that is paused or fading out.
        /// </summary>
        public static bool IsSoundPlaying(string pID)
        {
            for (int i = 0; i < _activeAudioUnits.Count; i++)
            {
                if (_activeAudioUnits[i].Id.Equals(pID))
                {
                    return true;
                }
            }

            return false;
        }

	    /// <summary>
	    /// Compares the current clip with the given one.
	    /// </summary>
	    public static bool IsSameSoundPlaying(string pID, AudioClip sound)
	    {
	        AudioUnit unit = GetAudioUnit(pID);
            return unit != null && unit.AudioSource != null && unit.AudioSource.clip != null && unit.AudioSource.clip.Equals(sound);
	    }

        /// <summary>
        /// Returns the first active unit with this ID, or null.
        /// </summary>
        public static AudioUnit GetAudioUnit(string pID)
        {
            for (int i = 0; i < _activeAudioUnits.Count; i++)
            {
                if (_activeAudioUnits[i].Id.Equals(pID))
                {
                    return _activeAudioUnits[i];
                }
            }

            return null;
        }

        private static AudioClip GetRandomClip(AudioClip[] pClips)
        {
            int length = pClips.Length;

            if( length == 0 ) return null;

            return pClips[Random.Range(0, length)];
        }
	}
}
