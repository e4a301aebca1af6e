// Stand-in for the Vungle video ad service (Prime31's Android binding): an ad service, not
// rebuilt. No video is available unless a test's own call (or the player) makes one available;
// showing one raises the manager's start, view and end events over the next frames.
using UnityEngine;

public static class VungleAndroid
{
    /// <summary>
    /// Whether the service has a video to show; false unless a test or the player sets it.
    /// </summary>
    public static bool videoAvailable;

    /// <summary>
    /// How much of the next video the user watches, from 0 to 1 (1 is to the end).
    /// </summary>
    public static double watchedFraction = 1.0;

    public static string appId { get; private set; }
    public static bool paused { get; private set; }
    static bool _soundEnabled = true;

    public static void init(string pAppId) { appId = pAppId; }
    public static void init(string pAppId, int age, System.Enum gender) { appId = pAppId; }
    public static void onPause() { paused = true; }
    public static void onResume() { paused = false; }
    public static bool isVideoAvailable() { return videoAvailable; }
    public static void setSoundEnabled(bool isEnabled) { _soundEnabled = isEnabled; }
    public static bool isSoundEnabled() { return _soundEnabled; }
    public static void displayAdvert() { Display(); }
    public static void displayIncentivizedAdvert(bool showCloseButton) { Display(); }
    public static void displayIncentivizedAdvert(bool showCloseButton, string name) { Display(); }

    static void Display()
    {
        if (!videoAvailable) return;
        Debug.Log("Vungle: showing a video ad");
        VungleAndroidManager.pending = true;
    }
}

public class VungleAndroidManager : MonoBehaviour
{
    public static event System.Action<double, double> onVungleViewEvent;
    public static event System.Action onVungleAdStartEvent;
    public static event System.Action onVungleAdEndEvent;
    public static event System.Action<bool> onPauseChanged;

    internal static bool pending;
    bool _showing;

    void Update()
    {
        if (_showing)
        {
            _showing = false;
            const double length = 15.0;
            if (onVungleViewEvent != null) onVungleViewEvent(length * VungleAndroid.watchedFraction, length);
            if (onVungleAdEndEvent != null) onVungleAdEndEvent();
            if (onPauseChanged != null) onPauseChanged(false);
        }
        else if (pending)
        {
            pending = false;
            _showing = true;
            if (onPauseChanged != null) onPauseChanged(true);
            if (onVungleAdStartEvent != null) onVungleAdStartEvent();
        }
    }
}
