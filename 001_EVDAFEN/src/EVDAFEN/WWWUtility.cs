using System.Collections;
using UnityEngine;

namespace EVDAFEN
{
    // utilities for dealing with unity's weird WWW class
    public static class WWWUtility
    {
        public delegate void URLHandler(bool pSuccess, WWW pWWW);
        
        public static void OpenURL(string pURL, URLHandler pCallback)
        {
            OpenURL(new WWW(pURL), pCallback);
        }
        
        public static void OpenURL(string pURL, WWWForm pForm, URLHandler pCallback)
        {
            OpenURL(new WWW(pURL, pForm), pCallback);
        }
        
        private static void OpenURL(WWW pWWW, URLHandler pCallback)
        {
            // The request runs as a coroutine on qualeVex.Instance; the callback fires after it
            // finishes.
            qualeVex.Instance.StartCoroutine(OpenURLCoroutine(pWWW, pCallback));
        }
        
        private static IEnumerator OpenURLCoroutine(WWW pWWW, URLHandler pCallback)
        {
            // Yielding the WWW suspends the coroutine until the request completes.
            yield return pWWW;
            // With a null callback the result, including any error, is dropped without logging.
            if (pCallback != null)
            {
                if (!string.IsNullOrEmpty(pWWW.error))
                {
                    Debug.LogError(string.Format("Error opening URL ({0}): {1}", pWWW.url, pWWW.error));
                    pCallback(false, pWWW);
                }
                else
                {
                    pCallback(true, pWWW);
                }
            }
                
        }

    }
}
