using UnityEngine;

/// <summary>
/// Angle rules of the battle puck, which others steer by. The puck entity itself (BattlePuckEntity)
/// has no class in these sources.
/// </summary>
public static class BattlePuck
{
	/// <summary>
	/// The signed turn from angle a to angle b, in radians within -π to π: b - a, wrapped. For
	/// example, from 3 to -3 is 2π - 6, about 0.28.
	/// </summary>
	public static float SmallestDifference(float a, float b)
	{
		float difference = Mathf.Repeat(b - a + Mathf.PI, Mathf.PI * 2f) - Mathf.PI;
		return difference;
	}
}
