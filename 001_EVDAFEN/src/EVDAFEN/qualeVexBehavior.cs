/*
 * A MonoBehaviour that forwards Unity's application pause and quit messages to C# events. It also
 * runs functions after a delay, either with a coroutine or with an iTween move whose completion
 * message invokes the stored callback.
 */
using UnityEngine;
using System.Collections;

namespace EVDAFEN
{
    public delegate void ApplicationPauseHandler(bool pOnPause);
    
    public class qualeVexBehavior : MonoBehaviour
    {
        /// <summary>
        /// This nested delegate shadows the namespace-level one of the same name, and the pause
        /// event uses this nested type.
        /// </summary>
        public delegate void ApplicationPauseHandler(bool pOnPause);
        public delegate void ApplicationQuitHandler();
        public delegate void PopupCanceledHandler();
        public delegate void PopupConfirmedHandler();
        
        public delegate void DelayableFunction();
        public delegate void RunCallbackHandler();
        
        public event ApplicationPauseHandler onApplicationPause;
        public event ApplicationQuitHandler onApplicationQuit;
        
        RunCallbackHandler callback;
        
        public void InitializePlatformServices()
        {
            
        }

        private void Awake()
        {

        }

        void OnApplicationPause(bool pOnPause)
        {
            if (onApplicationPause != null)
                onApplicationPause(pOnPause);
        }
            
        void OnApplicationQuit()
        {
            if (onApplicationQuit != null)
                onApplicationQuit();
        }

        public void Delay(float pDelay, DelayableFunction pFunction)
        {
            StartCoroutine(DelayCoroutine(pDelay, pFunction));
        }
        
        IEnumerator DelayCoroutine(float pDelay, DelayableFunction pFunction)
        {
            // WaitForSeconds counts scaled time, so the delay stretches when Time.timeScale is
            // below 1 and does not finish while it is 0.
            yield return new WaitForSeconds(pDelay);
            
            pFunction();
        }
        
        public void RunCallbackIn(float time, RunCallbackHandler pCallBack)
        {
            // Only one callback is stored, so calling this again before the tween ends replaces it
            // and the earlier callback is lost.
            callback = pCallBack;
            
            // The tween also moves this object to the origin. Ignoretimescale lets it complete
            // while the game is paused, and iTween sends OnCallbackIn by name when done.
            iTween.MoveTo(gameObject, iTween.Hash("position", Vector3.zero, "oncomplete", "OnCallbackIn", "time", time, "ignoretimescale", true));
        }
        
        void OnCallbackIn()
        {
            callback();
        }
    }
}
