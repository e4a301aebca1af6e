using System;
using UnityEngine;

namespace EVDAFEN
{
    /// <summary>
    /// Access point for the ad manager: the Android implementation when enabled, otherwise a
    /// do-nothing dummy.
    /// </summary>
    public class VungleManager
    {
        static private VungleManagerAbstract _instance = null;
        
        public static VungleManagerAbstract Instance
        {
            get
            {
                // The flag is read only while no instance exists; the first choice is kept for all
                // later calls.
                if (_instance == null && BuildSettings.Current.VungleEnabled)
                {
                    try
                    {
                        // Any exception here falls back to the dummy, so Instance never returns
                        // null.
                        _instance = new VungleManagerAndroid();
                    }
                    catch (Exception e)
                    {
                        Debug.LogWarning("Vungle could not be initialized "+e.Message);
                        _instance = new VungleManagerDummy();
                    }
                }
                
                // Reached when Vungle is disabled in BuildSettings.Current; the dummy is then
                // cached like the real one.
                if (_instance == null)
                {
                    _instance = new VungleManagerDummy();
                }
                
                return _instance;
            }
        }
    }
    
    public abstract class VungleManagerAbstract
    {
        

        /// <summary>
        /// Initialize the Vungle SDK
        /// </summary>
        /// <param name="appId">Your Vungle App ID</param>
        public abstract void init(string appId);

        /// <summary>
        /// Initialize the Vungle SDK
        /// </summary>
        /// <param name="appId">Your Vungle App ID</param>
        /// <param name="age">User's age</param>
        /// <param name="gender">User's gender</param>
        public abstract void init(string appId, int age, VungleGender gender);
        
        /// <summary>
        /// The Android class raises these from plugin callbacks after init; the dummy never raises
        /// them.
        /// </summary>
        public abstract event System.Action<double, double> AdView;
        public abstract event System.Action AdStart;
        public abstract event System.Action AdEnd;

        /// <summary>
        /// Call this in the OnApplicationPause method of your game
        /// </summary>
        public abstract void onPause();

        /// <summary>
        /// Call this in the OnApplicationResume method of your game
        /// </summary>
        public abstract void onResume();

        /// <summary>
        /// Returns true if a video is available.
        /// </summary>
        /// <returns>Returns wether a video is available</returns>
        public abstract bool isVideoAvailable();

        /// <summary>
        /// Used to play video ads with or without sound.  This will take precedence over the user's DND settings.
        /// </summary>
        /// <param name="isEnabled">Pass false to disable the sound.  True to enable the sound.</param>
        public abstract void setSoundEnabled(bool isEnabled);

        /// <summary>
        /// Gets wether sound is enabled
        /// </summary>
        /// <returns>Wether sound is enabled</returns>
        public abstract bool isSoundEnabled();

        /// <summary>
        /// Display a normal Vungle advert
        /// </summary>
        public abstract void displayAdvert();

        /// <summary>
        /// Display an incentivized Vungle advert
        /// </summary>
        /// <param name="showCloseButton">Set this to true to display the close button immediately otherwise set to false for a close button to appear
        /// after a number of seconds</param>
        public abstract void displayIncentivizedAdvert(bool showCloseButton);

        /// <summary>
        /// Display an incentivized Vungle advert
        /// </summary>
        /// <param name="showCloseButton">Set this to true to display the close button immediately otherwise set to false for a close button to appear
        /// after a number of seconds</param>
        /// <param name="name">Name of the user</param>
        public abstract void displayIncentivizedAdvert(bool showCloseButton, string name);
        
        public abstract void Dispose();
    }

    public class VungleManagerAndroid : VungleManagerAbstract
    {
        private VungleAndroidManager _eventListener;
        
        public override event System.Action<double, double> AdView;
        public override event System.Action AdStart;
        public override event System.Action AdEnd;
        
        public override void init(string appId)
        {
            VungleAndroid.init(appId);
            InitEventListener();
        }

        public override void init(string appId, int age, VungleGender gender)
        {
            VungleAndroid.init(appId, age, gender);
            InitEventListener();
        }
        
