using UnityEngine;

/// <summary>
/// A cubic Bezier curve through four control points.
/// </summary>
public class BezierCurve
{
	private Vector2 _p1;
	private Vector2 _p2;
	private Vector2 _p3;
	private Vector2 _p4;

	public BezierCurve(Vector2 p1, Vector2 p2, Vector2 p3, Vector2 p4)
	{
		_p1 = p1;
		_p2 = p2;
		_p3 = p3;
		_p4 = p4;
	}

	/// <summary>
	/// The point at t, from 0 (p1) to 1 (p4).
	/// </summary>
	public Vector2 Calculate(float t)
	{
		float u = 1f - t;
		return _p1 * (u * u * u) + _p2 * (3f * u * u * t) + _p3 * (3f * u * t * t) + _p4 * (t * t * t);
	}
}
