/// <summary>
/// Holds one shared set of build-wide switches and keys, filled in by the static constructor before
/// any member is used, and turns the chosen in-app provider into a purchase manager. The ad
/// settings feed two derived values. SuperLifeOffset becomes -2 when either ad network is on.
/// GameOverAllowContinue is true only when both networks are off.
/// </summary>
public class BuildSettings
{
    public const bool UsePushNotifications = false;

    /// <summary>
    /// The static constructor creates and fills this instance, so it is never null once the type is
    /// touched. SolmeLioAds and SolmeLioStore read their keys and switches from it.
    /// </summary>
    public static BuildSettings Current;

    public InAppPurchaseProvider InAppProvider;
    public int SuperLifeOffset;
    public bool FacebookEnabled;
    public string MetricKey = string.Empty;
    public string AndroidPublicKey = string.Empty;
    public string VungleAppId = string.Empty;
    public string ChartBoostAppId = string.Empty;
    public string ChartBoostAppSignature = string.Empty;
    public bool VungleEnabled = true;
    public bool ChartBoostEnabled = true;
    public string ServerSettingsURL = string.Empty;
    public string ServerSettingsSecret = string.Empty;
    public bool SpheroEnabled = true;
    public bool ExtendedLevelsEnabled = true;

    static BuildSettings()
    {
        Current = new BuildSettings();
        Current.VungleAppId = "VUNGLE_APP_ID";
        Current.ChartBoostAppId = "CHARTBOOST_APP_ID";
        Current.ChartBoostAppSignature = "CHARTBOOST_APP_SIGNATURE";
        Current.ServerSettingsSecret = "SERVER_SETTINGS_SECRET";
        Current.ServerSettingsURL = "http://settings.solmelio.example/dn2-android-callhome.php";
        Current.ChartBoostEnabled = true;
        Current.VungleEnabled = true;
        Current.MetricKey = "METRIC_KEY";
        Current.AndroidPublicKey = "ANDROID_PUBLIC_KEY";
        Current.InAppProvider = InAppPurchaseProvider.GooglePlay;

        // Both networks are enabled just above, so the offset becomes -2. With both turned off it
        // would keep the int default of 0.
        if (Current.VungleEnabled || Current.ChartBoostEnabled)
            Current.SuperLifeOffset = -2;

        // Throwing inside a static constructor makes the type initializer fail, so every later use
        // of BuildSettings throws TypeInitializationException.
        if (string.IsNullOrEmpty(Current.MetricKey))
            throw new System.InvalidOperationException("Must provide a metric key to compile this game.");
    }

    public EVDAFEN.PurchaseManager CreatePurchaseManager()
    {
        EVDAFEN.PurchaseManager manager = null;
        switch (InAppProvider)
        {
            case InAppPurchaseProvider.GooglePlay:
                manager = new EVDAFEN.GooglePlayPurchaseManager();
                break;
            case InAppPurchaseProvider.Itunes:
                manager = iTunesPluginBinding.CreatePurchaseManager();
                break;
        }

        // Any provider not handled above, such as None, or a null from the iTunes binding, falls
        // back to DummyPurchaseManager, so callers never get null.
        if (manager == null)
            manager = new EVDAFEN.DummyPurchaseManager();

        return manager;
    }

    /// <summary>
    /// This is true only when neither ad network is enabled, so with the values set above it is
    /// false.
    /// </summary>
    public bool GameOverAllowContinue
    {
        get { return !VungleEnabled && !ChartBoostEnabled; }
    }
}
