/*
 * Runs the credits scene. Start switches the music, fades the camera in, builds a column of
 * scrolling credit texts and starts the Play coroutine. Play first shows the logo and a series of
 * title-and-name cards one after another, reusing the two text prefabs for every card. It then
 * sets ScrollText, and Update moves the prebuilt column upward. Leaving goes through ExitScreen,
 * reached either by input once CanExit is set or by a timeout scheduled in Start; it picks the
 * next scene from the static GoToEndOfGame flag and loads it after a camera fade.
 */
using UnityEngine;
using System.Collections;

public class Credits : MonoBehaviour {
    const float FadeDuration = 1f;
    const float TitleNameDuration = 2f;

    public AudioClip Music;
    public tk2dSprite EVDAFENLogo;
    public tk2dTextMesh TitlePrefab;
    public tk2dTextMesh NamePrefab;

    GameObject TextContainer;
    float cursor;
    bool ScrollText;
    CameraFade fade;
    bool CanExit;

    /// <summary>
    /// Read and cleared by ExitScreen; when it is set before this scene runs, leaving goes to the
    /// end-of-game scene instead of the main menu, once.
    /// </summary>
    public static bool GoToEndOfGame = false;

    void Start() {
        EVDAFEN.Audio.ChangeMusicWithFade(Music, 0.6f, 1.5f, false);

        EVDAFENLogo.gameObject.SetActive(false);

        // Timeout that leaves on its own after 103.5 seconds if input has not done so first;
        // ExitScreen cancels it so a manual exit does not start a second load.
        Invoke("ExitScreen", 103.5f);
        CreateTexts();

        // Kept in a field because LoadLevel fades out through the same component.
        fade = gameObject.AddComponent<CameraFade>();
        fade.FadeIn(7);

        SolmeLioMetrics.StartScreen(SolmeLioMetrics.Screens.Credits);


        StartCoroutine(Play());

        SleepTimeoutManager.NeverSleep();
    }

    IEnumerator Play() {
        // Input cannot exit during the first two seconds, because Update checks CanExit before
        // reading keys or the mouse.
        yield return new WaitForSeconds(2);
        CanExit = true;
        yield return new WaitForSeconds(3);

        // Each card takes about five seconds: a one-second fade in, a three-second hold, a
        // one-second fade out and a frame or two. The 1.5-second waits separate the cards, and
        // scrolling starts only after the last one.
        yield return StartCoroutine(ShowSprite(EVDAFENLogo, 3));
        yield return new WaitForSeconds(1.5f);
        yield return StartCoroutine(ShowTitleName("Producer", "Alex Rowan", 3));
        yield return new WaitForSeconds(1.5f);
        yield return StartCoroutine(ShowTitleName("Art & Design", "Sam Keller", 3));
        yield return new WaitForSeconds(1.5f);
        yield return StartCoroutine(ShowTitleName("Music & Sound", "Dana Fielding", 3));
        yield return new WaitForSeconds(1.5f);
        yield return StartCoroutine(ShowTitleName("Programming", "Morgan Reeve", 3));
        yield return new WaitForSeconds(1.5f);
        yield return StartCoroutine(ShowTitleName("HD Graphics", "Casey Linden\nJordan Pike", 3));
        yield return new WaitForSeconds(1.5f);
        yield return StartCoroutine(ShowTitleName("Extended Levels", "Taylor Brook\nRiley Stone", 3));

        ScrollText = true;
    }

    void CreateTexts() {
        // cursor is the y of the next text and only decreases. A title takes 25 units, a name 38,
        // and each group ends with an extra 30. So the first title sits at 0, its first name at
        // -25 and its second name at -63.
        cursor = 0;
        TextContainer = new GameObject();
        TextContainer.name = "TextContainer";

        CreateTitle("Original Programming");
        CreateName("Avery Holt");
        CreateName("Quinn Marsh");
        CreateName("Reese Calder");
        CreateSpace(30);

        CreateTitle("Additional Programming");
        CreateName("Drew Harlow");
        CreateName("Cameron Vale");
        CreateSpace(30);

        CreateTitle("Loading Pictures");
        CreateName("Jamie Thorne");
        CreateSpace(30);

        CreateTitle("Testers");
        CreateName("Parker Wells");
        CreateName("Hayden Cross");
        CreateName("Skyler Moss");
        CreateName("Casey Linden");
        CreateName("Logan Frost");
        CreateSpace(30);

        CreateTitle("Thanks To");
        CreateName("Our families");
        CreateName("1337 Design");
        CreateName("Orbotix");
        CreateSpace(30);

        // The prefabs were the clone sources above and are also the card texts Play shows later,
        // so they stay hidden until ShowTitleName turns them on.
        TitlePrefab.gameObject.SetActive(false);
        NamePrefab.gameObject.SetActive(false);
		
        // Shifts the whole column down 290 units; Update later raises it at 25 units per second.
        TextContainer.transform.Translate(0, -290, 0);
    }
	
