/*
 * Supplies a cross-promotion component with its ad list, settings read by key with caller-given
 * fallbacks, app language and country, and banner control. It also holds enums for its ad formats,
 * bubble sizes and interstitial sizes.
 */
using System.Collections.Generic;

namespace AlbeTix.CrossPromotion
{
	/// <summary>
	/// Banner is 0 here but 2 in AlbeTix.Ads.AdType; same name, different values.
	/// </summary>
	public enum AdType
	{
		Banner,
		Bubble,
		Interstitial,
		LoadScreen
	}

	public enum BubbleMode {

		small,
		big,
		empty
	}

	public interface ICrossPromotionProxy
	{
		List<CrossPromotionAd> GetCrossPromotionAds();
		int GetIntProperty(string property, int valueDefault);
		string GetStringProperty(string property, string valueDefault);
		string GetApplicationLanguage();
		string GetCountry();
		bool IsShowAdsLastInterstitial();
		void ShowBanner();
		void HideBanner();
	}

	public enum InterstitialMode {
		Small,
		Medium,
		Big
	}
		
}
