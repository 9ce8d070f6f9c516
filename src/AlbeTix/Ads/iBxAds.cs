using UnityEngine;

namespace AlbeTix.Ads {
    /// <summary>
    /// Starts at 2; AlbeTix.CrossPromotion.AdType reuses the name with Banner = 0, so qualify it when
    /// both namespaces are imported.
    /// </summary>
    public enum AdType
    {
        Banner = 2,
        Interstitial = 3,
        Rewarded = 4,
        Native = 5
    };

    public interface iBxAds
    {

        /*
            Start BxAds 2.0
        */
        void OnApplicationPause(bool pause);

        void Start();

        void OnApplicationQuit();

        void OnDestroy();

        void Initialize();

        void ShowHeyzapMediationTestSuite();

        void ShowBanner();

        /// <summary>
        /// These target one AdProviders network rather than going through placement priorities.
        /// </summary>
        void ShowSpecificNetworkInterstitial(AdProviders network);

        void ShowSpecificNetworkRewardedAd(AdProviders network);

        bool IsAdProviderAvailable(AdProviders adNetwork);

        bool isAdProviderInterstitialFill(AdProviders adNetwork);

        bool isAdProviderRewardedFill(AdProviders adNetwork);

        bool isAdProviderBannerFill(AdProviders adNetwork);

        void HideBanner();

        bool IsBannerShowing();

        void OnWin();

        /// <summary>
        /// Loading is keyed by AdPlacementId, whose zero default is Win, not None.
        /// </summary>
        void LoadAdFromPriorities(AdPlacementId placement);

        void ForceLoadAllRewarded();

        void ForceLoadAllInterstitial();

        void ShowInterstitial();

        void OnLoaded();

        void SetBannerPosition(int position); //Bottom  =  0, Top = 1, TopCenter = 2 , Bottom Fuera de pantalla = 3

        int GetBannerPosition();

        void OnApplicationExit();

        void OnMoreGames();

        void SetAdsEnabled(bool enabled);

        bool IsAdsEnabled();

        bool IsRewardedAdAvailableToShow();

        /// <summary>
        /// Interstitial availability depends on placement; the rewarded check takes none.
        /// </summary>
        bool IsInterstitialAvailableToShow(AdPlacementId placement);

        /// <summary>
        /// [Obsolete] without the error flag only warns, so existing callers still compile.
        /// </summary>
        [System.Obsolete("BxAds 1 old implementation")]
        void ShowRewardedAd();

        /// <summary>
        /// Native ads take a size to load and a screen position to show.
        /// </summary>
        void LoadNativeAd(Vector2 adSize);

        void ShowNativeAd(Vector2 screenPosition);

        void HideNativeAd();

        /*
            END BXADS 2.0 METHODS
         */

        [System.Obsolete("Method is deprecated, only use it for compatibility with bxads 1.")]
        void OnExitIngame();

        [System.Obsolete("Method is deprecated, only use it for compatibility with bxads 1.")]
        void OnEnterIngame();
        
        [System.Obsolete("Method is deprecated, only use it for compatibility with bxads 1.")]
        bool IsDoubleCoinsAvailable(); //Mostramos el Double rewarded, si tenemos un double rewarded retornamos true y no mostramos el rewarded y marcamos double rewarded como no disponible, 
                                        //asi nos aseguramos que solo mostremos el rewarded en caso de que el double no este disponible

        [System.Obsolete("Method is deprecated, only use it for compatibility with bxads 1.")]
        int IsRateAvailable(); //Retorna el nivel de mensajes que debemos mostrar, valores de 0 a 4

        [System.Obsolete("Method is deprecated, only use it for compatibility with bxads 1.")]
        void SetAdReward(int reward);

        [System.Obsolete("Method is deprecated, only use it for compatibility with bxads 1.")]
        int GetAdReward();

        [System.Obsolete("Method is deprecated, only use it for compatibility with bxads 1.")]
        bool IsAdRewardAvailable();

        [System.Obsolete("Method is deprecated, only use it for compatibility with bxads 1.")]
        string GetCountry(string country);
    }
}
