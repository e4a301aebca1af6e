using UnityEngine;

/// <summary>
/// A full-screen overlay over the camera: FadeOut covers the screen with the overlay colour,
/// FadeIn uncovers it. Fades run on real time, so they also run while the game is paused.
/// </summary>
public class CameraFade : MonoBehaviour
{
	public event System.Action FadeComplete;

	private Color _color = new Color(0f, 0f, 0f, 0f);
	private float _fromAlpha;
	private float _toAlpha;
	private float _duration;
	private float _time;
	private bool _isFading;

	public Color ScreenOverlayColor { get { return _color; } }

	public bool IsFading { get { return _isFading; } }

	/// <summary>
	/// Sets the overlay at once and stops a fade in progress.
	/// </summary>
	public void SetScreenOverlayColor(Color pColor)
	{
		_color = pColor;
		_isFading = false;
	}

	public void FadeIn()
	{
		FadeIn(Constants.ScreenFadeInTime);
	}

	public void FadeIn(float pTime)
	{
		StartFade(0f, pTime);
	}

	public void FadeOut()
	{
		FadeOut(Constants.ScreenFadeOutTime);
	}

	public void FadeOut(float pTime)
	{
		StartFade(1f, pTime);
	}

	private void StartFade(float pAlpha, float pTime)
	{
		_fromAlpha = _color.a;
		_toAlpha = pAlpha;
		_duration = pTime;
		_time = 0f;
		_isFading = true;
	}

	void Update()
	{
		if (!_isFading)
		{
			return;
		}
		_time += Time.unscaledDeltaTime;
		float t = _duration > 0f ? Mathf.Clamp01(_time / _duration) : 1f;
		_color.a = Mathf.Lerp(_fromAlpha, _toAlpha, t);
		if (t >= 1f)
		{
			_isFading = false;
			if (FadeComplete != null)
			{
				FadeComplete();
			}
		}
	}
}
