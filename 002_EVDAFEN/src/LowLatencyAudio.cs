/*
 * Keeps one looping AudioSource per registered name, each paused at start and on its own
 * GameObject, and finds them through a static name-to-instance dictionary. Play rewinds and starts
 * the clip, then schedules Off to rewind and pause it 0.1 seconds before the clip ends, for
 * example at 0.9 s for a 1 s clip.
 */
using UnityEngine;
using System.Collections.Generic;

public class LowLatencyAudio : MonoBehaviour {

	static Dictionary<string, LowLatencyAudio> _audioList = new Dictionary<string, LowLatencyAudio>();

	AudioSource _audioSource;
	string _name;

	public void Init(string pName, AudioClip pClip)
	{
		_name = pName;
		_audioSource = gameObject.AddComponent<AudioSource>();
		_audioSource.clip = pClip;
		_audioSource.loop = true;
		_audioSource.playOnAwake = true;
		_audioSource.priority = 64;
		_audioSource.bypassEffects = true;
		_audioSource.Pause();

		_audioList.Add(_name, this);
	}

	public void Play()
	{
		_audioSource.time = 0;
		_audioSource.Play();

		// A repeated Play drops the pending Off so the new playback gets its full duration.
		CancelInvoke("Off");
		Invoke("Off", _audioSource.clip.length - 0.1f);
	}

	void Off()
	{
		_audioSource.time = 0;
		_audioSource.Pause();
	}

	// Remove from the _audioList on disable
	void OnDisable()
	{
		_audioList.Remove(_name);
	}

	public static void Register(string pName, AudioClip pClip)
	{
		var hasSound = _audioList.ContainsKey(pName);
		if (hasSound)
		{
			return;
		}
		var go = new GameObject("_AudioSourceGO_" + pName);
		var script = go.AddComponent<LowLatencyAudio>();
		script.Init(pName, pClip);
	}
	
	public static void Play(string pName)
	{
		var hasSound = _audioList.ContainsKey(pName);
		if (!hasSound)
		{
			Debug.Log("Sound not found " + pName);
			return;
		}
		_audioList[pName].Play();
	}
}
