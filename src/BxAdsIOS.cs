/*
 * iOS bridge to a native ad library through P/Invoke. Each extern function has a public static
 * wrapper that turns enums into their names with ToString. The iBxAds methods call those wrappers.
 * Many pass a method name such as onAdWinClosedResult as methodReceiver; these are the same names
 * the editor version calls on iGameFlowEvent. Initialize must run before the other calls reach an
 * initialized native side. It registers the receiver object name "BxAds" and then initializes the
 * adapter. A few values, such as the reward amount and double-coins availability, are kept or
 * fixed on the managed side.
 */
using UnityEngine;
using System;
using System.Runtime.InteropServices;
using AlbeTix.Ads;
using AlbeTix;

public class BxAdsIOS : AlbeTix.Ads.iBxAds
{
	/// <summary>
	/// The reward starts at 1. SetAdReward and GetAdReward only read and write this field and never
	/// reach native code.
	/// </summary>
	public Int32 m_reward = 1;

    /// <summary>
    /// "__Internal" tells the runtime that the function is statically linked into the app binary,
    /// which is how iOS plugins are bound.
    /// </summary>
    [DllImport("__Internal")]
    static extern void BxAdsAdapter_init();
    [DllImport("__Internal")]
    static extern void BxAds_init(string gameObjectReceiver);
    [DllImport("__Internal")]
    static extern void BxAds_hello();
    /// <summary>
    /// The native order is event, extraParam, methodReceiver. The wrapper BxAdsOnGameEvent takes
    /// methodReceiver second and reorders the arguments.
    /// </summary>
    [DllImport("__Internal")]
    static extern void BxAds_OnGameEvent(string ev, string extraParam, string methodReceiver);
    [DllImport("__Internal")]
    static extern bool BxAds_IsBannerShowing();
    [DllImport("__Internal")]
    static extern void BxAds_SetBannerPosition(int pos);
    [DllImport("__Internal")]
    static extern int BxAds_GetBannerPosition();
    [DllImport("__Internal")]
    static extern bool BxAds_IsAdsEnabled();
    [DllImport("__Internal")]
    static extern void BxAds_SetAdsEnabled(bool aEnabled);
    [DllImport("__Internal")]
    static extern bool BxAds_IsNetworkAvailable();
    [DllImport("__Internal")]
    static extern bool BxAds_IsAdFill(string adType);
    /// <summary>
    /// The native function returns a bool, but BxAdsShowAd discards it.
    /// </summary>
    [DllImport("__Internal")]
    static extern bool BxAds_ShowAd(string adtype, string methodReceiver);
    [DllImport("__Internal")]
    static extern void BxAds_HideAd(string type, string methodReceiver);
    [DllImport("__Internal")]
    static extern void BxAds_ShowSpecificNetworkAd(string network, string adtype, string methodReceiver);
    [DllImport("__Internal")]
    static extern bool BxAds_IsAdProviderAvailable(string network);
    [DllImport("__Internal")]
    static extern bool BxAds_IsAdProviderFill(string network, string adtype);
    [DllImport("__Internal")]
    static extern string BxAds_GetCountry(String defaultCountry);
	
	public static void BxAdsAdapterInit()
	{
		BxAdsAdapter_init();
	}
	
	public static bool BxAdsIsBannerShowing()
	{
        return BxAds_IsBannerShowing();
	}
	
	public static bool BxAdsIsAdsEnabled()
    {
        return BxAds_IsAdsEnabled();
    }
	
	public static void BxAdsSetAdsEnabled(bool aEnabled)
    {
        BxAds_SetAdsEnabled(aEnabled);
    }
	
	public static void BxAdsInit(String gameObjectReceiver)
	{
		BxAds_init(gameObjectReceiver);
	}
	
	public static void BxAdsOnGameEvent(BxGameEvents ev, String methodReceiver, String extraParam)
	{
		// The arguments are reordered here. For example, BxAdsOnGameEvent(ON_WIN,
		// "onAdWinClosedResult", "") reaches native code as ("ON_WIN", "", "onAdWinClosedResult").
		BxAds_OnGameEvent(ev.ToString(), extraParam, methodReceiver);
	}
	
	public static void BxAdsSetBannerPosition(int pos)
	{
        BxAds_SetBannerPosition(pos);
	}
	
	public static Int32 BxAdsGetBannerPosition()
    {
        return BxAds_GetBannerPosition();
    }
	
	public static void BxAdsHello()
	{
		BxAds_hello();
	}

	public static Boolean BxAdsIsNetworkAvailable()
    {
        return BxAds_IsNetworkAvailable();
    }

	public static void BxAdsShowAd(AdType Type, String methodReceiver)
    {
        // The ad type is sent as its enum name, for example AdType.Banner becomes "Banner".
        // Renaming an AdType member changes what native code receives.
        BxAds_ShowAd(Type.ToString(), methodReceiver);
    }

    public static void BxAdsHideAd(AdType Type, String methodReceiver)
    {
        BxAds_HideAd(Type.ToString(), methodReceiver);
    }

    public static bool BxAdsIsAdFill(AdType adtype)
    {
        return BxAds_IsAdFill(adtype.ToString());
    }
	
	public static void BxAdsShowSpecificNetworkAd(AdProviders network, AdType type, String methodReceiver)
    {
        BxAds_ShowSpecificNetworkAd(network.ToString(), type.ToString(), methodReceiver);
    }

    public static bool BxAdsIsAdProviderAvailable(AdProviders network)
    {
        return BxAds_IsAdProviderAvailable(network.ToString());
    }

    public static bool BxAdsIsAdProviderFill(AdProviders network, AdType type)
    {
        return BxAds_IsAdProviderFill(network.ToString(), type.ToString());
    }

