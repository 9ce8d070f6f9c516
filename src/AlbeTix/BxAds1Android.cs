using UnityEngine;
using System;
using AlbeTix.Ads;

namespace AlbeTix
{
    public class BxAds1Android : AbstractBxAdsAndroid
    {
        public BxAds1Android( String name, string androidClassName ) : base ( name, androidClassName)
        {
        }

        public override void Initialize()
        {
            base.Initialize();
        }

        public override void OnEnterIngame()
        {
            androidClass.CallStatic("EnterInGame");
        }

        public override void OnExitIngame()
        {
            androidClass.CallStatic("ExitInGame");
        }

        public override void ShowHeyzapMediationTestSuite()
        {
            androidClass.CallStatic("showHeyzapMediationTestSuite");
        }

        //Ad Domain

        public override void ShowBanner()
        {
            androidClass.CallStatic("showBanner");
        }

        public override void ShowSpecificNetworkInterstitial(AdProviders network)
        {
            androidClass.CallStatic("ShowInterstitialByNetworkId", network.ToString());
        }

        public override void ShowSpecificNetworkRewardedAd(AdProviders network)
        {
            androidClass.CallStatic("ShowRewardedAdbyNetworkId", network.ToString());
        }

		public override Boolean IsAdProviderAvailable(AdProviders adNetwork)
        {
            return androidClass.CallStatic<bool>("isAdProviderInitialized", adNetwork.ToString());
        }

        public override Boolean isAdProviderInterstitialFill(AdProviders adNetwork)
        {
            return androidClass.CallStatic<bool>("isAdProviderInterstitialFill", adNetwork.ToString());
        }

        public override Boolean isAdProviderRewardedFill(AdProviders adNetwork)
        {
            return androidClass.CallStatic<bool>("isAdProviderRewardedFill", adNetwork.ToString());
        }

        public override Boolean isAdProviderBannerFill(AdProviders adNetwork)
        {
            return androidClass.CallStatic<bool>("isAdProviderBannerFill", adNetwork.ToString());
        }

        public void HideBanner(System.Action closed)
        {
			androidClass.CallStatic("hideBanner");
        }

        public void ShowBanner(System.Action opened)
        {
            androidClass.CallStatic("showBanner");
        }

        public override Boolean IsBannerShowing()
        {
            return androidClass.CallStatic<bool>("IsBannerShowing");
        }

        public override void OnLose()
        {
            androidClass.CallStatic("OnDie", 1, 1);
        }

		public override void LoadAdFromPriorities(AdPlacementId placement)
        {
            androidClass.CallStatic("loadAdFromPriorities", (int)placement);
        }

        public override void ForceLoadAllRewarded()
        {
            androidClass.CallStatic("loadAllRewardedAds");
        }

        public override void ForceLoadAllInterstitial()
        {
            androidClass.CallStatic("loadAllInterstitialAds");
        }

        public override void ShowInterstitial()
        {
			AlbeTix.Ads.AdPlacementId placement = AlbeTix.Ads.AdPlacementId.Win;

            androidClass.CallStatic("showInterstitial", (int)placement);
        }

        public override void OnLoaded()
        {
            androidClass.CallStatic("OnLoaded");
        }

        public override void SetBannerPosition(Int32 position)
        {
            androidClass.CallStatic("SetBannerPosition", position);
        }

        public Int32 GetBannerPosition()
        {
            return androidClass.CallStatic<int>("GetBannerPosition");
        }

        public Boolean IsInGameBannerEnabled()
        {
            return androidClass.CallStatic<bool>("IsInGameBannerEnabled");
        }

        public override void OnApplicationExit()
        {
            androidClass.CallStatic("OnApplicationExit");
        }

        public override void OnMoreGames()
        {
            androidClass.CallStatic("OnMoreGames");
        }

        public override void SetAdsEnabled(Boolean enabled)
        {
           	androidClass.CallStatic("SetAdsEnabled", enabled);
        }

        public override Boolean IsAdsEnabled()
        {
			return true;
        }

        public override Boolean IsRewardedAdAvailableToShow()
        {
            return androidClass.CallStatic<bool>("IsRewardedAdAvailableToShow");
        }
		
		public override Boolean IsInterstitialAvailableToShow(AlbeTix.Ads.AdPlacementId placement)
		{
            return androidClass.CallStatic<bool>("isInterstitialAvailableToShow", (int)placement);
		}

        public override void ShowRewardedAd()
        {
            androidClass.CallStatic("ShowRewardedAd", "skeleton rewarded ad");
        }
        public void LoadNativeAd(Vector2 adSize, System.Action<Boolean> callback)
        {
            androidClass.CallStatic("loadNativeAd", (int)adSize.x, (int)adSize.y);
        }

        public override void ShowNativeAd(Vector2 screenPosition)
        {
            androidClass.CallStatic("showNativeAd", (int)screenPosition.x, (int)screenPosition.y);
        }

        public override void HideNativeAd()
        {
            androidClass.CallStatic("hideNativeAd");
        }

        public override Boolean IsDoubleCoinsAvailable()
        {
            return androidClass.CallStatic<bool>("IsDoubleCoinsAvailable");
        }

        public Int32 IsRateAvailable()
        {
            return androidClass.CallStatic<int>("IsRateAvailable");
        }
        public override void SetAdReward(Int32 reward)
        {
            androidClass.CallStatic("SetAdReward", reward);
        }

        public Int32 GetAdReward()
        {
            return androidClass.CallStatic<int>("GetAdReward");
        }

        public override Boolean IsAdRewardAvailable()
        {
            return androidClass.CallStatic<bool>("IsAdRewardAvailable");
        }

        public override String GetCountry(String country)
        {
            return androidClass.CallStatic<string>("GetCountry", country);
        }

        public override void OnWin()
        {
#if UNITY_ANDROID
            androidClass.CallStatic("OnWin", 1, 1);
#endif
        }

    }
}
