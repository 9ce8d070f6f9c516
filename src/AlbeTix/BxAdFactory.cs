/*
 * Builds ad objects from JSON tokens. CreateBxAd reads AdCompany and hands the token, together
 * with the wrapper stored under that same key, to a company-specific creator. That creator picks
 * the class by AdType. The retry and reload settings are then copied onto the result. An unknown
 * company or ad type yields null.
 */
namespace AlbeTix
{
    using UnityEngine;
    using System.Collections.Generic;
    using Ads;
    using Ads.Admob;
	using Ads.Facebook;
	using Newtonsoft.Json.Linq;

	public static class BxAdFactory
    {
		public static BxAd CreateBxAd (JToken serializedAd, Dictionary<string, AdCompanyWrapper> wrappers)
		{
			BxAd ad;
			var company = serializedAd["AdCompany"].Value<string> ();
			switch (company) {
			case "AdMob":
				// Indexing wrappers throws KeyNotFoundException when a recognized company has no
				// wrapper; unknown companies never touch the dictionary.
				ad = CreateAdmobAd (serializedAd, wrappers [company]);
				break;
			case "Facebook":
				ad = CreateFacebookAd (serializedAd, wrappers [company]);
				break;
			default:
				ad = null;
				break;
			}
			// These three fields must be present for any ad that was created. Example:
			// {"AdCompany":"AdMob","AdType":"Rewarded","Id":…,"AdUnitId":…,"RetryIntervalSeconds":30,"MaxRetries":3,"ReloadOnClose":true}.
			if (null != ad) {
				ad.RetryIntervalSeconds = serializedAd ["RetryIntervalSeconds"].ToObject<int> ();
				ad.MaxRetries = serializedAd ["MaxRetries"].ToObject<int> ();
				ad.ReloadOnClose = serializedAd ["ReloadOnClose"].ToObject<bool> ();
			}
			return ad;
		}

		/// <summary>
		/// Banner alone also reads Position and Size, and all values are passed as strings; an
		/// unmatched AdType returns null.
		/// </summary>
		public static BxAd CreateAdmobAd(JToken jsonAd, MonoBehaviour wrapper)
        {
            switch (jsonAd["AdType"].Value<string>())
            {
                case "Interstitial":
                    return new BxAdmobInterstitial(
                        wrapper,
                        jsonAd["Id"].ToObject<string>(),
                        jsonAd["AdUnitId"].ToObject<string>());

                case "Rewarded":
                    return new BxAdmobRewarded(
                        wrapper,
                        jsonAd["Id"].ToObject<string>(),
                        jsonAd["AdUnitId"].ToObject<string>());

                case "Banner":
                    return new BxAdmobBanner(
                        wrapper,
                        jsonAd["Id"].ToObject<string>(),
                        jsonAd["Position"].ToObject<string>(),
                        jsonAd["Size"].ToObject<string>(),
						jsonAd["AdUnitId"].ToObject<string>());
            }

            return null;
        }

        /// <summary>
        /// Uses the same keys and type names as the AdMob path but builds the Facebook classes.
        /// </summary>
        public static BxAd CreateFacebookAd(JToken jsonAd, MonoBehaviour wrapper)
		{
			switch (jsonAd["AdType"].Value<string>())
			{
				case "Interstitial":
					return new BxFacebookInterstitial(
						wrapper,
						jsonAd["Id"].ToObject<string>(),
						jsonAd["AdUnitId"].ToObject<string>());

				case "Rewarded":
					return new BxFacebookRewarded(
						wrapper,
						jsonAd["Id"].ToObject<string>(),
						jsonAd["AdUnitId"].ToObject<string>());

				case "Banner":
					return new BxFacebookBanner(
						wrapper,
						jsonAd["Id"].ToObject<string>(),
						jsonAd["Position"].ToObject<string>(),
						jsonAd["Size"].ToObject<string>(),
						jsonAd["AdUnitId"].ToObject<string>());
			}

			return null;
		}
	}
}
