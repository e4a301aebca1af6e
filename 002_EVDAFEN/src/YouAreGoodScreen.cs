/*
 * Fades in a four-line translated message and records the screen view. The first mouse-button
 * release fades out and loads MainMenu half a second later.
 */
using UnityEngine;
using System.Collections;

public class YouAreGoodScreen : MonoBehaviour {
    private CameraFade fade;

	void Start() {
        fade = gameObject.AddComponent<CameraFade>();
        fade.FadeIn();

        string str = Language.Get("YOU ARE REALLY GOOD!");
        str += "\n" + Language.Get("BUT ARE YOU GOOD ENOUGH");
        str += "\n" + Language.Get("TO RECEIVE GOLD STARS");
        str += "\n" + Language.Get("ON ALL THE LEVELS?");

        GetComponentInChildren<SimpleText>().SetText(str);
		SolmeLioMetrics.StartScreen(SolmeLioMetrics.Screens.YouAreGood);
	}
	
    private bool _isLoadingLevel;
    void Update () {
		if (Input.GetMouseButtonUp(0)) {
            // Ignores further clicks once loading has begun, so only one fade and one level load
            // run.
            if (_isLoadingLevel) return;
            _isLoadingLevel = true;
			StartCoroutine(LoadLevel("MainMenu"));
		}
	}

    private IEnumerator LoadLevel(string levelName) {
        fade.FadeOut();
        yield return new WaitForSeconds(0.5f);
        Application.LoadLevel(levelName);
    }
}
