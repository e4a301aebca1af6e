/*
 * Decides which ad, if any, to show before a level, and sets up two ad providers on first use.
 * Reading either provider property calls Init, which runs once: it takes the Vungle instance,
 * creates a ChartBoost manager or a dummy fallback, initializes it and preloads the interstitial.
 * Before each level, GetShowAdBeforePlayingLevel advances a wrap-around counter and picks an
 * action from the level's place in its pack and the player's progress. ReportAboutToSeeAd and
 * ReportHaveSeenAd bracket a shown ad, and the second also resets the counter.
 */
using EVDAFEN;
using UnityEngine;

public class SolmeLioAds
{
  public const int ShowGainLivesAdsFromLevel = 1;

  private const int SkipableAdInterval = 4;

  public const string GainLives = "GainLives";
  public const string BeforeNewLevel = "BeforeNewLevel";
  private static AdManager _chartBoost;
  private static VungleManagerAbstract _vungle = null;
  private static bool _initialized = false;
  private static int _skipableAdCounter = 0;

  public enum AdAction
  {
    None,
    ShowRemoveAds,
    ShowAdSkippable,
    ShowAdForced
  }

  public static bool IsShowingOrAboutToShowAds { get; private set; }

  public static void ReportAboutToSeeAd()
  {
    IsShowingOrAboutToShowAds = true;
  }

  public static AdManager ChartBoost
  {
    get
    {
      Init();
      return _chartBoost;
    }
    private set { _chartBoost = value; }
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
    if (_initialized)
    {
      return;
    }
    // Set before any work, because the property getters used below call Init again and must return
    // early instead of recursing.
    _initialized = true;

    Vungle = VungleManager.Instance;
    Vungle.init(BuildSettings.Current.VungleAppId);

    if (BuildSettings.Current.ChartBoostEnabled)
    {
        ChartBoost = new ChartboostAdManager();
    }

    // The dummy keeps ChartBoost non-null, so the Initialize and PrepareAd calls still work when
    // ChartBoost is disabled.
    if (ChartBoost == null)
    {
      ChartBoost = new DummyAdManager();
    }

    ChartBoost.Initialize(BuildSettings.Current.ChartBoostAppId, BuildSettings.Current.ChartBoostAppSignature);
    PrepareChartBoostAds();
  }

  public static void PrepareChartBoostAds(int levelNum = 0)
  {
    Debug.Log("Prepare ChartBoost Ads");

    ChartBoost.PrepareAd(BeforeNewLevel, AdManager.AdType.Interstitial);
  }

  public static AdAction GetShowAdBeforePlayingLevel(int pLevelNum)
  {
    // The counter cycles 0 to 3. Starting from 0, the second call reaches 2 and opens the
    // skippable slot.
    _skipableAdCounter = (_skipableAdCounter + 1)%SkipableAdInterval;

    LevelPack currentPack = UserSettings.I.GetPackFromLevelNum(pLevelNum);
    // One below the pack's first level, so the highest played level can be compared with
    // relativeLevel.
    int packMinLevel = UserSettings.I.GetPackMinLevel(currentPack) - 1;
    int relativeLevel = UserSettings.I.GetRelativeLevel(pLevelNum, currentPack);

    if (BuildSettings.Current.ChartBoostEnabled || BuildSettings.Current.VungleEnabled)
    {
      if (relativeLevel < 3)
      {
        return AdAction.None;
      }
      //force ad if the player has not seen this current level yet.
      if (UserSettings.I.GetHighestPlayedLevel(currentPack) - packMinLevel < relativeLevel)
      {
        //Show "Remove Ads" after level 5 and 9 of each pack, if product is available
        if ((relativeLevel == 5 || relativeLevel == 9) && SolmeLioStore.IsReadyForPurchase)
        {
          return AdAction.ShowRemoveAds;
        }
        return AdAction.ShowAdForced;
      }
      //Show a skippable ad once every SkipableAdInterval levels
      if (_skipableAdCounter == 2)
      {
        // This tally is stored in user settings, so the 2nd, 6th and 10th skippable slots offer
        // Remove Ads.
        int skips = UserSettings.I.GetSkipableAdsSeen() + 1;
        UserSettings.I.SetSkipableAdsSeen(skips);

        // show "Remove Ads" on 2., 6. and so on (every SkipableAdInterval)
        if ((skips%SkipableAdInterval) == 2 && SolmeLioStore.IsReadyForPurchase)
        {
          return AdAction.ShowRemoveAds;
        }

        return AdAction.ShowAdSkippable;
      }
    }

    return AdAction.None;
  }

  public static void ReportHaveSeenAd()
  {
    // After a reset, the next skippable slot comes two levels later.
    _skipableAdCounter = 0;
    IsShowingOrAboutToShowAds = false;
  }
}
