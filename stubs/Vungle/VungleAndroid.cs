// Stand-in for the Vungle video ad service (Prime31's Android binding): an ad service, not
// rebuilt. No video is available unless a test's own call (or the player) makes one available;
// showing one raises the manager's start event on the next frame, then its view and end events.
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
        new GameObject("Vungle").AddComponent<VideoView>();
    }

    /// <summary>
    /// The video on screen: it starts, then ends on the next frame, reporting how much was watched.
    /// </summary>
    class VideoView : MonoBehaviour
    {
        bool _started;

        void Update()
        {
            if (!_started)
            {
                _started = true;
                VungleAndroidManager.Raise(true, 0.0);
                return;
            }
            Destroy(gameObject);
            VungleAndroidManager.Raise(false, watchedFraction);
        }
    }
}

/// <summary>
/// The plug-in's event hub; the game adds it to an object and subscribes to its events.
/// </summary>
public class VungleAndroidManager : MonoBehaviour
{
    public static event System.Action<double, double> onVungleViewEvent;
    public static event System.Action onVungleAdStartEvent;
    public static event System.Action onVungleAdEndEvent;
    public static event System.Action<bool> onPauseChanged;

    internal static void Raise(bool start, double watched)
    {
        const double length = 15.0;
        if (start)
        {
            if (onPauseChanged != null) onPauseChanged(true);
            if (onVungleAdStartEvent != null) onVungleAdStartEvent();
            return;
        }
        if (onVungleViewEvent != null) onVungleViewEvent(length * watched, length);
        if (onVungleAdEndEvent != null) onVungleAdEndEvent();
        if (onPauseChanged != null) onPauseChanged(false);
    }
}
