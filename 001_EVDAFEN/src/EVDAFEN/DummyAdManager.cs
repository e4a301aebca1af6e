using System;

namespace EVDAFEN
{
    /// <summary>
    /// For builds without an ad network: no ad is ever prepared.
    /// </summary>
    public class DummyAdManager : AdManager
    {
        public override void Initialize(string pAppId, string pAppSignature) {}

        public override void PrepareAd(string pLocation, AdType pType) {}

        public override bool HasPreparedAd(string pLocation, AdType pType)
        {
            return false;
        }

        /// <summary>
        /// There is nothing to show, so the ad ends at once.
        /// </summary>
        public override void ShowAd(string pLocation, AdType pType, Action pDone)
        {
            if (pDone != null) pDone();
        }
    }
}
