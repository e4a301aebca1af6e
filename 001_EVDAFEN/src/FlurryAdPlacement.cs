/*
 * Three placement values numbered 0 to 2: two banners, one full screen.
 */
using UnityEngine;

public enum FlurryAdPlacement
{
    BannerBottom = 0,
    BannerTop = 1,
    FullScreen = 2,
}
