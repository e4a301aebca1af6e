/*
 * Sets up two ad providers lazily and decides, each time a level is about to start, whether to
 * show nothing, a forced ad, a skippable ad or an offer to remove ads. Init runs on the first read
 * of ChartBoost or Vungle and configures both providers from BuildSettings.Current. The decision
 * combines a rotating counter, which ReportHaveSeenAd resets, with pack progress from
 * UserSettings.I. IsAboutToLeaveAppAndComeBack is raised before an ad or purchase and lowered once
 * it is done.
 */
using EVDAFEN;
using UnityEngine;

public class SolmeLioAds
{
    public const int ShowGainLivesAdsFromLevel = 1;
    private static VungleManagerAbstract _vungle = null;

    private const int SkipableAdInterval = 4;
    public enum AdAction { None, ShowRemoveAds, ShowAdSkippable ,ShowAdForced };

    public const string GainLives = "GainLives";
    public const string BeforeNewLevel = "BeforeNewLevel";

    private static AdManager _chartBoost;
    private static bool _initialized;
    private static int _skipableAdCounter = 0;
    public static void ReportAboutToSeeAd()
    {
        IsAboutToLeaveAppAndComeBack = true;
    }
    public static AdManager ChartBoost
    {
        get
        {
            Init();
            return _chartBoost;
        }
        private set { _chartBoost= value; }
    }
    public static VungleManagerAbstract Vungle
    {
        get
        {
            Init();
            return _vungle;
        }
        private set { _vungle = value; }
    }
    public static void Init()
    {
        // The flag is set before any other work. Init itself reads the Vungle and ChartBoost
        // properties, whose getters call Init, and setting the flag first stops that from
        // recursing.
        if (_initialized) return;
        _initialized = true;
        Vungle = VungleManager.Instance;
        Vungle.init(BuildSettings.Current.VungleAppId);

        // Can also replace with a DummyAdManager in here:
        if (BuildSettings.Current.ChartBoostEnabled)
            ChartBoost = new EVDAFEN.ChartboostAdManager();

        // When ChartBoostEnabled is false the field stays null, so a DummyAdManager takes its
        // place and callers never get null.
        if (ChartBoost == null)
            ChartBoost = new EVDAFEN.DummyAdManager();

        ChartBoost.Initialize(BuildSettings.Current.ChartBoostAppId, BuildSettings.Current.ChartBoostAppSignature);
        PrepareChartBoostAds();
    }

    public static void PrepareChartBoostAds(int levelNum = 0)
    {
        Debug.Log("Prepare ChartBoost Ads");
        ChartBoost.PrepareAd(BeforeNewLevel, AdManager.AdType.Fullscreen );
    }

    public static bool IsAboutToLeaveAppAndComeBack = false;
    
    public static AdAction GetShowAdBeforePlayingLevel(int pLevelNum)
    {
        // Starting from 0, the counter goes 1, 2, 3, 0 over successive calls, so the skippable
        // branch runs on the second call after a reset.
        _skipableAdCounter = (_skipableAdCounter + 1) % SkipableAdInterval;

        LevelPack pack = UserSettings.I.GetPackFromLevelNum(pLevelNum);
        int minLevel = UserSettings.I.GetPackMinLevel(pack) - 1;
        int relativeLevel = UserSettings.I.GetRelativeLevel(pLevelNum, pack);

        if (BuildSettings.Current.ChartBoostEnabled || BuildSettings.Current.VungleEnabled)
        {
            if (relativeLevel < 3) // dont show Ad for first 2 levels
            {
                return AdAction.None;
            }

            // Example: the pack starts at 21, so minLevel is 20, and the highest played level is
            // 27, giving 7. A relativeLevel of 8 counts as new and gets a forced ad or, at 5 or 9,
            // the remove-ads offer.
            if (UserSettings.I.GetHighestPlayedLevel(pack) - minLevel < relativeLevel)
            {
                // First time to play a new level within the pack (so also no "skip" button)
                // focus on monetizing here by showing the ad for removal
                if ((relativeLevel == 5 || relativeLevel == 9) && SolmeLioStore.IsReadyForPurchase)
                    return AdAction.ShowRemoveAds;

                return AdAction.ShowAdForced;
            }

            if (_skipableAdCounter == 2)
            {
                // The count is saved before the choice, so it grows even when the offer replaces
                // the ad. Counts 2, 6, 10 and so on give 2 % 4 == 2 and pick the offer when the
                // store is ready.
                int seenSkipableAds = UserSettings.I.GetSkipableAdsSeen() + 1;
                UserSettings.I.SetSkipableAdsSeen(seenSkipableAds);

                // Show Remove Ads for first, then for every SkipableAdInterval
                if (seenSkipableAds % SkipableAdInterval == 2 && SolmeLioStore.IsReadyForPurchase)
                    return AdAction.ShowRemoveAds;

                return AdAction.ShowAdSkippable;
            }
        }
        // Reached when both networks are off, or on a replayed level where the counter is not at
        // 2.
        return AdAction.None;
    }

    public static void ReportHaveSeenAd()
    {
        // After this reset, the next skippable ad comes on the second level start.
        _skipableAdCounter = 0;
        IsAboutToLeaveAppAndComeBack = false;
    }
}
