using UnityEngine;

public static class GameObjectExtensions
{
	/// Gets an existing component on this gameobject, or adds a new component if none can be found
	public static T GetOrAddComponent<T>(this GameObject pGO)
		where T : MonoBehaviour
	{
		// Unity's overloaded null check also treats a destroyed component as missing.
		T result = pGO.GetComponent<T>();
		if (result == null)
		{
			result = pGO.AddComponent<T>();
		}

		return result;
	}

	/// Gets an existing component on this gameobject, or adds a new component if none can be found
	public static T GetOrAddComponent<T>(this MonoBehaviour pMonoBehaviour)
		where T : MonoBehaviour
	{
		return pMonoBehaviour.gameObject.GetOrAddComponent<T>();
	}
}
