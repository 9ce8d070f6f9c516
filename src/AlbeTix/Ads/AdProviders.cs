/*
 * Lower-case ad network names valued 0 to 11; none, the last member, means no provider.
 */
using UnityEngine;

namespace AlbeTix.Ads
{
    public enum AdProviders
    {
        adcolony,
        applovin,
        admob,
        chartboost,
        facebook,
        startapp,
        vungle,
        heyzap,
        googleanalytics,
        unityads,
        inmobi,
        none
    }
}
