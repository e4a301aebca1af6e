/*
 * Drives a full-screen overlay colour from three world flags: two flags flash white and fade back
 * out over 0.5 or 2 seconds, and the third fades from clear to black. Awake subscribes to the
 * flags and OnDestroy unsubscribes them. Update moves the alpha along, and OverlayColor exposes
 * the current colour.
 */
using UnityEngine;

/// <summary>
/// Full-screen flashes on the world's flags: a short white flash, a long white flash, and a fade
/// to black that stays.
/// </summary>
public class ScreenWhiteOut : MonoBehaviour
{
	private const float ShortTime = 0.5f;
	private const float LongTime = 2f;

	private FlagConditionChanged _whiteOut;
	private FlagConditionChanged _whiteOutLong;
	private FlagConditionChanged _fadeToBlack;
	private Color _color = new Color(1f, 1f, 1f, 0f);
	private float _time;
	private float _duration;
	private bool _toBlack;

	public Color OverlayColor { get { return _color; } }

	void Awake()
	{
		_whiteOut = new FlagConditionChanged(Constants.FLAG_SCREEN_WHITEOUT);
		_whiteOut.Callback += delegate { Flash(ShortTime); };
		_whiteOutLong = new FlagConditionChanged(Constants.FLAG_SCREEN_WHITEOUT_LONG);
		_whiteOutLong.Callback += delegate { Flash(LongTime); };
		_fadeToBlack = new FlagConditionChanged(Constants.FLAG_SCREEN_FADETOBLACK);
		_fadeToBlack.Callback += FadeToBlack;
	}

	void OnDestroy()
	{
		_whiteOut.Dispose();
		_whiteOutLong.Dispose();
		_fadeToBlack.Dispose();
	}

	private void Flash(float pTime)
	{
		_toBlack = false;
		_color = Color.white;
		_time = 0f;
		_duration = pTime;
	}

	private void FadeToBlack()
	{
		_toBlack = true;
		_color = new Color(0f, 0f, 0f, 0f);
		_time = 0f;
		_duration = ShortTime;
	}

	void Update()
	{
		if (_duration <= 0f)
		{
			return;
		}
		_time += Time.deltaTime;
		// Example: a short flash 0.25 seconds in gives t = 0.5, so its alpha is 0.5.
		float t = Mathf.Clamp01(_time / _duration);
		_color.a = _toBlack ? t : 1f - t;
		if (t >= 1f)
		{
			// A zero duration stops Update. The colour keeps its final alpha, so black stays
			// opaque.
			_duration = 0f;
		}
	}
}