	#region IBxAds implementation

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
		// The receiver name "BxAds" is registered with BxAds_init before BxAdsAdapter_init runs.
		// No other method here calls either init.
		BxAdsInit("BxAds");
		BxAdsAdapterInit();
    }

    public void ShowHeyzapMediationTestSuite()
    {

    }

    public void ShowBanner()
    {
		BxAdsShowAd(AdType.Banner, String.Empty);
    }

    public void ShowSpecificNetworkInterstitial(AdProviders network)
    {
        // Only the specific-network interstitial names a callback, onAdLoseClosedResult. The
        // rewarded variant passes an empty method name.
        BxAdsShowSpecificNetworkAd(network, AdType.Interstitial, "onAdLoseClosedResult");
    }

    public void ShowSpecificNetworkRewardedAd(AdProviders network)
    {
		BxAdsShowSpecificNetworkAd(network, AdType.Rewarded, String.Empty);
    }

    public Boolean IsAdProviderAvailable(AdProviders adNetwork)
    {
        return BxAdsIsAdProviderAvailable(adNetwork);
    }

    public Boolean isAdProviderInterstitialFill(AdProviders adNetwork)
    {
        return BxAdsIsAdProviderFill(adNetwork, AdType.Interstitial);
    }

    public Boolean isAdProviderRewardedFill(AdProviders adNetwork)
    {
        return BxAdsIsAdProviderFill(adNetwork, AdType.Rewarded);
    }

    public Boolean isAdProviderBannerFill(AdProviders adNetwork)
    {
        return BxAdsIsAdProviderFill(adNetwork, AdType.Banner);
    }

    public void HideBanner()
    {
        // Hiding the banner names onBannerClosed as the method to call back.
        BxAdsHideAd(AdType.Banner, "onBannerClosed");
    }

    public Boolean IsBannerShowing()
    {
        return BxAdsIsBannerShowing();
    }

    public void OnWin()
    {
        // OnWin sends ON_WIN with onAdWinClosedResult. ShowInterstitial also names
        // onAdWinClosedResult, so both lead to the same callback.
        BxAdsOnGameEvent(BxGameEvents.ON_WIN, "onAdWinClosedResult", String.Empty);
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
        BxAdsShowAd(AdType.Interstitial, "onAdWinClosedResult");
    }

    public void OnLoaded()
    {
        BxAdsOnGameEvent(BxGameEvents.ON_LOADED, "onAdLoadClosedResult", String.Empty);
    }

    public void SetBannerPosition(Int32 position)
    {
        BxAdsSetBannerPosition(position);
    }

    public Int32 GetBannerPosition()
    {
        return BxAdsGetBannerPosition();
    }

    public void OnApplicationExit()
    {
        // OnApplicationExit and OnMoreGames both name onInterstitialOpened as the receiver, not a
        // closed-result method.
        BxAdsOnGameEvent(BxGameEvents.ON_EXIT, "onInterstitialOpened", String.Empty);
    }

    public void OnMoreGames()
    {
		BxAdsOnGameEvent(BxGameEvents.ON_MORE_GAME, "onInterstitialOpened", String.Empty);
    }

    public void SetAdsEnabled(Boolean enabled)
    {
        BxAdsSetAdsEnabled(enabled);
    }

    public Boolean IsAdsEnabled()
    {
        return BxAdsIsAdsEnabled();
    }

    public Boolean IsRewardedAdAvailableToShow()
    {
        // Rewarded availability is the rewarded fill state. IsInterstitialAvailableToShow ignores
        // its placement and checks the interstitial fill state.
        return BxAdsIsAdFill(AdType.Rewarded);
    }

	public Boolean IsInterstitialAvailableToShow(AdPlacementId placement)
	{
		return BxAdsIsAdFill(AdType.Interstitial);
	}

    public void ShowRewardedAd()
    {
		BxAdsShowAd(AdType.Rewarded, String.Empty);
    }

    /// <summary>
    /// LoadNativeAd makes no native call. ShowNativeAd ignores screenPosition and sends only the
    /// Native type.
    /// </summary>
    public void LoadNativeAd(Vector2 adSize)
    {
        
    }

    public void ShowNativeAd(Vector2 screenPosition)
    {
        BxAdsShowAd(AdType.Native, String.Empty);
    }

    public void HideNativeAd()
    {
        BxAdsHideAd(AdType.Native, String.Empty);
    }

    public void OnExitIngame()
    {
		// Scene events send "Game" as extraParam with an empty receiver, so native code gets
		// ("ON_EXIT_SCENE", "Game", "").
		BxAdsOnGameEvent(BxGameEvents.ON_EXIT_SCENE, String.Empty, "Game");
    }
    
    public void OnEnterIngame()
    {
		BxAdsOnGameEvent(BxGameEvents.ON_ENTER_SCENE, String.Empty, "Game");
	}
    public Boolean IsDoubleCoinsAvailable()
    {
        // Double coins count as available on every call, and IsRateAvailable returns 0 on every
        // call, without asking native code.
        return true;
    }

    public Int32 IsRateAvailable()
    {
        return 0;
    }
    public void SetAdReward(Int32 reward)
    {
		m_reward = reward;
    }

    public Int32 GetAdReward()
    {
        return m_reward;
    }

    public Boolean IsAdRewardAvailable()
    {
        // Reward availability is the same as rewarded fill.
        return IsRewardedAdAvailableToShow();
    }

    public String GetCountry(String country)
    {
        // The argument is ignored. Native code always receives "US" as the default country.
        return BxAds_GetCountry("US");
    }

    #endregion

}
