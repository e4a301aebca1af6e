/*
 * Shows the all-gold-stars reward. Start picks the expert or normal star sprite and four text
 * lines, wires the post and continue buttons, and hides posting when the build disables it.
 * Continue raises ScreenClosed. Posting disables both buttons for one second, then re-enables them
 * through the parameterless SetEnabled overload.
 */
using UnityEngine;

public class SuperStarScreen : MonoBehaviour {
	public GameObject star;
	public GameObject btn0;
	public GameObject btn1;	
	public GameObject txt0;
	public GameObject txt1;
    public GameObject txt2;
    public GameObject txt3;

	public delegate void CompleteHandler();
	public event CompleteHandler ScreenClosed;

	private void Start () {
		// Resets the time scale to 1, which also lets the one-second Invoke in onPostOnFacebook
		// run on schedule.
		Time.timeScale = 1;

        if (UserSettings.I.expert)
        {
            star.GetComponent<tk2dSprite>().spriteId = star.GetComponent<tk2dSprite>().GetSpriteIdByName("UI_SuperstarExpert");
            txt0.GetComponent<SimpleText>().SetStringID("YOU HAVE RECEIVED EXPERT");
            txt1.GetComponent<SimpleText>().SetStringID("GOLD STARS ON ALL LEVELS V2");
            txt2.GetComponent<SimpleText>().SetStringID("THE TRUE MASTERS ENVY");
            txt3.GetComponent<SimpleText>().SetStringID("YOUR SKILLS!");
        }
        else
        {            
            txt0.GetComponent<SimpleText>().SetStringID("YOU HAVE RECEIVED");
            txt1.GetComponent<SimpleText>().SetStringID("GOLD STARS ON ALL LEVELS!");
            txt2.GetComponent<SimpleText>().SetStringID("YOU ARE THE TRUE MASTER");
            txt3.GetComponent<SimpleText>().SetStringID("OF SOLMELIO!");
        }	
		btn0.GetComponent<SimpleButton>().ButtonUpEvent += onPostOnFacebook;
		btn1.GetComponent<SimpleButton>().ButtonUpEvent += onContinue;

		if(!BuildSettings.Current.FacebookEnabled) {
			btn0.SetActive(false);
		}

	}

	private void onContinue(SimpleButton source) {
		if(ScreenClosed != null)
			ScreenClosed();
	}

	private void SetEnabled() {
		SetEnabled(true);
	}

	private void SetEnabled(bool on) {		
		// Re-enabling still keeps the post button hidden when the build turns posting off.
		btn0.SetActive(on && BuildSettings.Current.FacebookEnabled);
		btn1.GetComponentInChildren<SimpleButton>().enabled = on;
	}

	private void onPostOnFacebook(SimpleButton source) {
		SetEnabled(false);
		Invoke("SetEnabled", 1);

        // Expert players post a different story; both calls pass the current level number and a
        // null second argument.
        if (UserSettings.I.expert)
        {
			SolmeLioFacebook.PostDemonToStream(World.levelNum, null);

        }
        else
        {			
            SolmeLioFacebook.PostTrueMasterToStream(World.levelNum, null);
        }		
	}
}
