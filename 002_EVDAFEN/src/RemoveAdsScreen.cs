/*
 * Drives a remove-ads offer. ShowRemoveAdsScreen records the ad view and opens the screen, btn0
 * starts the store purchase, and btn1 closes it by reporting the outcome and raising EventPlay.
 * The action field carries the outcome between those steps: it starts as Ignored and is set to
 * Bought, Cancelled or Failed by the store callbacks before the play button reports it. While a
 * purchase runs both buttons are hidden. Success shows a thank-you with the play button, and
 * failure reopens the offer with the play button visible at once.
 */
using UnityEngine;

public class RemoveAdsScreen : SimpleScreen {
    public tk2dTextMesh Description;

    public event System.Action EventPlay;

    private string _yesID;
    private string _noID;
    private SolmeLioMetrics.RemoveAdsAction action = global::SolmeLioMetrics.RemoveAdsAction.Ignored;

	// Use this for initialization
	void Awake() {
        SetTitle("REMOVE ADS?");
        btn0.GetComponentInChildren<SimpleText> ().SetStringID ("REMOVE ADS");
        btn0.GetComponentInChildren<SimpleButton>().ButtonUpEvent += delegate(SimpleButton a) {
            ClickedRemoveAdsButton();
        };

        btn1.GetComponentInChildren<SimpleText> ().SetStringID ("PLAY");
        btn1.GetComponentInChildren<SimpleButton>().ButtonUpEvent += delegate(SimpleButton a) {
			// Reports whatever action the store callbacks last set, or Ignored if none ran.
			SolmeLioMetrics.RemoveAds(World.levelNum, action);
            if(EventPlay != null)
                EventPlay();    
        };
    }

    public void ShowRemoveAdsScreen(bool pHideButton = true) {
        if(gameObject == null) return;		

        SolmeLioMetrics.ShowAd (SolmeLioMetrics.AdType.RemoveAds);
        SolmeLioMetrics.StartScreen (SolmeLioMetrics.Screens.RemoveAds);
        gameObject.SetActive(true);
        Hud.disablePauseMenu();
		btn0.SetActive(true);
        Description.text = Language.Get("REMOVE ADS TEXT");
        Description.Commit();
        Description.gameObject.SetActive(true);

        // With the default true the player waits five seconds before Play appears;
        // ClickedRemoveAdsButton cancels that pending call so Play stays hidden during the
        // purchase.
        if(pHideButton) {
            ShowPlayButton(false);          
            this.InvokeRealtime("ShowPlayButton", 5f);
        } else {
            ShowPlayButton();
        }
    }

    private void ShowPlayButton() {          
       ShowPlayButton(true);
    }

    private void ShowPlayButton(bool show) {       
        btn1.SetActive(show);    
    }

    private void ClickedRemoveAdsButton() {
        this.CancelInvokeRealtime("ShowPlayButton");
        ShowPlayButton(false);
        Description.text = Language.Get("CONNECTING TO STORE");
        Description.Commit();
         btn0.SetActive(false);
        // The store result arrives only through these two handlers, which set the text, the
        // buttons and the action.
        SolmeLioStore.Instance.onPurchaseFailed += OnFailedPurchase;
         SolmeLioStore.Instance.onPurchaseFinished += OnSuccededPurchase;
        SolmeLioStore.Instance.TryPurchaseRemoveAds();       
    }

    public void OnSuccededPurchase(string pId)  {           
             
            Description.gameObject.SetActive(true);
            Description.text = Language.Get("THANK YOU!");
            Description.Commit();

            btn1.gameObject.SetActive(true);            

            ShowPlayButton();

            SolmeLioMetrics.BoughtIAP("solmelio.ep2.removeads");
            action = global::SolmeLioMetrics.RemoveAdsAction.Bought;
    }

    public void OnFailedPurchase(bool pCanceled, string pId, string pMessage) {
        // Passing false reopens the offer text and the Remove Ads button with Play shown
        // immediately.
        ShowRemoveAdsScreen(false);
        if (pCanceled) {
            SolmeLioMetrics.BoughtIAPCancelled("solmelio.ep2.removeads");
            action = global::SolmeLioMetrics.RemoveAdsAction.Cancelled;
        } else {
            SolmeLioMetrics.BoughtIAPFailed("solmelio.ep2.removeads", pMessage);
            action = global::SolmeLioMetrics.RemoveAdsAction.Failed;
        }
    }

    public void SetTitle(string stringID) {
        lblTitle.GetComponentInChildren<SimpleText>().SetStringID(stringID);
    }

    public void SetTitleText(string str) {
        lblTitle.GetComponentInChildren<SimpleText>().SetText(str);
    }

    /// <summary>
    /// Only relabels btn0; its click still runs the purchase flow wired in Awake.
    /// </summary>
    public void SetYes(string stringID){
        _yesID = stringID;
        btn0.GetComponentInChildren<SimpleText>().SetStringID(_yesID);
    }

    public void SetNo(string stringID){
        _noID = stringID;
        btn1.GetComponentInChildren<SimpleText>().SetStringID(_noID);
    }


}