    void Update() {
        if (ScrollText) {
            TextContainer.transform.Translate(0, Time.deltaTime * 25, 0);
        }

        if (CanExit) {
            if (Input.GetKeyUp(KeyCode.Escape) || Input.GetMouseButton(0)) {
                ExitScreen();
            }
        }
    }

    void ExitScreen() {
        // Clearing CanExit stops Update from calling this again on later frames while the fade and
        // load are pending.
        CanExit = false;
        CancelInvoke("ExitScreen");
        if (GoToEndOfGame) {
            // Cleared so that later visits to the credits go to the main menu unless the flag is
            // set again.
            GoToEndOfGame = false;
            StartCoroutine(LoadLevel("EndOfGame"));
        }
        else {
            StartCoroutine(LoadLevel("MainMenu"));
        }
        SleepTimeoutManager.AllowSleepIn(60f);
    }
    IEnumerator LoadLevel(string levelName) {
        fade.FadeOut();
		// Gives the camera fade half a second before the scene is replaced.
		yield return new WaitForSeconds(0.5f);
        Application.LoadLevel (levelName);
    }

    IEnumerator ShowTitleName(string pTitle, string pName, float pDuration) {
        // The same two meshes serve every card, so their text is overwritten and committed each
        // time before they are shown.
        TitlePrefab.text = pTitle.ToUpper();
        TitlePrefab.Commit();
        TitlePrefab.gameObject.SetActive(true);
        NamePrefab.text = pName.ToUpper();
        NamePrefab.Commit();
        NamePrefab.gameObject.SetActive(true);

        // Takes alpha to 0 from wherever the last fade left it, so the fade-in starts invisible.
        ChangeAlpha(TitlePrefab, -TitlePrefab.color.a);
        ChangeAlpha(NamePrefab, -NamePrefab.color.a);

        yield return StartCoroutine(FadeTextIn());

        yield return new WaitForSeconds(pDuration);

        yield return StartCoroutine(FadeTextOut());

        TitlePrefab.gameObject.SetActive(false);
        NamePrefab.gameObject.SetActive(false);
    }
	
    IEnumerator ShowSprite(tk2dSprite pSprite, float pDuration) {
        // Starts fully transparent so that FadeIn ramps up from 0.
        pSprite.color = new Color(1, 1, 1, 0);
        pSprite.gameObject.SetActive(true);

        yield return StartCoroutine(FadeIn(pSprite));

        yield return new WaitForSeconds(pDuration);

        yield return StartCoroutine(FadeOut(pSprite));

        pSprite.gameObject.SetActive(false);
    }

    IEnumerator FadeIn(tk2dSprite pSprite) {
        while (pSprite.color.a < 1) {
            Color col = pSprite.color;
            // Adds elapsed time divided by FadeDuration, so with a FadeDuration of 1 the alpha
            // reaches 1 after about one second. The loop ends on the first frame the alpha is at
            // least 1.
            col.a += Time.deltaTime / (FadeDuration);
            pSprite.color = col;

            yield return null;
        }
    }
    IEnumerator FadeOut(tk2dSprite pSprite) {
        while (pSprite.color.a > 0) {
            Color col = pSprite.color;
            col.a -= Time.deltaTime / (FadeDuration);
            pSprite.color = col;

            yield return null;
        }
    }

    IEnumerator FadeTextIn() {
        // Only the title alpha is tested; both texts start at 0 and get the same step, so the name
        // follows the same ramp.
        while (TitlePrefab.color.a < 1) {
            ChangeAlpha(TitlePrefab, Time.deltaTime / FadeDuration);
            ChangeAlpha(NamePrefab, Time.deltaTime / FadeDuration);

            yield return null;
        }
        yield return null;
    }
    IEnumerator FadeTextOut() {
        while (TitlePrefab.color.a > 0) {
            ChangeAlpha(TitlePrefab, -Time.deltaTime / FadeDuration);
            ChangeAlpha(NamePrefab, -Time.deltaTime / FadeDuration);

            yield return null;
        }
        yield return null;
    }

    /// <summary>
    /// Commit applies the changed colour to the text mesh.
    /// </summary>
    void ChangeAlpha(tk2dTextMesh pText, float pChange) {
        Color col = pText.color;
        col.a += pChange;
        pText.color = col;
        pText.Commit();
    }

    void CreateTitle(string title) {
        CreateText(TitlePrefab, title, 25);
    }

    void CreateName(string name) {
        CreateText(NamePrefab, name, 38);
    }

    void CreateText(tk2dTextMesh pPrefab, string text, float space) {
        var item = Instantiate(pPrefab) as tk2dTextMesh;
        item.text = text.ToUpper();
        item.Commit();
        item.transform.parent = TextContainer.transform;
        // Set after parenting but before the container is moved, so this world position equals the
        // text's place within the column.
        item.transform.position = new Vector3(0, cursor, 0);

        CreateSpace(space);
    }

    /// <summary>
    /// The default of 30 is the gap placed after each group.
    /// </summary>
    void CreateSpace(float space = 30) {
        cursor -= space;
    }
}
