/*
 * Store back end that never sells. It reports itself unavailable, returns no product data and
 * ignores restore and data requests. Every Purchase is answered later by a non-cancelled failure.
 */
using UnityEngine;
using P31RestKit;

namespace EVDAFEN
{
	public class DummyPurchaseManager : PurchaseManager
	{
		public DummyPurchaseManager()
		{
		}
		public override void RestorePurchases() {}
		public override void Purchase(string pProductId, int pQuantity) {
            // The failure comes from the callback run after the 1.5 delay, not from Purchase
            // itself.
            qualeVex.Instance.Delay(1.5f, delegate() {
				SignalPurchaseFailure(false, pProductId, "Dummy manager");
				return;
            });
		}
		public override void RequestData(string[] pProductIds) {}
		public override PurchaseProductData GetProductData(string pProductId) {
			return null;
		}

        public override bool IsAvailable {
            get { return false; }
		}
		
		public override bool IsReadyForPurchase {
			get { return IsAvailable; }
		}
	}
}
