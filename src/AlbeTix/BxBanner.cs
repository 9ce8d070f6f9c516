namespace AlbeTix
{
    /// <summary>
    /// Banner positions for BxAds.SetBannerPosition (iBxAds: bottom 0, top 1, top center 2, bottom off screen 3).
    /// </summary>
    public static class BxBanner
    {
        public const int TOP_CENTER = 2;
    }
}
