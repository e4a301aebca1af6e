/*
 * Stores the level name statically; the Start of any StubLoader later loads whichever level was
 * stored last.
 */
using UnityEngine;

public class StubLoader : MonoBehaviour {

	public static string LevelToLoad;

	public static void LoadLevel(string pLevelToLoad)
	{
		LevelToLoad = pLevelToLoad;
		Application.LoadLevel(pLevelToLoad);
	}

	void Start()
	{
		Debug.Log("StubLoader.Load "+LevelToLoad);

		Application.LoadLevel(LevelToLoad);
	}
}
