/*
 * Startup loading screen. It sets up ads, session counting and device settings. Once remote config
 * has been fetched and the first platform sign-in answers, it loads the "Home" scene additively
 * behind a progress bar. A cross-promotion view may appear during the load; it moves the bar and
 * pauses the minimum-time count while its info panel is open. When loading ends, OnLoaded picks a
 * continue button, an ad or going straight on, all leading to OnLoadedCallback. Its ShowHome runs
 * once, unloads "Main" and opens the main menu.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Networking;

using UI;
using AlbeTix;
using AlbeTix.CrossPromotion;
using BR.Store;

using BR.GPGS;

using ToggleG = Singleton<FirebaseRemoteConfigManager>;

namespace BR.UI
{
	public class GUIMainLoad : GUIBase
	{
		[SerializeField] float m_minTimeToLoad = 2f;
		[Header("Setting Load Panel")]
		[SerializeField] private Slider m_progressBar;
		private AsyncOperation m_loadScene;
		[SerializeField] GameObject m_progressBarGo;
		[SerializeField] GameObject m_removeAdsGo;
		[SerializeField] GameObject m_analyticsObject;

		private Scene m_nextScene;
		private Coroutine m_coroutine;

		private GUIGradient m_guiGradient;

		private bool m_isShowHome = false;
		private bool m_isCallBxAds = false;
		private bool m_loginFinished;


		[Header("Promotion")]
		private DoubleView m_DoubleCrosspromotionInstance;
		private Vector3 m_LastProgressBarPosition;
		private Vector3 m_LastRemoveAdsGoPosition;
		private bool m_IngoreAutoActive = false;
		private bool m_IsLoadCompleted = false;

		protected override void Start()
		{
			base.Start();
			BxAds.instance.SetAdsEnabled(!BusInventory.Instance.FindProduct("removeads").IsBought());
			BxAds.instance.OnEnterIngame();

			Configuration.LoadValues();

			// sessionCounter is 1 only on a first session, meaning the saved counter and the
			// "is_first_session" flag are both 0. Any later start pins it at 2. The value 1 gates
			// the first-session analytics events here and in the load flow.
			if (Configuration.sessionCounter == 0 && FilePlayerPrefs.GetInt("is_first_session", 0) == 0)
				Configuration.sessionCounter += 1;
			else
				Configuration.sessionCounter = 2;

			Configuration.SaveValues();

			Application.targetFrameRate = 60;
			Input.multiTouchEnabled = false;
			
			if (Configuration.sessionCounter == 1)
			{
				if (BxAds.instance.shouldConsent())
                {
					AnalyticsEventSender.Instance.LogEvent("GDPR_shown");
                }
                else
                {
					AnalyticsEventSender.Instance.LogEvent("GDPR_not_shown");
				}

				AnalyticsEventSender.Instance.LogEvent("Load_started");
			}
			
			Screen.sleepTimeout = SleepTimeout.NeverSleep;
			// The whole load chain starts from this event; OnFetchCompleted unsubscribes so it
			// runs only once.
			ToggleG.Instance.onFetchCompleted += OnFetchCompleted;
		}

		private void OnFetchCompleted()
		{
			StartCoroutine(WaitLoginGPGS());
			ToggleG.Instance.onFetchCompleted -= OnFetchCompleted;
		}

		void Update()
		{
			// Once the continue button is up, Update stops re-showing the bar and the remove-ads
			// panel.
			if(m_IngoreAutoActive)
            {
				return;
            }
			if (!m_progressBarGo.activeSelf && m_loginFinished)
			{
				m_progressBarGo.SetActive(true);
			}
			if (!m_removeAdsGo.gameObject.activeSelf && BusInventory.Instance.initialized && m_loginFinished && Language.LanguageSettings.initialized)
			{
				if (!BusInventory.Instance.FindProductIAP("removeads").IsBought() &&
					BxRemoteConfig.instance.GetIntProperty("game_starts_after_the_ad_enabled", 0) == 1)	
				{
					m_removeAdsGo.gameObject.SetActive(true);
				}
			}
		}

		IEnumerator WaitLoginGPGS()
		{
			while (!SocialManager.Instance.isInitialized)
			{
				yield return null;
			}
			// The callback ignores success, so loading starts whether or not sign-in worked.
			SocialManager.Instance.FirstAuthenticate(success =>
			{
				ShowPromotion();
				m_coroutine = StartCoroutine(LoadGameScene("Home"));
				m_loginFinished = true;
			});
		}

		private void ShowPromotion()
		{
			if (DoubleView.IsDoubleCrosspromotionActive())
			{
				// Shown to players without remove-ads, or to buyers too when
				// "crosspromotion_spenders" is on. The bar and remove-ads object move to alternate
				// anchors; their old positions are saved for ClosePromotion.
				if(!BusInventory.Instance.FindProduct("removeads").IsBought() || ToggleG.Instance.GetValueBool("crosspromotion_spenders"))
				{
					m_DoubleCrosspromotionInstance = (DoubleView)CrossPromotionManager.Instance.InstantiateAd(AdType.LoadScreen);
					m_DoubleCrosspromotionInstance.onClose += ClosePromotion;
					m_DoubleCrosspromotionInstance.onContinue += ContinueLoad;
					m_LastProgressBarPosition = m_progressBar.transform.position;
					m_LastRemoveAdsGoPosition = m_removeAdsGo.transform.position;
					m_progressBar.transform.position = transform.Find("ProgressBarPosition").transform.position;
					m_removeAdsGo.transform.position = transform.Find("LanguageAvailablePosition").transform.position;
					m_removeAdsGo.transform.Find("RemoveAdsPanel").gameObject.SetActive(false);
				}
			}
		}
		/// <summary>
		/// If loading has already finished, closing the promotion goes on to the home screen. The
		/// positions saved in ShowPromotion are restored.
		/// </summary>
		public void ClosePromotion()
		{
			if(m_IsLoadCompleted)
				OnLoadedCallback();
			if (m_DoubleCrosspromotionInstance != null)
			{
				m_progressBar.transform.position = m_LastProgressBarPosition;
				m_removeAdsGo.transform.position = m_LastRemoveAdsGoPosition;
			}
		}
		/// <summary>
		/// Continue-button handler. Without the onloaded ad it goes straight on. Otherwise onClose
		/// is dropped, so hiding the promotion cannot also run ClosePromotion, and the ad receives
		/// OnLoadedCallback.
		/// </summary>
		public void ContinueLoad()
		{
			bool showOnloadedAd = ToggleG.Instance.GetValueBool("show_onloaded_ad");
			if (!showOnloadedAd)
			{
				OnLoadedCallback();
			}
			else
			{
				m_DoubleCrosspromotionInstance.onClose = null;
				m_DoubleCrosspromotionInstance.gameObject.SetActive(false);
				m_progressBarGo.SetActive(false);
				m_removeAdsGo.SetActive(false);
				BxAds.instance.OnLoaded(OnLoadedCallback);
			}
		}
		private IEnumerator LoadGameScene(string name)
		{
			Application.backgroundLoadingPriority = ThreadPriority.Low;

			yield return new WaitForSeconds(0.1f);
			float timer = 0;

			m_loadScene = SceneManager.LoadSceneAsync(name, LoadSceneMode.Additive);

			m_progressBar.minValue = 0;
			// Range 0..2: the first unit follows load progress and the second absorbs the drop
			// handled below; the bar is set to 2 at the end. For example, progress 0.9 then 0.2
			// gives a negative diff, so the value becomes 1.2 instead of falling back.
			m_progressBar.maxValue = 2;

			float lastProgress = m_loadScene.progress;
			float diff = 0;

			while (!m_loadScene.isDone)
			{
				diff = m_loadScene.progress - lastProgress;
				if (diff > 0)
				{
					m_progressBar.value += diff;
				}
				else if (diff < 0)
				{
					// Manually set value since loading comes in chunks, i.e. 0 -> 0.9 -> 0.0.
					m_progressBar.value = 1f + m_loadScene.progress;
				}

				lastProgress = m_loadScene.progress;

				yield return null;

				// Frames spent loading count toward m_minTimeToLoad.
				timer += Time.deltaTime;
			}

			// Fills the rest of m_minTimeToLoad (2 s by default), but only counts time while the
			// promotion's info panel is closed. For example, a 1.5 s load then waits another 0.5 s
			// without the panel open.
			while (timer < m_minTimeToLoad)
			{
				if (m_DoubleCrosspromotionInstance == null || (m_DoubleCrosspromotionInstance != null && !m_DoubleCrosspromotionInstance.IsInfoPanelActive()))
				{
					timer += Time.deltaTime;
				}
				yield return null;
			}
			m_progressBar.value = 2;
			m_nextScene = SceneManager.GetSceneByName(name);

			// Should be unnecessary since we already waited until above loop, but better safe than sorry.
			while (m_nextScene.isLoaded == false)
				yield return null;
			
			if (Configuration.sessionCounter == 1)
			{			
				AnalyticsEventSender.Instance.LogEvent("Load_finished");
			}

			int checkForLastVersion = BxRemoteConfig.instance.GetIntProperty("app_version_check", 0);
			string remoteVersion = BxRemoteConfig.instance.GetStringProperty("app_version_supported", string.Empty);
			string[] remoteVersions = remoteVersion.Split(';');
			
			// Lets ShowHome proceed; it returns early until this point.
			m_isCallBxAds = true;
			m_analyticsObject.SetActive(true);

			OnLoaded(OnLoadedCallback);
			// From here on, closing the promotion also calls OnLoadedCallback.
			m_IsLoadCompleted = true;
		}

		private void OnLoadedCallback()
		{
			if (Configuration.sessionCounter == 1)
			{
				AnalyticsEventSender.Instance.LogEvent("Load_callback");
			}
			// Returns if the main menu is already current, so a later caller does nothing more.
			if (GUIManager.instance.currentGUIId == ConstGUI.mainMenu)
			{
				return;
			}
			ShowHome();
		}
		
		private void OnApplicationFocus(bool hasFocus)
		{
			if (GUIManager.instance.currentGUIId == ConstGUI.mainMenu)
			{
				return;
			}

			// Losing focus with no promotion jumps to home; ShowHome's guard ignores this until
			// loading has ended.
			if (!hasFocus)
			{
				if(m_DoubleCrosspromotionInstance == null)
					ShowHome();
			}
		}

		private void ShowHome()
		{
			// ShowHome runs once, and only after LoadGameScene has set m_isCallBxAds.
			if (!m_isCallBxAds || m_isShowHome)
			{
				return;
			}

			m_isShowHome = true;

			// Destroys this screen, unloads the "Main" scene and makes the additively loaded scene
			// active, then the main menu replaces the UI.
			Destroy(gameObject);
			SceneManager.UnloadSceneAsync("Main");
			SceneManager.SetActiveScene(m_nextScene);
			GUIManager.instance.ReplaceUI(ConstGUI.mainMenu);
		}

		void OnLoaded(System.Action callback)
		{
			bool showOnloadedAd = ToggleG.Instance.GetValueBool("show_onloaded_ad");
			bool showContinueButton = ToggleG.Instance.GetValueBool("show_continue_button");
			// There are three cases. With a promotion and either the ad off or
			// "show_continue_button" on, a continue button waits for ContinueLoad and Update stops
			// re-showing the bar. With the ad off and no promotion, callback runs now. Otherwise
			// any promotion is hidden and BxAds.OnLoaded receives OnLoadedCallback itself.
			if ((!showOnloadedAd || showContinueButton) && m_DoubleCrosspromotionInstance != null)
			{
				m_DoubleCrosspromotionInstance.ShowContinueButton();
				m_progressBarGo.SetActive(false);
				m_removeAdsGo.SetActive(false);
				m_IngoreAutoActive = true;
			}
			else if (!showOnloadedAd)
			{
				if (callback != null)
				{
					// Call callback straight away if we are not showing the finished level interstitial.
					callback();
				}
			}
			else
			{
				if (m_DoubleCrosspromotionInstance != null)
				{
					m_DoubleCrosspromotionInstance.onClose = null;
					m_DoubleCrosspromotionInstance.gameObject.SetActive(false);
				}
				m_progressBarGo.SetActive(false);
				m_removeAdsGo.SetActive(false);
				AlbeTix.BxAds.instance.OnLoaded(OnLoadedCallback);
			}
		}

		public override void OnCancel()
		{
			// Prevent OnCancel being called.
		}
	}
}
