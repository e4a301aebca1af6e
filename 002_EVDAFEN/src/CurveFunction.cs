using UnityEngine;

/// <summary>
/// An envelope over game time in seconds: Value rises from 0 to 1 during rampIn, stays at 1 for
/// length, then falls back to 0 during rampOut.
/// </summary>
public class CurveFunction
{
	private float _rampIn;
	private float _rampOut;
	private float _length;
	private float _time;

	public CurveFunction(float pRampIn, float pRampOut, float pLength)
	{
		_rampIn = pRampIn;
		_rampOut = pRampOut;
		_length = pLength;
	}

	public void Update()
	{
		_time += Time.deltaTime;
	}

	public float Value
	{
		get
		{
			if (_time < _rampIn)
			{
				return _time / _rampIn;
			}
			float t = _time - _rampIn - _length;
			if (t <= 0f)
			{
				return 1f;
			}
			return t < _rampOut ? 1f - t / _rampOut : 0f;
		}
	}

	public bool IsEffectDone()
	{
		return _time >= _rampIn + _length + _rampOut;
	}
}
