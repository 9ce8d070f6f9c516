/*
 * In-editor implementation of iBxAds that contacts no ad network. Fill and availability queries
 * return fixed booleans. Show, win, load, exit and more-games calls report their opened and closed
 * events at once through the iGameFlowEvent given to the constructor. These callbacks run
 * synchronously, inside the call that caused them. ShowRewardedAd is the only method that reports
 * through a scene object, a NativeMessageReceiver, instead of eventSender.
 */
using UnityEngine;
using System;
using AlbeTix.Ads;

namespace AlbeTix
{
	public class BxAdsEditor:AlbeTix.Ads.iBxAds
    {
        /// <summary>
        /// This reference is never null-checked. A null sender makes the first method that reports
        /// an event throw NullReferenceException.
        /// </summary>
        private iGameFlowEvent eventSender;
        /// <summary>
        /// The position is only stored here. It reads 0 until SetBannerPosition is called and is
        /// never sent anywhere.
        /// </summary>
        private int bannerPosition;
		
		public BxAdsEditor(iGameFlowEvent sender)
		{
            eventSender = sender;
        }
		
		public void Awake()
        {

        }
 
        public void Start()
        {
        }
 
        public void OnDestroy()
        {
        }
        
        public void OnApplicationQuit()
        {
        }
 
        public void OnApplicationPause(Boolean pause)
        {
        }
		
		public void Initialize()
		{
		}
		
		public void ShowHeyzapMediationTestSuite()
		{

		}
		
		public void ShowBanner()
		{
           
		}
		
		public void ShowSpecificNetworkInterstitial(AdProviders network)
		{
            eventSender.onAdLoseClosedResult(String.Empty);
        }
		
		public void ShowSpecificNetworkRewardedAd(AdProviders network)
		{
            eventSender.onAdRewardedClosedResult(String.Empty);
        }
		
		public Boolean IsAdProviderAvailable(AdProviders adNetwork)
		{
			return true;
		}

		public Boolean isAdProviderInterstitialFill(AdProviders adNetwork)
		{
			return true;
		}

		public Boolean isAdProviderRewardedFill(AdProviders adNetwork)
		{
			return true;
		}

		public Boolean isAdProviderBannerFill(AdProviders adNetwork)
		{
			return true;
		}
		
		public void HideBanner()
		{
			eventSender.onBannerClosed(String.Empty);
		}
		
		public Boolean IsBannerShowing()
		{
			return false;
		}
		
		public void OnWin()
		{
            // The open event comes before the close result, the same order a real ad produces.
            // "network=0" follows the key=value form of the other payloads.
            eventSender.onInterstitialOpened("network=0");
            eventSender.onAdWinClosedResult(String.Empty);
        }
		
		public void LoadAdFromPriorities(AdPlacementId placement)
		{
		}

        public void ForceLoadAllRewarded()
        {

        }

        public void ForceLoadAllInterstitial()
        {

        }

		public void ShowInterstitial()
		{
            eventSender.onInterstitialOpened("network=0");
            eventSender.onInterstitialClosed(String.Empty);
		}

		public void OnLoaded()
		{
            // Loading is reported as an interstitial that opened and then closed with a load
            // result.
            eventSender.onInterstitialOpened("network=0");
            eventSender.onAdLoadClosedResult(String.Empty);
		}

		public void SetBannerPosition(Int32 position)
		{
			bannerPosition = position;
		}
		
		public Int32 GetBannerPosition()
		{
			return bannerPosition;
		}
		
		public void OnApplicationExit()
		{
            eventSender.onInterstitialOpened("network=0");
            eventSender.onAdExitClosedResult(String.Empty);
        }
		
		public void OnMoreGames()
		{
            eventSender.onInterstitialOpened("network=0");
            // The closed event carries "network=0" here, while ShowInterstitial sends an empty
            // string.
            eventSender.onInterstitialClosed("network=0");
        }
		
		public void SetAdsEnabled(Boolean enabled)
		{
		}
		
		public Boolean IsAdsEnabled()
		{
			// Ads count as disabled and interstitials as unavailable, but rewarded ads count as
			// available. As a result, only the rewarded path can be tried in the editor.
			return false;
		}
		
		public Boolean IsRewardedAdAvailableToShow()
		{
            return true;
        }

		public Boolean IsInterstitialAvailableToShow(AdPlacementId placement)
		{
			return false;
		}
		
		public void ShowRewardedAd()
		{
            eventSender.onRewardedOpened("network=0");
            // FindObjectOfType returns null when the scene has no NativeMessageReceiver. Reading
            // .gameObject then throws.
            GameObject obj = GameObject.FindObjectOfType<NativeMessageReceiver>().gameObject;
            // The rewarded outcome arrives through SendMessage("receive") as a fixed JSON event,
            // not as an eventSender call. Its status is AD_REWARD_NOT_GIVEN, a member of
            // AdListenerEvent.
            obj.SendMessage("receive", "{\"status\" : \"AD_REWARD_NOT_GIVEN\",\"data\" : \"On Ad Closed\",\"id\" : \"6929090483233542888\",\"placement\" : \"Rewarded\",\"date\" : \"2018-02-23T11:46:10-03:00\",\"network\" : \"vungle\",\"type\" : \"AdEvent\"}");
        }
        public void LoadNativeAd(Vector2 adSize)
        {
            // Native ads always report loaded=false and opened=false, and HideNativeAd reports
            // closed=true.
            eventSender.onNativeAdEvent("loaded=false");
        }

        public void ShowNativeAd(Vector2 screenPosition)
        {
            eventSender.onNativeAdEvent("opened=false");
        }

        public void HideNativeAd()
        {
            eventSender.onNativeAdEvent("closed=true");
        }

        public void OnExitIngame()
        {

        }
        
        public void OnEnterIngame()
        {

        }
        public Boolean IsDoubleCoinsAvailable()
        {
            return false;
        }

        public Int32 IsRateAvailable()
        {
            return 0;
        }
        public void SetAdReward(Int32 reward)
        {
        }

        public Int32 GetAdReward()
        {
            return 1;
        }

        public Boolean IsAdRewardAvailable()
        {
            return true;
        }

        public String GetCountry(String country)
        {
            return "US";
        }
    }
}
