// Stand-in for the Chartboost interstitial ad service: an ad service, not rebuilt. It has no ads to
// give unless a test's own call (or the player) makes them available; an ad is cached per
// location when asked for (a location asked for while there are none is cached once there are, as
// the service loads it in the background), and showing one reports its close on the next frame.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class Chartboost
{
    static readonly HashSet<string> _cached = new HashSet<string>();
    static readonly HashSet<string> _asked = new HashSet<string>();
    static readonly List<string> _closing = new List<string>();
    static bool _adsAvailable;

    /// <summary>
    /// Whether the service has interstitials to hand out; false unless a test or the player sets it.
    /// </summary>
    public static bool adsAvailable
    {
        get { return _adsAvailable; }
        set
        {
            _adsAvailable = value;
            if (!value) return;
            _cached.UnionWith(_asked);
            _asked.Clear();
        }
    }

    public static string appId { get; private set; }

    public static event Action<string> didCloseInterstitial;

    public static void init(string pAppId, string pAppSignature) { appId = pAppId; }

    public static void cacheInterstitial(string location)
    {
        if (adsAvailable) _cached.Add(location);
        else _asked.Add(location);
    }

    public static bool hasCachedInterstitial(string location) { return _cached.Contains(location); }

    public static void showInterstitial(string location)
    {
        if (!_cached.Remove(location)) return;
        Debug.Log("Chartboost: showing an interstitial at " + location);
        _closing.Add(location);
        GameObject go = new GameObject("Chartboost");
        go.AddComponent<ChartboostView>();
    }

    class ChartboostView : MonoBehaviour
    {
        void Update()
        {
            Destroy(gameObject);
            string[] closing = _closing.ToArray();
            _closing.Clear();
            foreach (string location in closing)
                if (didCloseInterstitial != null) didCloseInterstitial(location);
        }
    }
}
