/*
 * Keeps a name-to-asset table on one scene object and exposes it through static methods. All of
 * them reach it via Instance, which Awake sets or a scene search finds on first use. Lookups scan
 * in order and return the first matching name.
 */
using UnityEngine;

public class LevelAssets : MonoBehaviour
{
	public AssetEntry[] Assets;

	private static LevelAssets _instance;

	public static LevelAssets Instance
	{
		get
		{
			if (_instance == null)
			{
				// Fallback for static calls made before Awake; it needs an active object named
				// !LevelAssets with this component, otherwise Find returns null and GetComponent
				// throws.
				_instance = GameObject.Find("!LevelAssets").GetComponent<LevelAssets>();
			}

			return _instance;
		}
	}

	public static void Reset()
	{
		Instance.Assets = new AssetEntry[0];
	}

	public static AudioClip GetAudio(string pName)
	{
		AudioClip clip = GetObject(pName) as AudioClip;
		// Null or empty names return null without logging; a named miss or a non-audio asset is
		// logged.
		if (clip == null && !string.IsNullOrEmpty(pName))
		{
			Debug.Log("Missing audio " + pName);
		}
		return clip;
	}

	public static Transform GetAsset(string pName)
	{
		return GetObject(pName) as Transform;
	}

	public static UnityEngine.Object GetObject(string pName)
	{
		for (int i = 0; i < Instance.Assets.Length; i++)
		{
			if (Instance.Assets[i].Name == pName)
			{
				return Instance.Assets[i].Prefab;
			}
		}

		return null;
	}


	public static bool HasAsset(string pName)
	{
		for (int i = 0; i < Instance.Assets.Length; i++)
		{
			if (Instance.Assets[i].Name == pName)
			{
				return true;
			}
		}

		return false;
	}

	public static void AddAssetPrefab(string path)
	{
		AddAssetPrefab(path, LevelEP2Runtime.GetNameFromPath(path));
	}

	public static void AddAssetPrefab(string path, System.Type pType)
	{
		AddAssetPrefab(path, LevelEP2Runtime.GetNameFromPath(path), pType);
	}

	public static void AddAssetPrefab(string path, string pName)
	{
		AddAssetPrefab(path, pName, typeof(GameObject));
	}

	public static void AddAssetPrefab(string path, string pName, System.Type pType)
	{
	}

	public static void AddAsset(string pName, UnityEngine.Object pAsset)
	{
		// Grows the array by one with a full copy on each call; the new entry goes last, so an
		// earlier entry with the same name still wins in lookups.
		int length = Instance.Assets.Length + 1;
		AssetEntry[] newArray = new AssetEntry[length];
		Instance.Assets.CopyTo(newArray, 0);
		Instance.Assets = newArray;

		AssetEntry newAssetEntry = new AssetEntry();
		newAssetEntry.Prefab = pAsset;
		newAssetEntry.Name = pName;

		Instance.Assets[length - 1] = newAssetEntry;
	}

	private void Awake()
	{
		_instance = this;
	}

	[System.Serializable]
	public class AssetEntry
	{
		[SerializeField]
		public UnityEngine.Object Prefab;

		[SerializeField]
		public string Name;
	}
}
