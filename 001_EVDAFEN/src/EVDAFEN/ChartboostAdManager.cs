/*
 * Wraps Chartboost's static interstitial calls: the constructor subscribes to the close event,
 * ShowAd stores the done callback per location, and the close handler hands that callback back
 * once.
 */
using System;
using System.Collections.Generic;

namespace EVDAFEN
{
    /// <summary>
    /// Interstitials from Chartboost, cached per location.
    /// </summary>
    public class ChartboostAdManager : AdManager
    {
        /// <summary>
        /// Pending done callbacks by location; showing again at the same location replaces the
        /// earlier one.
        /// </summary>
        Dictionary<string, Action> _onClosed = new Dictionary<string, Action>();

        public ChartboostAdManager()
        {
            Chartboost.didCloseInterstitial += OnDidClose;
        }

        public override void Initialize(string pAppId, string pAppSignature)
        {
            Chartboost.init(pAppId, pAppSignature);
        }

        public override void PrepareAd(string pLocation, AdType pType)
        {
            // Caches only when nothing is cached there yet.
            if (!Chartboost.hasCachedInterstitial(pLocation))
                Chartboost.cacheInterstitial(pLocation);
        }

        public override bool HasPreparedAd(string pLocation, AdType pType)
        {
            return Chartboost.hasCachedInterstitial(pLocation);
        }

        public override void ShowAd(string pLocation, AdType pType, Action pDone)
        {
            _onClosed[pLocation] = pDone;
            Chartboost.showInterstitial(pLocation);
        }

        void OnDidClose(string pLocation)
        {
            Action done;
            if (_onClosed.TryGetValue(pLocation, out done))
            {
                // Removed before running, so the callback may show another ad at the same
                // location; a close with no entry does nothing.
                _onClosed.Remove(pLocation);
                if (done != null) done();
            }
        }
    }
}
