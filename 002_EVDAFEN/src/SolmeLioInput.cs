using UnityEngine;

/// <summary>
/// The player's steering: the device's tilt relative to the calibrated rest position, or the
/// Sphero robot's tilt while one is connected. x is sideways (right is positive), y forward.
/// </summary>
public static class SolmeLioInput
{
	public static bool UseSphero
	{
		get { return BuildSettings.Current.SpheroEnabled && SpheroAccelerometer.GetIsConnected(); }
	}

	public static Vector2 GetInput()
	{
		if (UseSphero)
		{
			Vector3 robot = SpheroAccelerometer.Instance.position;
			return new Vector2(robot.x, robot.y);
		}
		// The calibration looks along gravity at rest, with its right axis opposite the device's x.
		Vector3 tilt = Quaternion.Inverse(UserSettings.I.centerCalibration) * Input.acceleration.normalized;
		return new Vector2(-tilt.x, tilt.y);
	}
}
