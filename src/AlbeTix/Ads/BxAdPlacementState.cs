/*
 * Names the states an ad placement can report: uninitialized, loading, ad ready, or out of ads.
 */
namespace AlbeTix.Ads
{
    public enum BxAdPlacementState
    {
        Uninitialized,
        Loading,
        LoadedAdReady,
        OutOfAds
    }
}
