/*
 * Android bridge that turns each ad call into a static call on the Java class held in
 * androidClass. Unity lifecycle callbacks, pause and resume, ad display, fill queries and game
 * results each become one CallStatic with a fixed Java method name. Enum arguments cross the
 * bridge as names or as ints. Initialize gives the Java side the current Activity and the Unity
 * object name. It runs the full initialize only once and afterwards only updates the name. Some
 * queries return fixed values without calling Java.
 */
using UnityEngine;
using System;
using AlbeTix.Ads;

namespace AlbeTix
{
    public class BxAds2Android : AbstractBxAdsAndroid
    {
        public BxAds2Android(String name, string androidClassName) : base(name, androidClassName)
        {

        }

        /// <summary>
        /// The lifecycle names are shifted by one step: Start sends onStart, OnDestroy sends
        /// onStop, and OnApplicationQuit sends onDestroy.
        /// </summary>
        override public void Start()
        {
            androidClass.CallStatic("onStart");
        }

        override public void OnDestroy()
        {
            androidClass.CallStatic("onStop");
        }

        override public void OnApplicationQuit()
        {
            androidClass.CallStatic("onDestroy");
        }

        /// <summary>
        /// A pause of true sends onPause. False sends onResume, so the same Unity callback handles
        /// both directions.
        /// </summary>
        override public void OnApplicationPause(bool pause)
        {
            if (pause)
            {
                androidClass.CallStatic("onPause");
            }
            else
            {
                androidClass.CallStatic("onResume");
            }
        }

        override public void Initialize()
        {
            // UnityPlayer.currentActivity is the standard way to get the running Android Activity
            // from Unity. The Java SDK needs it for the first initialize.
            AndroidJavaClass UnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject currentActivity = UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity");

            // If the Java side reports that it is already initialized, initialize is not run a
            // second time. A repeat Initialize, for example from a new scene, only re-points the
            // object name through setUnityObjName.
            if (androidClass.CallStatic<bool>("isInitialized") == false)
            {
                // The AndroidJavaObject that initialize returns is discarded. Only the side effect
                // on the Java side matters here.
                androidClass.CallStatic<AndroidJavaObject>("initialize", currentActivity, name);
            }
            else
            {
                androidClass.CallStatic("setUnityObjName", name);
            }
        }

        override public void ShowHeyzapMediationTestSuite()
        {
            androidClass.CallStatic("showHeyzapMediationTestSuite");
        }

        //Ad Domain

        override public void ShowBanner()
        {
            androidClass.CallStatic("showBanner");
        }

        /// <summary>
        /// The network is sent as its enum member name, not its number, so renaming an AdProviders
        /// member changes the string Java receives.
        /// </summary>
        override public void ShowSpecificNetworkInterstitial(AdProviders network)
        {
            androidClass.CallStatic("showInterstitialByNetworkId", network.ToString());
        }

        override public void ShowSpecificNetworkRewardedAd(AdProviders network)
        {
            androidClass.CallStatic("showRewardedAdbyNetworkId", network.ToString());
        }

        /// <summary>
        /// The Java method isAdProviderInitialized answers "available". Each provider query passes
        /// the network's enum name and returns the Java boolean unchanged.
        /// </summary>
        public Boolean IsAdProviderAvailable(AdProviders adNetwork)
        {
            return androidClass.CallStatic<bool>("isAdProviderInitialized", adNetwork.ToString());
        }

        public Boolean isAdProviderInterstitialFill(AdProviders adNetwork)
        {
            return androidClass.CallStatic<bool>("isAdProviderInterstitialFill", adNetwork.ToString());
        }

        public Boolean isAdProviderRewardedFill(AdProviders adNetwork)
        {
            return androidClass.CallStatic<bool>("isAdProviderRewardedFill", adNetwork.ToString());
        }

        public Boolean isAdProviderBannerFill(AdProviders adNetwork)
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

        public Boolean IsBannerShowing()
        {
            return androidClass.CallStatic<bool>("isBannerShowing");
        }

        /// <summary>
        /// OnWin and OnLose send the same argument-free onGameOver call.
        /// </summary>
        override public void OnWin()
        {
            androidClass.CallStatic("onGameOver");
        }

