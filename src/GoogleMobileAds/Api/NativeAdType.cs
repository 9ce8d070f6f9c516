using GoogleMobileAds;
using GoogleMobileAds.Api;
using GoogleMobileAds.Common;

namespace GoogleMobileAds.Api
{
    /// <summary>
    /// Only one native format exists here: custom template ads.
    /// </summary>
    public enum NativeAdType
    {
        /// <summary>
        /// A custom template native ad.
        /// </summary>
        CustomTemplate
    }
}
