/*
 * Defines the serializable error event for ad networks. It extends AdNetworkEvent with one
 * AdErrorCode field that records why a load, precache, render or reward step failed. The enum
 * values are written out as integers from 0 to 17, so a stored or sent number keeps its meaning.
 */
using System;
using AlbeTix.Ads;

[Serializable]
public class AdErrorEvent: AdNetworkEvent
{
    [Serializable]
    public enum AdErrorCode
    {
        UNSPECIFIED_ERROR = 0,
        PlacementCustomCondition = 1,
        ADS_DISABLED = 2,
        LOCAL_CACHE_NULL = 3,
        NETWORK_PROVIDER_NULL = 4,
        FETCH_AD_TIMEOUT = 5,
        NO_NETWORK = 6,
        NO_FILL = 7,
        UNABLE_TO_RENDER_AD = 8,
        UNABLE_TO_PREPARE_NATIVE_AD = 9,
        UNABLE_TO_PRECACHE_RESOURCES = 10,
        UNABLE_TO_PRECACHE_IMAGE_RESOURCES = 11,
        UNABLE_TO_PRECACHE_VIDEO_RESOURCES = 12,
        INCENTIVIZED_NO_AD_PRELOADED = 13,
        INCENTIVIZED_UNKNOWN_SERVER_ERROR = 14,
        INCENTIVIZED_SERVER_TIMEOUT = 15,
        INCENTIVIZED_USER_CLOSED_VIDEO = 16,
        INVALID_URL = 17
    }

    public AdErrorCode error;
}
