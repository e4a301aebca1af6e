using UnityEngine;

/// <summary>
/// The screen's shape: width over height.
/// </summary>
public static class CameraSize
{
	public static float CameraAspect
	{
		get { return (float)Screen.width / Screen.height; }
	}
}
