using UnityEngine;

/// <summary>
/// An angle in the level plane, in radians; 0 points along +x and pi/2 along +z.
/// </summary>
public struct RotationAngle
{
	public float Radians;

	public RotationAngle(float pRadians)
	{
		Radians = pRadians;
	}

	public float Angle { get { return Radians; } }

	public float Degrees { get { return Radians * Mathf.Rad2Deg; } }

	public Vector3 ToVector3()
	{
		return new Vector3(Mathf.Cos(Radians), 0f, Mathf.Sin(Radians));
	}

	public static RotationAngle Random()
	{
		return new RotationAngle(UnityEngine.Random.value * Mathf.PI * 2f);
	}
}