        /// <summary>
        /// The placement is cast to int, so Java receives the enum's numeric value. Reordering or
        /// renumbering AdPlacementId changes what Java sees.
        /// </summary>
        override public void LoadAdFromPriorities(AdPlacementId placement)
        {
            androidClass.CallStatic("loadAdFromPriorities", (int)placement);
        }

        override public void ForceLoadAllRewarded()
        {
            androidClass.CallStatic("loadAllRewardedAds");
        }

        override public void ForceLoadAllInterstitial()
        {
            androidClass.CallStatic("loadAllInterstitialAds");
        }

        override public void ShowInterstitial()
        {
            // The Win placement is used on every call, so Java receives Win's numeric value
            // however ShowInterstitial was reached.
            AdPlacementId placement = AlbeTix.Ads.AdPlacementId.Win;
            androidClass.CallStatic("showInterstitial", (int)placement);
        }

        override public void OnLoaded()
        {
            androidClass.CallStatic("onLoaded");
        }

        override public void SetBannerPosition(Int32 position)
        {
            androidClass.CallStatic("setBannerPosition", position);
        }

        override public Int32 GetBannerPosition()
        {
			return androidClass.CallStatic<int>("getBannerPosition");
        }

        override public void OnApplicationExit()
        {
            androidClass.CallStatic("onApplicationExit");
        }

        override public void OnMoreGames()
        {
            androidClass.CallStatic("onMoreGames");
        }

        override public void SetAdsEnabled(Boolean enabled)
        {
            androidClass.CallStatic("setAdsEnabled", enabled);
        }

        public Boolean IsAdsEnabled()
        {
            return androidClass.CallStatic<bool>("isAdsEnabled");
        }

        public Boolean IsRewardedAdAvailableToShow()
        {
            return androidClass.CallStatic<bool>("isRewardedAdAvailableToShow");
        }

        public Boolean IsInterstitialAvailableToShow(AlbeTix.Ads.AdPlacementId placement)
        {
            return androidClass.CallStatic<bool>("isInterstitialAvailableToShow", (int)placement);
        }

        override public void ShowRewardedAd()
        {
            androidClass.CallStatic("showRewardedAd");
        }

        /// <summary>
        /// Casting to int truncates toward zero. For example, a size of 320.9 by 50.5 is sent as
        /// 320 by 50.
        /// </summary>
        public void LoadNativeAd(Vector2 adSize, System.Action<Boolean> callback)
        {
            androidClass.CallStatic("loadNativeAd", (int)adSize.x, (int)adSize.y);
        }

        public void ShowNativeAd(Vector2 screenPosition, System.Action<Boolean> opened, System.Action closed)
        {
            // The screen position is truncated in the same way. For example, (10.7, 99.2) becomes
            // (10, 99).
            androidClass.CallStatic("showNativeAd",(int)screenPosition.x,(int)screenPosition.y);
        }

        public void HideNativeAd(System.Action callback)
        {
            androidClass.CallStatic("hideNativeAd");
        }

        override public void OnLose()
        {
            androidClass.CallStatic("onGameOver");
        }

        override public void OnExitIngame()
        {

        }

        override public void OnEnterIngame()
        {
            
        }

        /// <summary>
        /// This answers false without asking Java. IsRateAvailable, GetAdReward and
        /// IsAdRewardAvailable also return the fixed values 0, 1 and false.
        /// </summary>
        public Boolean IsDoubleCoinsAvailable()
        {
            return false;
        }

        override public Int32 IsRateAvailable()
        {
            return 0;
        }
        override public void SetAdReward(Int32 reward)
        {
            //dummy
        }

        override public Int32 GetAdReward()
        {
            return 1;
        }

        public Boolean IsAdRewardAvailable()
        {
            return false;
        }

        /// <summary>
        /// The argument is ignored, and "EN" is returned on every call.
        /// </summary>
        override public String GetCountry(String country)
        {
            return "EN";
        }

        public void OnLoaded(System.Action callback)
        {
            //dummy
        }
    }
}
