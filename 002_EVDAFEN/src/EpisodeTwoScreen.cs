/*
 * Shows the episode-two screen with a trailer button and a go-back button, and fades the camera in
 * on start. The buy button is hidden and the trailer button takes its place. Going back, by button
 * or by the Menu or Escape key, disables input and loads the main menu after a one-second fade.
 */
using UnityEngine;
using System.Collections;

public class EpisodeTwoScreen : MonoBehaviour {

    public GameObject btn0;
    public GameObject btn1;
    public GameObject btn2;
    CameraFade fade;
    bool _isEnabled = true;

    // Use this for initialization
    void Start () {
        Time.timeScale = 1f;

        fade = gameObject.AddComponent<CameraFade>();
        fade.FadeIn();

        btn0.GetComponentInChildren<SimpleText>().SetStringID("VIEW TRAILER");
        btn0.GetComponentInChildren<SimpleButton>().ButtonUpEvent += onViewTrailer;

        btn1.GetComponentInChildren<SimpleText>().SetStringID("BUY EP2");
        btn1.GetComponentInChildren<SimpleButton>().ButtonUpEvent += onBuyEpisodeTwo;
        // Moves the trailer button into the buy button's slot before that button is hidden.
        btn0.transform.position = btn1.transform.position;

        btn1.gameObject.SetActive(false);

        btn2.GetComponentInChildren<SimpleText>().SetStringID("GO BACK");
        btn2.GetComponentInChildren<SimpleButton>().ButtonUpEvent += onMainMenu;
    }

    void SetEnabled(bool on) {
        // _isEnabled also gates the key check in Update, so a second key press cannot start
        // another load.
        _isEnabled = on;
        btn0.GetComponentInChildren<SimpleButton>().enabled = on;
        btn2.GetComponentInChildren<SimpleButton>().enabled = on;
    }

    void onViewTrailer(SimpleButton source) {
        // Opens the trailer link outside the game.
        Application.OpenURL("http://www.youtube.com/watch?v=-oTR_MO4k1Y");
    }

    void onBuyEpisodeTwo(SimpleButton source) {

    }
    IEnumerator LoadLevel(string levelName) {
        fade.FadeOut();
        yield return new WaitForSeconds(1f);
        Application.LoadLevel(levelName);
    }
    void onMainMenu(SimpleButton source) {
        MainMenu();
    }

    void MainMenu() {
        SetEnabled(false);
        StartCoroutine(LoadLevel("MainMenu"));
    }
    void Update() {
        
        if (_isEnabled) {
            if (Input.GetKeyUp(KeyCode.Menu) || Input.GetKeyUp(KeyCode.Escape)) {
                MainMenu();
            }
        }
    }
}