        /// <summary>
        /// Call init only once per instance: each call adds the static handlers again, so every
        /// plugin event would raise the public event once more.
        /// </summary>
        protected void InitEventListener()
        {
            // The listener GameObject is created once and reused by later init calls.
            if (_eventListener == null)
            {
                var go = new GameObject();
                _eventListener = go.AddComponent<VungleAndroidManager>();
            }
            
            // The static events keep this instance referenced until Dispose removes the handlers.
            VungleAndroidManager.onVungleViewEvent += OnViewEvent;
            VungleAndroidManager.onVungleAdStartEvent += OnAdStart;
            VungleAndroidManager.onVungleAdEndEvent += OnAdEnd;
            // Pause changes reported by the plugin are forwarded to onPause or onResume.
            VungleAndroidManager.onPauseChanged += OnPauseChanged;
        }
        
        private void OnPauseChanged(bool pause)
        {
            if (pause)
            {
                onPause();
            }
            else
            {
                onResume();
            }
        }
        
        /// <summary>
        /// Only the handlers are removed; the listener GameObject stays, and VungleManager.Instance
        /// still returns this object.
        /// </summary>
        public override void Dispose()
        {
            VungleAndroidManager.onVungleViewEvent -= OnViewEvent;
            VungleAndroidManager.onVungleAdStartEvent -= OnAdStart;
            VungleAndroidManager.onVungleAdEndEvent -= OnAdEnd;
            VungleAndroidManager.onPauseChanged -= OnPauseChanged;
        }
        
        private void OnViewEvent(double watched, double length)
        {
            // Null when nothing has subscribed; raising a null event would throw.
            if (AdView != null)
                AdView(watched, length);
        }
        
        private void OnAdStart()
        {
            if (AdStart != null)
                AdStart();
        }
        
        private void OnAdEnd()
        {
            if (AdEnd != null)
                AdEnd();
        }
        
        public override void onPause()
        {
            VungleAndroid.onPause();
        }
        
        public override void onResume()
        {
            VungleAndroid.onResume();
        }
        
        public override bool isVideoAvailable()
        {
            return VungleAndroid.isVideoAvailable();
        }
        
        public override void setSoundEnabled(bool isEnabled)
        {
            VungleAndroid.setSoundEnabled(isEnabled);
        }
        
        public override bool isSoundEnabled()
        {
            return VungleAndroid.isSoundEnabled();
        }
        
        public override void displayAdvert()
        {
            // Stops the screen from dimming; set before the ad is requested.
            Screen.sleepTimeout = SleepTimeout.NeverSleep;
            VungleAndroid.displayAdvert();
        }
        
        public override void displayIncentivizedAdvert(bool showCloseButton)
        {
            // Same sleep timeout as displayAdvert.
            Screen.sleepTimeout = SleepTimeout.NeverSleep;
            VungleAndroid.displayIncentivizedAdvert(showCloseButton);
        }
        
        public override void displayIncentivizedAdvert(bool showCloseButton, string name)
        {
            Screen.sleepTimeout = SleepTimeout.NeverSleep;
            VungleAndroid.displayIncentivizedAdvert(showCloseButton, name);
        }
    }

    /// <summary>
    /// Used when Vungle is disabled or failed: every call does nothing, no video is ever available,
    /// sound reports off, and its events are never raised.
    /// </summary>
    public class VungleManagerDummy : VungleManagerAbstract
    {
        public override event System.Action<double, double> AdView;
        public override event System.Action AdStart;
        public override event System.Action AdEnd;

        public override void init(string appId)
        {
        }

        public override void init(string appId, int age, VungleGender gender)
        {
        }
        
        public override void Dispose()
        {
        }

        public override void onPause()
        {
        }

        public override void onResume()
        {
        }

        public override bool isVideoAvailable()
        {
            // Always false, so callers that check availability first never try to show an ad.
            return false;
        }

        public override void setSoundEnabled(bool isEnabled)
        {
        }

        public override bool isSoundEnabled()
        {
            return false;
        }

        public override void displayAdvert()
        {
        }

        public override void displayIncentivizedAdvert(bool showCloseButton)
        {
        }

        public override void displayIncentivizedAdvert(bool showCloseButton, string name)
        {
        }
    }
    
}
