using System;

namespace EVDAFEN
{
    /// <summary>
    /// An ad network: an ad is prepared for a location, then shown there once it is ready.
    /// </summary>
    public abstract class AdManager
    {
        /// <summary>
        /// Fullscreen is the same full-screen interstitial under its older name.
        /// </summary>
        public enum AdType
        {
            Interstitial,
            Fullscreen = Interstitial,
        }

        public abstract void Initialize(string pAppId, string pAppSignature);

        public abstract void PrepareAd(string pLocation, AdType pType);

        public abstract bool HasPreparedAd(string pLocation, AdType pType);

        /// <summary>
        /// pDone runs when the ad has been closed.
        /// </summary>
        public abstract void ShowAd(string pLocation, AdType pType, Action pDone);
    }
}
