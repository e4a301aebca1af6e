/*
 * Static helpers for planar geometry. The Vector3 overloads work on the x–z plane and ignore y,
 * while the Vector2 overloads use x–y. Angles are in radians from Mathf.Atan2, in the range −π to
 * π.
 */
using UnityEngine;

namespace EVDAFEN
{
	public class Math
	{
		public static float AngleFromPositions(Vector2 a, Vector2 b)
		{
			return Mathf.Atan2(a.y - b.y, a.x - b.x);
		}
		public static float AngleFromPositions(Vector3 a, Vector3 b)
		{
			return Mathf.Atan2(a.z - b.z, a.x - b.x);
		}
		public static Vector2 AngleToVector(float radians)
		{
			return new Vector2(Mathf.Cos(radians), Mathf.Sin(radians));
		}
		public static Vector3 AngleToVector3Z(float radians)
		{
			return new Vector3(Mathf.Cos(radians), 0, Mathf.Sin(radians));
		}
		public static float Distance2d(Vector3 a, Vector3 b)
		{
			return new Vector2(a.x - b.x, a.z - b.z).magnitude;
		}
		public static Vector2 Delta2d(Vector3 a, Vector3 b)
		{
			return new Vector2(a.x - b.x, a.z - b.z);
		}
		/// <summary>
		/// Returns the direction's angle minus a quarter turn, so (0,0,1) gives π/2 − π/2 = 0 and
		/// (1,0,0) gives −π/2.
		/// </summary>
		public static float CreateRotationFromDirection(Vector3 v)
		{
			var rotation = Mathf.Atan2(v.z, v.x);
			return rotation - Mathf.PI / 2;
		}
		public static float CreateRotationFromDirection(Vector2 v)
		{
			var rotation = Mathf.Atan2(v.y, v.x);
			return rotation - Mathf.PI / 2;
		}
	}
}
