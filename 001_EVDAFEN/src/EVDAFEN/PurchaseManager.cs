/*
 * Subclasses implement purchase, restore and product queries, then report results through the
 * protected Signal methods. Those methods first update a per-product count and then raise the
 * public events. The counts live in a dictionary that is loaded from storage in the constructor
 * and written back in full after each quantity change. A success raises PurchaseSucceeded, then
 * OnPostPurchase. A failure raises PurchaseFailed, then either the cancelled or the failure
 * follow-up. Both paths end by clearing the pending product id.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using P31RestKit;

namespace EVDAFEN {
    /// <summary>
    /// Price details returned by GetProductData; both fields stay null unless a back end fills
    /// them.
    /// </summary>
    public class PurchaseProductData {
        public string CurrencySymbol = null;
        public string Price = null;
    }

    /// <summary>
    /// Base class for store back ends. It raises purchase events and keeps a per-product purchase
    /// count in a persistent StorageUnit.
    /// </summary>
    public abstract class PurchaseManager {
        public delegate void PostPurchaseSuccessHandler(string pProductId, int pQuantity, string pTransactionId);
        public delegate void PostPurchaseFailureHandler(string pProductId, string pReason);
        public delegate void PostPurchaseCancelledHandler(string pProductId);

        public event Action<string, string> PurchaseSucceeded;
        public event Action<bool, string, string> PurchaseFailed;
        public event Action<bool> PurchasesRestored;
        public event Action<bool> BillingAvailable;
        public event PostPurchaseSuccessHandler OnPostPurchase;
        public event PostPurchaseFailureHandler OnPostPurchaseFailure;
        public event PostPurchaseCancelledHandler OnPostPurchaseCancelled;

        protected string _pendingProductId = string.Empty;
        /// <summary>
        /// Quantity credited by the next SignalPurchaseSuccess, where 0 counts as 1.
        /// ResetPendingRequest clears only the product id, so this value carries over to later
        /// purchases unless a subclass resets it.
        /// </summary>
        protected int _pendingQuantity = 0;

        /// <summary>
        /// Persistent store in which each entry maps a product id to a PurchaseItem packed by its
        /// ToString.
        /// </summary>
        StorageUnit _historyStorage = new StorageUnit("ufugapurchases", true);
        protected Dictionary<string, PurchaseItem> _purchaseHistory;

        protected PurchaseManager() {
            LoadPurchaseHistory();
        }

        public abstract void Purchase(string pProductId, int pQuantity);
        public abstract void RestorePurchases();
        public abstract bool IsAvailable { get; }
        public abstract bool IsReadyForPurchase { get; }
        public abstract void RequestData(string[] pProductIds);
        public abstract PurchaseProductData GetProductData(string pProductId);

        /// <summary>
        /// The whole stored set is wiped first, so products dropped from the dictionary (as after
        /// ClearHistory) also leave storage; then every item is written back one by one.
        /// </summary>
        protected void SavePurchaseHistory() {
            _historyStorage.Delete();
            foreach (KeyValuePair<string, PurchaseItem> kp in _purchaseHistory) {
                _historyStorage.Set(kp.Key, kp.Value.ToString());
            }
        }

        protected void LoadPurchaseHistory() {
            _purchaseHistory = new Dictionary<string, PurchaseItem>();
            foreach (KeyValuePair<string, string> kp in _historyStorage.GetAll()) {
                PurchaseItem item = new PurchaseItem();
                item.Unpack(kp.Value);
                _purchaseHistory.Add(kp.Key, item);
            }
        }

        protected void AddToPurchaseHistoryQuantity(string pProductId, int pQuantity) {
            uDebug.Info("AddToPurchaseHistoryQuantity: " + pProductId + " / " + pQuantity);
            GetPurchaseItem(pProductId).quantity += pQuantity;
            SavePurchaseHistory();
        }

        protected void SetPurchaseHistoryQuantity(string pProductId, int pQuantity) {
            GetPurchaseItem(pProductId).quantity = pQuantity;
            SavePurchaseHistory();
        }

        /// <summary>
        /// Unlike the quantity setters, this changes only memory; the new fields reach storage on
        /// the next save.
        /// </summary>
        protected void SetPurchaseHistoryData(string pProductId, string pTitle, string pDescription, string pPrice) {
            PurchaseItem item = GetPurchaseItem(pProductId);
            item.title = pTitle;
            item.description = pDescription;
            item.price = pPrice;
        }

        /// <summary>
        /// Needs a quantity above 0, so entries created empty by GetPurchaseItem or
        /// SetPurchaseHistoryData do not count.
        /// </summary>
        public bool HasPurchased(string pProductId) {
            return (_purchaseHistory.ContainsKey(pProductId) && _purchaseHistory[pProductId].quantity > 0);
        }

        public bool HasPurchasedAnything() {
            foreach (KeyValuePair<string, PurchaseItem> kp in _purchaseHistory) {
                if (HasPurchased(kp.Key)) return true;
            }
            return false;
        }

        /// <summary>
        /// For an unknown id, this creates and adds a zero-quantity item without saving it.
        /// </summary>
        public PurchaseItem GetPurchaseItem(string pProductId) {
            if (!_purchaseHistory.ContainsKey(pProductId)) {
                PurchaseItem item = new PurchaseItem();
                item.productId = pProductId;
                _purchaseHistory.Add(pProductId, item);
            }
            return _purchaseHistory[pProductId];
        }

        public void ClearHistory() {
            _purchaseHistory = new Dictionary<string, PurchaseItem>();
            SavePurchaseHistory();
        }

        protected void ResetPendingRequest() {
            _pendingProductId = string.Empty;
        }

        protected void SignalPurchaseSuccess(string pProductId, string pTransactionId) {

			// Example: a _pendingQuantity of 0 credits 1, and 3 credits 3. History is saved before
			// PurchaseSucceeded fires, so its handlers already see HasPurchased as true.
			if (_pendingQuantity == 0) _pendingQuantity = 1;
			
			AddToPurchaseHistoryQuantity(pProductId, _pendingQuantity);
            
			if (PurchaseSucceeded != null) {
				PurchaseSucceeded(pProductId, pTransactionId);
			}
			else {
				uDebug.Log(uDebug.Level.ERROR, "Purchase success notification was ignored");
            }
			
			if (OnPostPurchase != null)
				OnPostPurchase(pProductId, _pendingQuantity, pTransactionId);

			ResetPendingRequest();
        }

		protected void SignalPurchaseFailure(bool pWasCancelled, string pProductId, string pReason) {
			if (PurchaseFailed != null) {
				PurchaseFailed(pWasCancelled, pProductId, pReason);
            }
			else {
                uDebug.Log(uDebug.Level.WARNING, "Purchase failure notification was ignored");
            }
			
			// PurchaseFailed fires for both outcomes; only the follow-up event depends on whether
			// the user cancelled.
			if (pWasCancelled) {
				if (OnPostPurchaseCancelled != null) OnPostPurchaseCancelled(pProductId);
			}
			else {
				if (OnPostPurchaseFailure != null) OnPostPurchaseFailure(pProductId, pReason);
			}
			
			ResetPendingRequest();
		}

		protected void SignalPurchasesRestored(bool pSuccess) {
            if (PurchasesRestored != null) {
				PurchasesRestored(pSuccess);
            }
        }

        protected void SignalBillingAvailable(bool pIsAvailable) {
            if (BillingAvailable != null) BillingAvailable(pIsAvailable);
        }
    }
}
