using UnityEngine;

namespace EVDAFEN
{
    public static class WebUtility
    {
        public static void OpenURL(string url, bool useInternalIfPossible)
        {
            #if UNITY_ANDROID
            if (useInternalIfPossible)
            {
                EtceteraAndroid.showWebView(url);
                return;
            }
            #endif
            
            Application.OpenURL( url );
        }
    }
}
