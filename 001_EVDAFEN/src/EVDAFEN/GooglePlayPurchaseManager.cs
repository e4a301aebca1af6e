/*
 * Connects the purchase manager to GooglePlayBilling: availability and readiness both follow
 * billingSupported, a purchase reports through the base class's success or failure signals, and a
 * restore reads ownership per product into the base class's purchase history and saves it.
 */
using System.Collections.Generic;

namespace EVDAFEN
{
    /// <summary>
    /// Purchases through Google Play's in-app billing. A restore sets the purchase history to what
    /// the store reports as owned.
    /// </summary>
    public class GooglePlayPurchaseManager : PurchaseManager
    {
        public override bool IsAvailable {
            get { return GooglePlayBilling.billingSupported; }
        }

        public override bool IsReadyForPurchase {
            get { return IsAvailable; }
        }

        public override void RestorePurchases() {
            if (!IsAvailable) {
                SignalPurchasesRestored(false);
                return;
            }
            // Each known SKU is passed to GetPurchaseItem before the history is walked.
            foreach (string productId in SolmeLioStore.Skus) {
                GetPurchaseItem(productId);
            }
            foreach (string productId in new List<string>(_purchaseHistory.Keys)) {
                // Ownership becomes a quantity of 1 or 0, whatever was stored: a stored 3 becomes
                // 1 if owned and 0 if not.
                _purchaseHistory[productId].quantity = GooglePlayBilling.IsOwned(productId) ? 1 : 0;
            }
            SavePurchaseHistory();
            SignalPurchasesRestored(true);
        }

        public override void Purchase(string pProductId, int pQuantity) {
            _pendingProductId = pProductId;
            _pendingQuantity = pQuantity;
            // The store's info string goes to either signal along with the product id.
            GooglePlayBilling.Purchase(pProductId, delegate(bool pSuccess, string pInfo) {
                if (pSuccess)
                    SignalPurchaseSuccess(pProductId, pInfo);
                else
                    SignalPurchaseFailure(false, pProductId, pInfo);
            });
        }

        public override void RequestData(string[] pProductIds) {}

        /// <summary>
        /// The store gives no product details here.
        /// </summary>
        public override PurchaseProductData GetProductData(string pProductId) {
            return null;
        }
    }
}
