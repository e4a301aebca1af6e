/*
 * Wraps a platform purchase manager for a single product, the remove-ads item, and keeps whether
 * it is owned in a static flag. Reading Instance creates the singleton and the purchase manager
 * together, and Init must follow before buying. Init restores earlier purchases once billing is
 * available. TryPurchaseRemoveAds subscribes to the manager's result events, and each outcome
 * handler unsubscribes them before reporting through onPurchaseFinished or onPurchaseFailed.
 * Owning the item also marks the user as paying in UserSettings.I.
 */
using System;
using System.Collections.Generic;

public class SolmeLioStore {
	public delegate void PurchaseFinishedHandler(string pId);
	public delegate void PurchaseFailedHandler(bool pCanceled, string pId, string pMessage);

    private static SolmeLioStore _instance;
    private static EVDAFEN.PurchaseManager purchaseManager;
    private static bool _hasPurchasedRemoveAds = false;

    public const string ProductIdRemoveAds = "solmelio.ep2.removeads";
    
    /// <summary>
    /// Only ProductIdRemoveAds maps to tier 1. Any other id, including null, gives 0.
    /// </summary>
    public static int GetPriceTier(string pProductID)
    {
        switch (pProductID)
        {
            case ProductIdRemoveAds: return 1;
            default:
                return 0;
        }
    }

    /// <summary>
    /// This stays false until Instance has been read, because the purchase manager is only created
    /// there.
    /// </summary>
    public static bool IsReadyForPurchase { get { return purchaseManager != null && purchaseManager.IsReadyForPurchase; } }
    public static string[] Skus
    {
        get
        {
            return new string[] { ProductIdRemoveAds };
        }
    }


    public event PurchaseFinishedHandler onPurchaseFinished;
    public event PurchaseFailedHandler onPurchaseFailed;
    public static event Action<bool> PurchaseRestored;

    /// <summary>
    /// True for any provider except None, so with GooglePlay set in BuildSettings it is true.
    /// </summary>
    public static bool Enabled = BuildSettings.Current.InAppProvider != InAppPurchaseProvider.None;

    public static SolmeLioStore Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new SolmeLioStore();
                // The manager is created once, together with the singleton, and later reads of
                // Instance return the same pair.
                purchaseManager = BuildSettings.Current.CreatePurchaseManager();
            }

            return _instance;
        }
    }

    public static string GetBoughtProducts()
    {
        List<string> ret = new List<string>();
        if (_hasPurchasedRemoveAds)
            ret.Add(ProductIdRemoveAds);
        // Returns the id when remove-ads is owned and an empty string otherwise.
        return string.Join(",", ret.ToArray());
    }

    private SolmeLioStore()
    {
    }

    public void Init()
    {
        // If billing is not yet available, Init waits on BillingAvailable, and
        // OnBillingAvailableChanged later calls Init again to restore.
        if (purchaseManager.IsAvailable)
        {
            UnityEngine.Debug.Log("RestorePurchases");
            purchaseManager.PurchasesRestored += OnPurchasesRestored;
            purchaseManager.RestorePurchases();
        }
        else
        {
            purchaseManager.BillingAvailable += OnBillingAvailableChanged;
        }
    }

    private void OnBillingAvailableChanged(bool pIsAvailable)
    {
        if (pIsAvailable)
        {
            // Unsubscribing before calling Init again keeps a later availability event from
            // running Init a second time.
            purchaseManager.BillingAvailable -= OnBillingAvailableChanged;
            Init();
        }
    }

    private void OnPurchasesRestored(bool pSuccess)
    {
        // Listeners hear the outcome, success or failure, before the owned flag is updated.
        if (PurchaseRestored != null) PurchaseRestored(pSuccess);
        if (!pSuccess)
        {
            UnityEngine.Debug.Log("RestorePurchases Completed Failed");
            return;
        }

        if (purchaseManager.HasPurchased(ProductIdRemoveAds))
        {
            UnityEngine.Debug.Log("HasPurchased solmelio.ep2.removeads");
            _hasPurchasedRemoveAds = true;
            UserSettings.I.SetIsPayingUser(true);
            return;
        }
        else
        {
            UnityEngine.Debug.Log("Has not Purchased solmelio.ep2.removeads");
        }

        // Reached only when the item was not restored. A purchase already finished in this session
        // keeps the paying status.
        if (!_hasPurchasedRemoveAds)
            UserSettings.I.SetIsPayingUser(false);
    }

    public void TryPurchaseRemoveAds()
    {
        // When the item is already owned, the success path runs at once without contacting the
        // store, so listeners still get onPurchaseFinished.
        if (_hasPurchasedRemoveAds)
        {
            UnityEngine.Debug.LogWarning("Attempted to purchase RemoveAds when user already has it");
            OnFinished(ProductIdRemoveAds, 1, string.Empty);
            return;
        }

        SolmeLioAds.IsAboutToLeaveAppAndComeBack = true;
		// Setting sleepTimeout to -1, Unity's NeverSleep value, keeps the screen awake during the
		// store flow.
		UnityEngine.Screen.sleepTimeout = -1;
		UnityEngine.Debug.Log("Attempting to buy RemoveAds");
		
        // Handlers are added on each attempt and removed by whichever outcome handler runs, so
        // each purchase result reaches this store once.
        purchaseManager.OnPostPurchase += OnFinished;
        purchaseManager.OnPostPurchaseFailure += OnError;
        purchaseManager.OnPostPurchaseCancelled += OnCancel;

        purchaseManager.Purchase(ProductIdRemoveAds, 1);
    }

    private void OnFinished(string pProductId, int pQuantity, string pTransactionId)
    {

        // Unsubscribing first keeps a late or repeated event from the manager from running these
        // handlers again.
        StopListeningToPurchase();
        
        UnityEngine.Debug.Log("Finished purchasing " + pProductId);

        if (pProductId == ProductIdRemoveAds)
        {
            _hasPurchasedRemoveAds = true;
        }
        
        // Any finished product marks the user as paying, not only the remove-ads item.
        UserSettings.I.SetIsPayingUser(true);

        if (onPurchaseFinished != null)
            onPurchaseFinished(pProductId);
    }

    private void StopListeningToPurchase()
    {
		SolmeLioAds.IsAboutToLeaveAppAndComeBack = false;

		purchaseManager.OnPostPurchase -= OnFinished;
        purchaseManager.OnPostPurchaseFailure -= OnError;
        purchaseManager.OnPostPurchaseCancelled -= OnCancel;
    }
    
    private void OnError(string pId, string pMessage)
    {
        StopListeningToPurchase();

        UnityEngine.Debug.Log("Error purchasing " + pMessage);
        if (onPurchaseFailed != null)
            onPurchaseFailed(false, pId, pMessage);
    }

    private void OnCancel(string pId)
    {
        StopListeningToPurchase();

        UnityEngine.Debug.Log("Canceled purchasing " + pId);

        if (onPurchaseFailed != null)
            onPurchaseFailed(true, pId, string.Empty);
    }
    
    public static bool HasRemovedAds()
    {

        // This only reflects restores and purchases made since launch, since the flag starts false
        // on each run.
        return _hasPurchasedRemoveAds;
    }
}
