using UnityEngine;

/// <summary>
/// The directions a turret (and what is laid out like one, such as a treadmill) can face, by the
/// "direction" parameter: eight steps of 45 degrees clockwise from up the level, in radians (0
/// along +x, π/2 along +z). The turret entity itself (TurretEntity) has no class in these sources.
/// </summary>
public static class Turret
{
	public static readonly float[] directionAngle = new float[]
	{
		Mathf.PI / 2f,
		Mathf.PI / 4f,
		0f,
		-Mathf.PI / 4f,
		-Mathf.PI / 2f,
		-Mathf.PI * 3f / 4f,
		Mathf.PI,
		Mathf.PI * 3f / 4f,
	};
}
