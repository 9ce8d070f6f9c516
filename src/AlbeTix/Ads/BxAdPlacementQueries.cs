namespace AlbeTix.Ads
{
    public partial class BxAdPlacement<T> where T : BxAd
    {
        /// <summary>
        /// The first loaded ad in priority (input) order, or null when none is loaded.
        /// </summary>
        protected T GetBestAd()
        {
            foreach (var ad in m_unsortedAds)
            {
                if (ad.State == BxAdState.Loaded)
                {
                    return ad;
                }
            }
            return null;
        }

        /// <summary>
        /// True when every ad is in state; an empty placement counts as true.
        /// </summary>
        protected bool CheckAllAdsState(BxAdState state)
        {
            foreach (var ad in m_unsortedAds)
            {
                if (ad.State != state)
                {
                    return false;
                }
            }
            return true;
        }

        protected bool CheckAnyAdState(BxAdState state)
        {
            foreach (var ad in m_unsortedAds)
            {
                if (ad.State == state)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
