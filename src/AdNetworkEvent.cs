/*
 * Event data types that extend AdEvent with the ad network and placement an event concerns;
 * AdStatusEvent adds the listener status it reports. All are serializable, so their values can be
 * stored in serialized data.
 */
using System;
using UnityEngine.SocialPlatforms.Impl;
using AdStatus = AdEvent.AdListenerEvent;

[Serializable]
public class AdNetworkEvent: AdEvent
{
    [Serializable]
    public enum AdProvider
    {
        AdMob = 0,
        Heyzap = 1,
        AdColony = 2,
        AppLovin = 3,
        Vungle = 4,
        UnityAds = 5,
        InMobi = 6,
        ChartBoost = 7,
        Presage = 8,
        StartApp = 9,
        FaceBook = 10,
        GoogleAnalytics = 11,
        /// <summary>
        /// None is the last value of each enum rather than zero, so a default-initialized field
        /// reads as AdMob or DevId, not None.
        /// </summary>
        None = 12
    }

    [Serializable]
    public enum AdTypes
    {
        DevId = 0,
        AppId = 1,
        Banner = 2,
        Interstitial = 3,
        Rewarded = 4,
        Native = 5,
        None = 6
    }

    public AdProvider network;
    public AdTypes placement;
}

[Serializable]
public class AdStatusEvent: AdNetworkEvent
{
    public AdStatus status;
}
