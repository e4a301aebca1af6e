/*
 * Shows the end-of-game screen with a social-post button and a main-menu button, and fades the
 * camera in on start. Posting disables both buttons for one second. The main-menu button loads
 * either the main menu or, once, the YouAreGood scene, after a half-second fade.
 */
using UnityEngine;
using System.Collections;

public class EndOfGameScreen : MonoBehaviour {

    public GameObject btn0;
    public GameObject btn1;
    public GameObject title;

    CameraFade fade;

	// Use this for initialization
	void Start () {
        // Restores normal time scale so the fade and the WaitForSeconds in LoadLevel run at real
        // speed.
        Time.timeScale = 1f;

        fade = gameObject.AddComponent<CameraFade>();
        fade.FadeIn();

        title.GetComponentInChildren<SimpleText>().UseCurrentTextAsStringID();

        btn0.GetComponentInChildren<SimpleText>().UseCurrentTextAsStringID();
        btn0.GetComponentInChildren<SimpleButton>().ButtonUpEvent += onPostOnFacebook;
        btn0.SetActive(BuildSettings.Current.FacebookEnabled);

        btn1.GetComponentInChildren<SimpleText>().UseCurrentTextAsStringID();
        btn1.GetComponentInChildren<SimpleButton>().ButtonUpEvent += onMainMenu;
    }

    /// <summary>
    /// A parameterless overload so that Invoke, which calls by name without arguments, can
    /// re-enable the buttons.
    /// </summary>
    void SetEnabled() {
        SetEnabled(true);
    }

    void SetEnabled(bool on) {
        btn0.SetActive(BuildSettings.Current.FacebookEnabled && on);
        btn1.SetActive(on);
    }

    void onPostOnFacebook(SimpleButton source) {
        SetEnabled(false);
        Invoke("SetEnabled", 1);

        SolmeLioFacebook.PostCompletedEpisodeTwoToStream(World.levelNum, null);
    }
    IEnumerator LoadLevel(string levelName) {
        fade.FadeOut();
		yield return new WaitForSeconds(0.5f);
        Application.LoadLevel (levelName);
    }
    void onMainMenu(SimpleButton source) {
        SetEnabled(false);

        if (GetShowYouAreGoodScreen()) {
            StartCoroutine(LoadLevel("YouAreGood"));
        }
        else {
            StartCoroutine(LoadLevel("MainMenu"));
        }
        
    }

    bool GetShowYouAreGoodScreen() {
        // Returns true at most once. It returns false when every level from 1 to 20 is gold in the
        // current mode, or when the screen was shown before; otherwise it records the showing and
        // returns true.
        if (UserSettings.I.GetIsAllGold(1, 20, UserSettings.I.expert)) return false;
        if (UserSettings.I.GetHasShownYouAreGood()) return false;
        UserSettings.I.SetHasShownYouAreGood(true);
        return true;
    }
}
