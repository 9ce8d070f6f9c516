namespace AlbeTix
{
	using System;
	using System.Collections.Generic;
	using System.Collections;

	using UnityEngine;

	using AlbeTix.Ads;
	using RalreZo;

	public class BxAds : MonoBehaviour, iGameFlowEvent
	{
        public string debugPrioritiesUI;


        private bool finishLoading;
        public bool debugging
        {
            get { return m_debug; }
            set { m_debug = value; }
        }
        public bool autoHandleAppEvents
        {
            get { return m_autoHandleAppEvents; }
            set { m_autoHandleAppEvents = value; }
        }
        public iBxAds PlatformDependentCode
        {
            get { return platformDependentCode; }
            set { platformDependentCode = value; }
        }

		public static BxAds instance
		{
			get
				{
					if(m_instance == null)
					{
						m_instance = FindObjectOfType<BxAds>();
					}
					if(m_instance == null)
					{
						Debug.LogError("There is no instance of BxAds on the Scene!!");
					}
					return m_instance;
				}
		}

        public event Action<AdPlacementId> adShowRequested;

        private static BxAds m_instance;

        private iBxAds platformDependentCode;
        [SerializeField]
        private bool m_debug;
        [SerializeField]
        private bool m_autoHandleAppEvents;
        private bool m_forceLoadRewardedLocked;
        [SerializeField]
        private float m_forceLoadRewardedTimeThreshold = 60.0f;
        private bool m_forceLoadInterstitialLocked;
        [SerializeField]
        private float m_forceLoadInterstitialTimeThreshold = 60.0f;

        private bool m_rewardedAdReturnedCallback;
        private bool m_rewardedAdShouldReward;
        //Reward amount from last rewarded callback
        private double m_rewardAmount;
        private bool m_rewardedCompleted;
        private AdProviders m_lastProvider;

        private Action m_bannerClosedCallback;
        private Action m_bannerOpenedCallback;

        private Action<bool> m_loadNativeAdCallback;
        private Action<bool> m_showNativeAdCallback;
        private Action m_closeNativeAdCallback;
        private Action<AdProviders> m_interstitialOpenedCallback;
        private Action<AdProviders> m_interstitialClosedCallback;
        // Old input callback, kept for backwards compatibility
        private Action m_interstitialClosedCallbackOld;
        private Action<AdProviders> m_rewardedOpenedCallback;
        private Action<double> m_rewardedSuccessCallback;
        private Action<AdProviders> m_rewardedClosedCallback;
        // Old input callback, kept for backwards compatibility
        private Action<bool> m_rewardedClosedCallbackOld;

        private Coroutine m_CallShowAdCoroutine;
        private float m_adFrecuency = 1.0f;
        private Action m_CallbackShowAd;
        private Action<bool> m_CallbackRewarded;
        private bool m_GivePrize;
        private bool m_IsCheckCallCallback;
        private bool m_IsCheckCallCallbackFromFocus;
        [SerializeField]
        private int m_TimeForceCallback = 10;
        [SerializeField]
        private int m_startGameTimeoutSeconds = 5;
        public GeneralConfig Config { get; private set; }
        public void Awake()
		{
            if (instance == this)
            {
                Initialize();
            }
            else
            {
                Destroy(gameObject);
            }
        }

        public void Start()
        {
            if(this.m_autoHandleAppEvents)
            {
                platformDependentCode.Start();
            }
        }

        public void OnDestroy()
        { 
            if(this.m_autoHandleAppEvents)
            {
                platformDependentCode.OnDestroy();
            }
        }

        private void OnApplicationQuit()
        {
            if(this.m_autoHandleAppEvents)
            {
                platformDependentCode.OnApplicationQuit();
            }
        }

        public void OnApplicationPause(bool pause)
        {
            if(this.m_autoHandleAppEvents)
            {
                platformDependentCode.OnApplicationPause(pause);
            }
        }

        public void Initialize()
        {
            if(this.debugging)
            {
                Debug.Log("BxAds.Initialize()");
            }
            this.Config = new GeneralConfig { StartGameTimeoutSeconds = m_startGameTimeoutSeconds };
            this.platformDependentCode = new BxAds1Android("BxAds", "com.bridadex.BxAds");
            this.platformDependentCode.Initialize();
        }

        public void ShowHeyzapMediationTestSuite()
        {
            this.platformDependentCode.ShowHeyzapMediationTestSuite();
        }

        public void ShowBanner()
        {
            if(this.debugging)
            {
                Debug.Log(string.Format("BxAds.ShowBanner()"));
            }
            platformDependentCode.ShowBanner();
        }

        public void ShowSpecificNetworkInterstitial(AdProviders network)
        {
            ShowSpecificNetworkInterstitial(network, null, null);
        }

        public void ShowSpecificNetworkInterstitial(AdProviders network, System.Action<AdProviders> opened, System.Action<AdProviders> closed)
        {
            if(this.debugging)
            {
                Debug.Log(string.Format("BxAds.ShowSpecificNetworkInterstitial({0})", network));
            }
            this.m_interstitialOpenedCallback = opened;
            this.m_interstitialClosedCallback = closed;
            platformDependentCode.ShowSpecificNetworkInterstitial(network);
        }

        public void ShowSpecificNetworkRewardedAd(AdProviders network, System.Action<AdProviders> opened, System.Action<AdProviders> closed)
        {
            if(this.debugging)
            {
                Debug.Log(string.Format("BxAds.ShowSpecificNetworkRewardedAd({0})", network));
            }
            this.m_rewardedOpenedCallback = opened;
            this.m_rewardedClosedCallback = closed;
            platformDependentCode.ShowSpecificNetworkRewardedAd(network);
        }

        public bool IsAdProviderAvailable(AdProviders adNetwork)
        {
            if(this.debugging)
            {
                Debug.Log("BxAds.IsAdProviderAvailable " + adNetwork.ToString());
            }
            return platformDependentCode.IsAdProviderAvailable(adNetwork);
        }

        public bool isAdProviderInterstitialFill(AdProviders adNetwork)
        {
            if(this.debugging)
            {
                Debug.Log("BxAds.isAdProviderInterstitialFill " + adNetwork.ToString());
            }
            return platformDependentCode.isAdProviderInterstitialFill(adNetwork);
        }

        public bool isAdProviderRewardedFill(AdProviders adNetwork)
        {
            if(this.debugging)
            {
                Debug.Log("BxAds.isAdProviderRewardedFill " + adNetwork.ToString());
            }
            return platformDependentCode.isAdProviderRewardedFill(adNetwork);
        }

        public bool isAdProviderBannerFill(AdProviders adNetwork)
        {
            if(this.debugging)
            {
                Debug.Log("BxAds.isAdProviderBannerFill " + adNetwork.ToString());
            }
            return platformDependentCode.isAdProviderBannerFill(adNetwork);
        }

        public void HideBanner()
        {
            HideBanner(null);
        }

        /**
		 * Hide banner ad (BxAds 1)
		 **/
		public void HideBanner(Action closed)
        {
			if( debugging )
			{
				Debug.Log("BxAds.HideBanner");
			}
            m_bannerClosedCallback = closed;
            platformDependentCode.HideBanner();
		}

        /**
         * Show banner ad
         **/
        public void ShowBanner(Action opened)
        {
            if (debugging)
            {
                Debug.Log("BxAds.ShowBanner");
            }
            this.m_bannerOpenedCallback = opened;
            platformDependentCode.ShowBanner();
        }

        /**
         * Check if a banner ad is open
         **/
        public bool IsBannerShowing()
        {
            if (debugging)
            {
                Debug.Log("BxAds.IsBannerShowing");
            }
            return platformDependentCode.IsBannerShowing();
        }

        /**
		 * Show ad on game won (BxAds 2)
		 **/
		public void OnWin(Action<AdProviders> closed)
        {
            OnWin(null, closed);
        }

        /**
		 * Show ad on game won (BxAds 1)
		 **/
		[Obsolete("Aldero ads 1 compatible only")]
		public void OnWin(Action closed)
		{
			if(debugging)
			{
				Debug.Log("BxAds.OnWin");
			}
            this.m_interstitialClosedCallbackOld = closed;
            this.m_CallbackShowAd = closed;
            StartForceCallbackAdWhenShow();

            if ( this.ShouldAdBeShownByFrecuency() )
            {
                platformDependentCode.OnWin();
            }
            else
            {
                Debug.Log("BxAds.OnWin().AdSkipped");
                onAdWinClosedResult(string.Empty);
            }
        }
	
		/**
		 * Show ad on game won (BxAds 2)
		 **/
		public void OnWin(Action<AdProviders> opened, Action<AdProviders> closed)
        {
			if(debugging)
			{
				Debug.Log("BxAds.OnWin");
			}

            this.m_interstitialOpenedCallback = opened;
            this.m_interstitialClosedCallback = closed;
			if( this.ShouldAdBeShownByFrecuency() )
			{
                platformDependentCode.OnWin();
			}
			else
			{
                Debug.Log("BxAds.OnWin().AdSkipped");
                onAdWinClosedResult(string.Empty);
			}
		}

        /**
         * Use OnWin instead
         **/
        [Obsolete("Use OnWin instead")]
		public void OnLose(Action closed)
		{
			OnWin(closed);
		}
        
		/**
		 * Same as OnWin
		 **/
		[Obsolete("Use OnWin instead")]
		public void OnLose(Action<AdProviders> closed)
        {
            OnLose(null, closed);
        }
     
		/**
		 * Same as OnWin
		 **/
		[Obsolete("Use OnWin instead")]
        public void OnLose(Action<AdProviders> opened, Action<AdProviders> closed)
        {
            OnWin(opened, closed);
        }

        public void LoadAdFromPriorities(AdPlacementId placement)
        {
            if (debugging)
            {
                Debug.Log("BxAds.LoadAdFromPriorities: " + placement.ToString());
            }
            platformDependentCode.LoadAdFromPriorities(placement);
        }

        public void ForceLoadAllRewarded()
        {
            if (debugging)
            {
                Debug.Log("BxAds.forceRewarded");
            }
            if (m_forceLoadRewardedLocked)
            {
                Debug.Log("BxAds.ForceLoadAllRewarded.Locked");
                return;
            }
            m_forceLoadRewardedLocked = true;
            StartCoroutine(UnlockForceLoadRewarded(m_forceLoadRewardedTimeThreshold));
            platformDependentCode.ForceLoadAllRewarded();
        }

        private IEnumerator UnlockForceLoadRewarded(float time)
        {
            yield return new WaitForSeconds(time);
            m_forceLoadRewardedLocked = false;
        }

        public void ForceLoadAllInterstitial()
        {
            if (debugging)
            {
                Debug.Log("BxAds.ForceLoadAllInterstitial");
            }
            if (m_forceLoadInterstitialLocked)
            {
                Debug.Log("BxAds.ForceLoadAllInterstitial.Locked");
                return;
            }
            m_forceLoadInterstitialLocked = true;
            StartCoroutine(UnlockForceLoadInterstitial(m_forceLoadInterstitialTimeThreshold));
            platformDependentCode.ForceLoadAllInterstitial();
        }

        private IEnumerator UnlockForceLoadInterstitial(float time)
        {
            yield return new WaitForSeconds(time);
            m_forceLoadInterstitialLocked = false;
        }

        public void ShowInterstitial(Action<AdProviders> opened, Action<AdProviders> closed)
        {
            this.m_interstitialOpenedCallback = opened;
            this.m_interstitialClosedCallback = closed;
            platformDependentCode.ShowInterstitial();
        }

        /**
		 * Show ad on level loaded (BxAds 1)
		 **/
		public void OnLoaded(Action callback)
        {
            if (debugging)
            {
                Debug.Log("BxAds.OnLoaded()");
            }
            this.m_interstitialClosedCallbackOld = callback;
            if ( this.ShouldAdBeShownByFrecuency() )
			{
                platformDependentCode.OnLoaded();
			}
			else
			{
                onAdLoadClosedResult(string.Empty);
			}
		}

        /**
		 * Show ad on level loaded (BxAds 2)
		 **/
		public void OnLoaded(Action<AdProviders> opened, Action<AdProviders> closed)
        {
            if (debugging)
            {
                Debug.Log("BxAds.OnLoaded()");
            }
            this.m_interstitialOpenedCallback = opened;
            this.m_interstitialClosedCallback = closed;
            if ( this.ShouldAdBeShownByFrecuency() )
			{
                platformDependentCode.OnLoaded();
			}
			else
			{
                onAdLoadClosedResult(string.Empty);
			}
		}

        /**
		 * Set banner position (BxAds 1)
		 **/
		public void SetBannerPosition(int position)
        {
            if(this.debugging)
			{
				Debug.Log("BxAds.SetBannerPosition(" + position + ")");
			}
            platformDependentCode.SetBannerPosition(position);
        }

        /**
		 * Get banner position (BxAds 1)
		 **/
		public int GetBannerPosition()
        {
            if(this.debugging)
			{
				Debug.Log("BxAds.GetBannerPosition()");
			}
            return platformDependentCode.GetBannerPosition();
        }

        /**
		 * Show interstitial when exiting the app (BxAds 1)
		 **/
		public void OnApplicationExit(Action closed)
        {
            if(this.debugging)
			{     
				Debug.Log("BxAds.OnApplicationExit()");
			}
            this.m_interstitialClosedCallbackOld = closed;
            if( this.ShouldAdBeShownByFrecuency() )
			{
                platformDependentCode.OnApplicationExit();
			}
			else
			{
				Debug.Log("BxAds.OnExit().AdSkipped");
                this.onAdExitClosedResult(string.Empty);
			}
		}

        /**
		 * Show interstitial when exiting the app (BxAds 2)
		 **/
		public void OnApplicationExit(Action<AdProviders> closed)
        {
            OnApplicationExit(null, closed);
        }

        /**
         * Show interstitial when exiting the app (BxAds 2)
         **/
		public void OnApplicationExit(Action<AdProviders> opened, Action<AdProviders> closed)
        {
            if(this.debugging)
			{     
				Debug.Log("BxAds.OnApplicationExit()");
			}
            this.m_interstitialOpenedCallback = opened;
            this.m_interstitialClosedCallback = closed;
            if( this.ShouldAdBeShownByFrecuency() )
			{
                platformDependentCode.OnApplicationExit();
			}
			else
			{
				Debug.Log("BxAds.OnExit().AdSkipped");
                this.onAdExitClosedResult(string.Empty);
			}
		}

        /**
         * Show interstitial on more games (BxAds 2)
         **/
        public void OnMoreGames(Action<AdProviders> opened, Action<AdProviders> closed)
        {
            if (this.debugging)
            {
                Debug.Log("BxAds.OnMoreGames()");
            }
            this.m_interstitialOpenedCallback = opened;
            this.m_interstitialClosedCallback = closed;
            platformDependentCode.OnMoreGames();
        }

        /**
		 * Enable or disable ads (BxAds 1)
		 **/
		public void SetAdsEnabled(bool enabled)
        {
			if( this.debugging )
			{     
				Debug.Log("BxAds.SetAdsEnabled()");
			}	
            platformDependentCode.SetAdsEnabled(enabled);
        }

        /**
		 * Check if ads are enabled (BxAds 1)
		 **/
		public bool IsAdsEnabled()
        {
            if( this.debugging )
			{     
				Debug.Log("BxAds.IsAdsEnabled()");
			}
			return platformDependentCode.IsAdsEnabled();
        }

        /**
		 * Check if rewarded ad is available to show (BxAds 1)
		 **/
		public bool IsRewardedAdAvailableToShow()
        {
            if (this.debugging)
			{     
				Debug.Log("BxAds.IsRewardedAdAvailableToShow()");
			}
			if (!IsConnectionAvailable())
			{
				return false;
			}
            return platformDependentCode.IsRewardedAdAvailableToShow();
        }

        /**
		 * Check if an internet connection is available
		 **/
		public bool IsConnectionAvailable()
		{
			if( Application.internetReachability == NetworkReachability.NotReachable )
			{
				return false;
			}
			return true;
		}

        /**
		 * Check if interstitial placement is available to show (BxAds 1)
		 **/
		public bool IsInterstitialAvailableToShow(AdPlacementId placement = AdPlacementId.Loaded)
        {
            if(this.debugging)
			{     
				Debug.Log("BxAds.IsInterstitialAvailableToShow()");
			}			
            return platformDependentCode.IsInterstitialAvailableToShow(placement);
        }

        /**
		 * Show Rewarded Ad (BxAds 1)
		 **/
		public void ShowRewardedAd(Action<bool> callback)
        {
			if(this.debugging)
			{
				Debug.Log("BxAds.ShowRewardedAd()");
			}
			if (callback != null)
			{
                this.m_rewardedClosedCallbackOld = callback;
                m_CallbackRewarded = callback;
                StartForceCallbackAdWhenShow();
			}
            platformDependentCode.ShowRewardedAd();
        }

        /**
		 * Show a Rewarded Ad (BxAds 2)
		 **/
		public void ShowRewardedAd(Action<AdProviders> closed, Action<double> rewarded)
        {
            ShowRewardedAd(null, closed, rewarded);
        }

        /**
        * Show a Rewarded Ad (BxAds 2)
        **/
        public void ShowRewardedAd(Action<AdProviders> opened, Action<AdProviders> closed, Action<double> rewarded)
		{
			if(this.debugging)
			{
				Debug.Log("BxAds.ShowRewardedAd()");
			}
			this.m_rewardedAdReturnedCallback = false;
			this.m_rewardedAdShouldReward = false;
            this.m_rewardedClosedCallback = closed;
            this.m_rewardedOpenedCallback = opened;
            this.m_rewardedSuccessCallback = rewarded;
			platformDependentCode.ShowRewardedAd();
		}

		/**
		 * Show a Rewarded Ad (BxAds 2)
		 **/
		public void ShowRewardedAd(Action<bool, double, AdProviders> closed)
        {
            ShowRewardedAd(null, closed);
        }

        /**
        * Show a Rewarded Ad (BxAds 2)
        **/
        public void ShowRewardedAd(Action<AdProviders> opened, Action<bool, double, AdProviders> closed)
        {
			if(this.debugging)
			{
				Debug.Log("BxAds.ShowRewardedAd");
			}
			m_rewardedAdReturnedCallback = false;
			m_rewardedAdShouldReward = false;
            m_rewardedOpenedCallback = opened;
            platformDependentCode.ShowRewardedAd();
			StartCoroutine(RewardedAdCallbackRoutine(closed));
		}

		private IEnumerator RewardedAdCallbackRoutine(Action<bool, double, AdProviders> callback)
		{
			while (!m_rewardedAdReturnedCallback)
			{
				yield return null;
			}
			float t = 0.5f;
			while( t > 0.0f && !m_rewardedAdShouldReward ) {
				t -= Time.deltaTime;
				yield return null;
			}
			if (callback != null)
			{
				callback(m_rewardedAdShouldReward, m_rewardAmount, m_lastProvider);
			}
		}

		/**
		 * Load a native ad (BxAds 1)
		 **/
		public void LoadNativeAd(Vector2 adSize, Action<bool> callback)
        {
			if(this.debugging)
			{
				Debug.Log("BxAds.LoadNativeAd");
			}
			this.m_loadNativeAdCallback = callback;
            platformDependentCode.LoadNativeAd(adSize);
        }

        /**
		 * Show a native ad (BxAds 1)
		 **/
		public void ShowNativeAd(Vector2 screenPosition, Action<bool> opened, Action closed)
        {
			if(this.debugging)
			{
				Debug.Log("BxAds.ShowNativeAd");
			}
			this.m_showNativeAdCallback = opened;
			this.m_closeNativeAdCallback = closed;
            platformDependentCode.ShowNativeAd(screenPosition);
        }

        /**
		 * Hide a native ad (BxAds 1)
		 **/
		public void HideNativeAd(Action callback)
        {
			if(this.debugging)
			{
				Debug.Log("BxAds.HideNativeAd");
			}
			this.m_closeNativeAdCallback = callback;
            platformDependentCode.HideNativeAd();
        }

        public void OnEnterIngame()
        {
            if(this.debugging)
            {
                Debug.Log("BxAds.EnterGame()");
            }
            platformDependentCode.OnEnterIngame();
        }

        public void OnExitIngame()
        {
            if(this.debugging)
            {
                Debug.Log("BxAds.ExitGame()");
            }
            platformDependentCode.OnExitIngame();
        }

        public bool IsDoubleCoinsAvailable()
        {
            bool available = true;
            if (this.debugging)
            {
                Debug.Log("BxAds.OnIsDoubleCoinsAvailable()");
            }
            available = platformDependentCode.IsDoubleCoinsAvailable();
            return available;
        }

        public int IsRateAvailable()
        {
            int available = 0;
            if (this.debugging)
            {
                Debug.Log("BxAds.OnIsRateAvailable()");
            }
            available = platformDependentCode.IsRateAvailable();
            return available;
        }

        public void SetAdReward(int reward)
        {
            platformDependentCode.SetAdReward(reward);
        }

        public int GetAdReward()
        {
            return platformDependentCode.GetAdReward();
        }

        public bool IsAdRewardAvailable()
        {
            return platformDependentCode.IsAdRewardAvailable();
        }

        public string GetCountry(string country)
        {
            return platformDependentCode.GetCountry(country);
        }

        public void onAdLoadClosedResult(string data)
        {
            if( this.debugging )
			{
				Debug.Log("BxAds.onAdLoadClosedResult");
			}
			onInterstitialClosed("network=0");
        }

        public void onAdWinClosedResult(string data)
        {
            if( this.debugging )
			{
				Debug.Log("BxAds.onAdWinClosedResult");
			}
			onInterstitialClosed("network=0");
        }

        public void onAdLoseClosedResult(string data)
        {
            if( this.debugging )
			{
				Debug.Log("BxAds.onAdLoseClosedResult");
			}
			onInterstitialClosed("network=0");
        }

        public void onAdExitClosedResult(string data)
        {
            if( this.debugging )
			{
				Debug.Log("BxAds.onAdExitClosedResult");
			}
			onInterstitialClosed("network=0");
        }

        public void onAdRewardedClosedResult(string data)
        {
            m_rewardedCompleted = data.Equals("true");
            if (this.debugging)
            {
                Debug.Log("BxAds.onAdRewardedClosedResult Rewarded Complete");
            }		
			m_rewardedAdShouldReward = m_rewardedCompleted;
            m_rewardedAdReturnedCallback = true;
            if (m_rewardedClosedCallback != null)
            {
                m_rewardedClosedCallback(m_lastProvider);
            }
            m_rewardedClosedCallback = null;
            if (m_rewardedClosedCallbackOld != null)
            {
                m_rewardedClosedCallbackOld(m_rewardedAdShouldReward);
            }
            m_rewardedClosedCallbackOld = null;
            StopForceCallbackAdAnClean();
        }

        public void onAdRewardedSuccess(string data)
        {
            if( this.debugging )
			{
				Debug.Log("BxAds.onAdRewardedSuccess");
			}

            double.TryParse(data, out m_rewardAmount);
            m_rewardedAdShouldReward = true;
            if (m_rewardedSuccessCallback != null)
            {
                m_rewardedSuccessCallback(m_rewardAmount);
            }
            m_rewardedSuccessCallback = null;
            if (m_rewardedClosedCallbackOld != null)
            {
                m_rewardedClosedCallbackOld(true);
            }
            m_rewardedClosedCallbackOld = null;
            StopForceCallbackAdAnClean();
        }

        public void onNativeAdEvent(string data)
        {
			Dictionary<string, string> responseDictionary = KeyValueSerializer.Parse(data);

			string value;
			if (responseDictionary.TryGetValue("loaded", out value))
			{
				bool loaded = bool.Parse(value);
				if (this.m_loadNativeAdCallback != null)
				{
					this.m_loadNativeAdCallback(loaded);
				}
				this.m_loadNativeAdCallback = null;
			}
			if (responseDictionary.TryGetValue("opened", out value))
			{
				bool opened = bool.Parse(value);
				if (this.m_showNativeAdCallback != null)
				{
					this.m_showNativeAdCallback(opened);
				}
				this.m_showNativeAdCallback = null;
			}
			if (responseDictionary.TryGetValue("closed", out value))
			{
				if (this.m_closeNativeAdCallback != null)
				{
					this.m_closeNativeAdCallback();
				}
				this.m_closeNativeAdCallback = null;
			}
        }

        public void onRewardedOpened(string data)
        {
            var responseDictionary = KeyValueSerializer.Parse(data);

            string value;
            AdProviders network = AdProviders.none;
            if (responseDictionary.TryGetValue("network", out value))
            {
                network = (AdProviders)int.Parse(value);
            }
            m_lastProvider = network;
            if (m_rewardedOpenedCallback != null)
            {
                m_rewardedOpenedCallback(network);
            }
            m_rewardedOpenedCallback = null;
        }

        public void onInterstitialOpened(string data)
        {
            var responseDictionary = KeyValueSerializer.Parse(data);

            string value;
            AdProviders network = AdProviders.none;
            if (responseDictionary.TryGetValue("network", out value))
            {
                network = (AdProviders)int.Parse(value);
            }
            m_lastProvider = network;
            if (m_interstitialOpenedCallback != null)
            {
                m_interstitialOpenedCallback(network);
            }
            m_interstitialOpenedCallback = null;
        }

        public void onInterstitialClosed(string data)
        {
            if (m_interstitialClosedCallback != null)
            {
                m_interstitialClosedCallback(m_lastProvider);
            }
            if (m_interstitialClosedCallbackOld != null)
            {
                m_interstitialClosedCallbackOld();
                m_interstitialClosedCallbackOld = null;
            }
            StopForceCallbackAdAnClean();
            m_interstitialClosedCallback = null;
        }

        public void onBannerOpened(string data)
        {
            if (m_bannerOpenedCallback != null)
            {
                m_bannerOpenedCallback();
            }
            m_bannerOpenedCallback = null;
        }

        public void onBannerClosed(string data)
        {
            if (m_bannerClosedCallback != null)
            {
                m_bannerClosedCallback();
            }
            m_bannerClosedCallback = null;
        }

        public void onAdShowRequested(string data)
		{
			if(adShowRequested != null)
			{
				var responseDictionary = KeyValueSerializer.Parse(data);

				string value;
				AdPlacementId placement = AdPlacementId.None;

				if (responseDictionary.TryGetValue("placement", out value))
				{
					placement = (AdPlacementId)int.Parse(value);
				}
				adShowRequested(placement);
			}
		}

        /// <summary>
        /// Sets the show ads frecuency.
        /// </summary>
        /// <param name="frecuency">Frecuency (from 0.0 to 1.0)</param>
        public void SetAdFrecuency( float frecuency )
        {
			if(this.debugging)
            {
				Debug.Log(string.Format("BxAds.SetAdFrecuency({0})", frecuency));
			}
			m_adFrecuency = frecuency;
        }

		/// <summary>
		/// Determines if add be shown by ad frequency.
		/// </summary>
		/// <returns><c>true</c> if add be shown by ad frequency; otherwise, <c>false</c>.</returns>
        private bool ShouldAdBeShownByFrecuency()
        {
            // Some random number between 0 and 1
            float randomNumber = UnityEngine.Random.Range( 0.0f, 1.0f );
			if(this.debugging)
            {
				Debug.Log(string.Format("BxAds.ShouldAdBeShownByFrecuency({0}, {1})", randomNumber, m_adFrecuency));
			}
			// It has to be LESS OR EQUAL the given frecuency
			return this.IsAdsEnabled() && randomNumber <= m_adFrecuency;
        }

		/// <summary>
		/// GDPR Question for European citizens
		/// </summary>
		/// <returns><c>true</c> if this instance should consent; otherwise, <c>false</c>.</returns>
		public bool shouldConsent()
		{
			#if UNITY_ANDROID 
			AndroidJavaClass mpClass = new AndroidJavaClass("com.bridadex.BxAds");
			return mpClass.CallStatic<bool>("shouldConsent");
			#else
			return false;
			#endif
		}

		public bool isConsentAccepted()
		{
			#if UNITY_ANDROID 
			AndroidJavaClass mpClass = new AndroidJavaClass("com.bridadex.BxAds");
			return mpClass.CallStatic<bool>("isConsentAccepted");
			#else
			return false;
			#endif
		}

		public void showConsent()
		{
			#if UNITY_ANDROID 
			AndroidJavaClass mpClass = new AndroidJavaClass("com.bridadex.BxAds");
			mpClass.CallStatic("showConsent");
			#endif
		}

		public void restartApp ()
		{
			#if UNITY_ANDROID
			AndroidJavaClass mpClass = new AndroidJavaClass("com.bridadex.BxAds");
			mpClass.CallStatic("restartApp");
			#endif
		}

		public void RevokeConsent()
		{
			#if UNITY_ANDROID 
			AndroidJavaClass mpClass = new AndroidJavaClass("com.bridadex.BxAds");
			mpClass.CallStatic("revokeConsent");
			#endif
		}

		public bool LastInterstitialWasShowedSuccesfully()
		{
			bool value = false;
			#if UNITY_ANDROID 
			AndroidJavaClass mpClass = new AndroidJavaClass("com.bridadex.BxAds");
			value = mpClass.CallStatic<bool>("lastInterstitialWasShowedSuccesfully");
			#endif
			return value;
		}

        private void OnApplicationFocus(bool focus)
        {
            if (m_CallShowAdCoroutine != null)
            {
                StopForceCallbackAd();
            }
            if (focus && m_IsCheckCallCallback || focus && m_IsCheckCallCallbackFromFocus)
            {
                m_IsCheckCallCallback = false;
                StartForceCallbackAdWhenFocus();
            }
        }

        private IEnumerator WaitTimeCallback(float time, Action callback)
        {
            yield return new WaitForSecondsRealtime(time);
            if (callback != null)
            {
                callback();
            }
        }

        private void CallCallback()
        {
            m_IsCheckCallCallbackFromFocus = false;
            m_IsCheckCallCallback = false;
            StopForceCallbackAd();
            if (m_CallbackShowAd != null)
            {
                if (m_interstitialClosedCallbackOld == m_CallbackShowAd)
                {
                    m_interstitialClosedCallbackOld = null;
                }
                m_CallbackShowAd();
                m_CallbackShowAd = null;
            }
            if (m_CallbackRewarded != null)
            {
                if (m_rewardedClosedCallbackOld == m_CallbackRewarded)
                {
                    m_rewardedClosedCallbackOld = null;
                }
                m_CallbackRewarded(m_GivePrize);
                m_CallbackRewarded = null;
            }
        }

        private void StartForceCallbackAdWhenShow()
        {
            int timeForcedCallback = BxRemoteConfig.instance.GetIntProperty("show_feedback_load_ad", m_TimeForceCallback);
            if (timeForcedCallback <= 0)
            {
                return;
            }
            m_GivePrize = false;
            m_IsCheckCallCallback = true;
            m_IsCheckCallCallbackFromFocus = false;
            m_CallShowAdCoroutine = StartCoroutine(WaitTimeCallback(m_TimeForceCallback, CallCallback));
        }

        private void StartForceCallbackAdWhenFocus()
        {
            m_GivePrize = true;
            m_IsCheckCallCallbackFromFocus = true;
            m_CallShowAdCoroutine = StartCoroutine(WaitTimeCallback(1.0f,CallCallback));
        }

        private void StopForceCallbackAd()
        {
            if(m_CallShowAdCoroutine != null)
            {
                StopCoroutine(m_CallShowAdCoroutine);
                m_CallShowAdCoroutine = null;
            }
        }

        public void StopForceCallbackAdAnClean()
        {
            StopForceCallbackAd();
            m_CallbackRewarded = null;
            m_CallbackShowAd = null;
        }
    }
}
