/*
 * Forwards the iBxAds ad calls to a Java adapter class on Android through Unity's JNI bridge. Most
 * members call a static method on that class, pass enum values as names or integers, and return
 * the Java result unchanged. The androidClass property resolves the class on first use from the
 * name given to the constructor, then caches it for later calls. Lifecycle hooks, the banner and
 * network-specific show methods, and the members grouped at the end are empty or return fixed
 * values, for subclasses to override.
 */
using UnityEngine;
using AlbeTix.Ads;

namespace AlbeTix {
	public class AbstractBxAdsAndroid : iBxAds {

        /// <summary>
        /// Cache for the resolved Java class; it stays null until androidClass is first read.
        /// </summary>
        protected AndroidJavaObject _androidClass;
        protected string name;
        /// <summary>
        /// The constructor overwrites this initializer with its androidName argument before any
        /// call can read it.
        /// </summary>
        protected string androidClassName = "com.bridadex.unity.UnityAdapter";
        protected AndroidJavaObject androidClass
        {
            get
            {
                // Stores an AndroidJavaClass behind an AndroidJavaObject reference; the CallStatic
                // calls below work through it.
                if (_androidClass == null)
                    _androidClass = new AndroidJavaClass(androidClassName);

                return _androidClass;
            }
        }

        public AbstractBxAdsAndroid(string name, string androidName)
        {
            this.name = name;
            this.androidClassName = androidName;
        }


        public virtual void Start()
        {
        }

        public virtual void OnDestroy()
        {
        }

        public virtual void OnApplicationQuit()
        {
        }

        public virtual void OnApplicationPause(bool pause)
        {
        }

        public virtual void Initialize()
        {
            AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
        }

        public virtual void ShowHeyzapMediationTestSuite()
        {
            
        }

        public virtual void ShowBanner()
        {
        }

        public virtual void ShowSpecificNetworkInterstitial(AdProviders network)
        {
        }

        public virtual void ShowSpecificNetworkRewardedAd(AdProviders network)
        {
        }

        /// <summary>
        /// Returns true for every provider without asking the Java side, unlike the fill checks
        /// below.
        /// </summary>
        public virtual bool IsAdProviderAvailable(AdProviders adNetwork)
        {
            return true;
        }

        public virtual bool isAdProviderInterstitialFill(AdProviders adNetwork)
        {
            // The provider is sent as its enum member name from ToString, so the Java side must
            // accept the same spelling.
            return androidClass.CallStatic<bool>("isAdProviderInterstitialFill", adNetwork.ToString());
        }

        public virtual bool isAdProviderRewardedFill(AdProviders adNetwork)
        {
            return androidClass.CallStatic<bool>("isAdProviderRewardedFill", adNetwork.ToString()); ;
        }

        public virtual bool isAdProviderBannerFill(AdProviders adNetwork)
        {
            return androidClass.CallStatic<bool>("isAdProviderBannerFill", adNetwork.ToString()); ;
        }

        public virtual void HideBanner()
        {
           androidClass.CallStatic("hideBanner");
        }

        public virtual bool IsBannerShowing()
        {
            return androidClass.CallStatic<bool>("isBannerShowing");
        }

        public virtual void OnWin()
        {
           // Sends the same onGameOver call as OnLose, so the Java side receives no win or loss
           // distinction.
           androidClass.CallStatic("onGameOver");

        }

        public virtual void LoadAdFromPriorities(AdPlacementId placement)
        {
            // The placement is sent as its underlying integer, so renumbering AdPlacementId
            // changes what the Java side receives.
            androidClass.CallStatic("loadAdFromPriorities", (int)placement);
        }

        public virtual void ForceLoadAllRewarded()
        {
            androidClass.CallStatic("loadAllRewardedAds");
        }

        public virtual void ForceLoadAllInterstitial()
        {
            androidClass.CallStatic("loadAllInterstitialAds");
        }

        public virtual void ShowInterstitial()
        {
            // Always uses the Win placement, whatever game event led to the call.
            var placement = AdPlacementId.Win;
            androidClass.CallStatic("showInterstitial", (int)placement);

        }

        public virtual void OnLoaded()
        {
            androidClass.CallStatic("onLoaded");
        }

        public virtual void SetBannerPosition(int position)
        {
            // The position integer is passed through as is, with no range check on this side.
            androidClass.CallStatic("setBannerPosition", position);
        }        

        public virtual int GetBannerPosition()
        {
            return androidClass.CallStatic<int>("getBannerPosition");
        }

        public virtual void OnApplicationExit()
        {
            androidClass.CallStatic("onApplicationExit");
        }

        public virtual void OnMoreGames()
        {
            androidClass.CallStatic("onMoreGames");
        }

        public virtual void SetAdsEnabled(bool enabled)
        {
            // The flag is kept by the Java adapter, and IsAdsEnabled reads it back from there.
            androidClass.CallStatic("setAdsEnabled", enabled);
        }

        public virtual bool IsAdsEnabled()
        {
            return androidClass.CallStatic<bool>("isAdsEnabled");
        }

        public virtual bool IsRewardedAdAvailableToShow()
        {
            return androidClass.CallStatic<bool>("isRewardedAdAvailableToShow");
        }

        public virtual bool IsInterstitialAvailableToShow(AdPlacementId placement)
        {
            return androidClass.CallStatic<bool>("isInterstitialAvailableToShow", (int)placement);
        }        

        public virtual void LoadNativeAd(Vector2 adSize)
        {
            // The float size is cast to int, which truncates toward zero, so a width of 320.7 is
            // sent as 320.
            androidClass.CallStatic("loadNativeAd", (int)adSize.x, (int)adSize.y);
        }

        public virtual void ShowNativeAd(Vector2 screenPosition)
        {
            // The screen position is truncated the same way before it is sent.
            androidClass.CallStatic("showNativeAd", (int)screenPosition.x, (int)screenPosition.y);
        }

        public virtual void HideNativeAd()
        {
            androidClass.CallStatic("hideNativeAd");
        }

        public virtual void OnLose()
        {
            androidClass.CallStatic("onGameOver");
        }
        
        /// <summary>
        /// BxAds 1 members of iBxAds; the Android plugin classes override them.
        /// </summary>
        public virtual void ShowRewardedAd() { }
        /// <summary>
        /// Default no-ops and fixed results: rating availability returns 0, reward queries return 0
        /// or false, and GetCountry returns its argument unchanged.
        /// </summary>
        public virtual void OnEnterIngame() { }
        public virtual void OnExitIngame() { }
        public virtual bool IsDoubleCoinsAvailable() { return false; }
        public virtual int IsRateAvailable() { return 0; }
        public virtual void SetAdReward(int reward) { }
        public virtual int GetAdReward() { return 0; }
        public virtual bool IsAdRewardAvailable() { return false; }
        public virtual string GetCountry(string country) { return country; }

        /// <summary>
        /// Returns the Java class name passed to the constructor.
        /// </summary>
        public virtual string GetClassName()
        {
            return androidClassName;
        }
    }
}
