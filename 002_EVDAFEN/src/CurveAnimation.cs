using UnityEngine;

/// <summary>
/// A move along a Bezier curve over a time in seconds, as an offset from where it starts: the
/// curve begins at (0, 0). Looping starts it over at the end; otherwise it stays at the end and is
/// done.
/// </summary>
public class CurveAnimation
{
	public bool shouldLoop;

	private BezierCurve _curve;
	private float _duration;
	private float _time;

	public CurveAnimation(BezierCurve pCurve, float pDuration, bool pShouldLoop)
	{
		_curve = pCurve;
		_duration = pDuration;
		shouldLoop = pShouldLoop;
	}

	public bool IsDone { get { return !shouldLoop && _time >= _duration; } }

	/// <summary>
	/// From 0 at the start to 1 at the end.
	/// </summary>
	public float Progress { get { return _duration > 0f ? Mathf.Clamp01(_time / _duration) : 1f; } }

	public Vector2 Offset { get { return _curve.Calculate(Progress); } }

	public void Update(float pDeltaTime)
	{
		_time += pDeltaTime;
		if (shouldLoop && _duration > 0f && _time >= _duration)
		{
			_time -= _duration;
		}
	}

	public void Reset()
	{
		_time = 0f;
	}
}
