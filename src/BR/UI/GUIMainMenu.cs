/*
 * Drives the main menu screen. Each mode button plays a click sound and records analytics. A
 * player who has not finished the movement tutorial is loaded straight into the game; anyone else
 * gets that mode's menu, swapped in behind a gradient transition. Opening the menu shows at most
 * one popup, picked from a fixed priority chain, and each focus refreshes timed products, shows
 * cross-promotion and logs first-run events. Most one-shot actions are guarded by flags persisted
 * in FilePlayerPrefs or PlayerPrefs, so they fire once per install rather than once per run.
 */
using BR.Facebook;
using BR.Store;
using AlbeTix;
using AlbeTix.CrossPromotion;
using UI;

namespace BR.UI
{
    using UnityEngine;
    using System.Collections.Generic;
    using System;
    using UI;

    public class GUIMainMenu : GUIBase
    {
        /// <summary>
        /// Invoked with no arguments at the end of every Focus call, after the menu's own focus
        /// work; when null it is skipped.
        /// </summary>
        public Action onFocus;
        /// <summary>
        /// Decides whether the multiplayer button is unlocked and supplies the level shown in the
        /// locked message; its isLockCloud flag also gates the one-time unlocked popup.
        /// </summary>
        [SerializeField]
        private MultiplayerButtonLock m_MultiplayerButtonLock;

        /// <summary>
        /// Set when OpenGUI shows the free premium pack or one-time offer push. That open skips the
        /// multiplayer-unlock branch, so Focus uses this flag to show the unlock popup afterwards.
        /// </summary>
        private bool m_IsPushed = false;
        /// <summary>
        /// True once the timed-product check has run for the current focus period; Awake and Focus
        /// set it and LostFocus clears it, so CheckTimeProduct runs once per regained focus.
        /// </summary>
        private bool m_IsCheck = false;

        /// <summary>
        /// Static, so App_loaded and First_main_menu are logged only on the first Focus of any main
        /// menu instance in the process, not once per instance.
        /// </summary>
        private static bool isFirstShowMainMenu = true;

        /// <summary>
        /// Set when a cross-promotion info panel is shown, so the next back press closes the
        /// promotion instead of starting exit handling; OnCancel clears it.
        /// </summary>
        private bool m_IgnoreOneCancel = false;

        protected override void Awake()
        {
            base.Awake();
            BusInventory.Instance.CheckTimeProduct();
            m_IsCheck = true;
		}

        protected override void Start()
		{
			base.Start();

            AddListener();

            SoundManager.Instance.PlayMainMenu();

            BxAds.instance.OnExitIngame();

            // Both analytics methods guard themselves with a persisted flag, so calling them on
            // every Start sends them once per install.
            SendExperimentFirstSessionAnalytic();
            SendFirstSessionAnalytic();
            BxAds.instance.SetBannerPosition(BxBanner.TOP_CENTER);
            CrossPromotionManager.Instance.onInfoPanelShowed += OnInfoPanelShowed;
        }

        private void OnInfoPanelShowed(GameObject panel)
        {
            m_IgnoreOneCancel = true;
        }

        private void AddListener()
		{
		}

        public void ButtonShopOnClick()
        {
            SoundManager.Instance.PlayButtonGeneric();

            GUIManager.instance.ShowPopup(ConstGUI.inapStore);
        }

        public void ButtonConsumableShopOnClick()
        {
            SoundManager.Instance.PlayButtonGeneric();

			// Starts a screen gradient; ReplaceUI receives ContinueGradient as its first callback
			// so the transition resumes around the swap. The other menu swaps below use the same
			// pattern.
			GUIGradient.ShowGradient(0.25f, 0f, 0.25f, false, true, null, null);
			GUIManager.instance.ReplaceUI(ConstGUI.consumableShop, delegate
			{
				GUIGradient.ContinueGradient();
			}, (System.Action)null);
        }

        public void ButtonShopCustomOnClick()
        {
            {
                SoundManager.Instance.PlayButtonGeneric();

                GUIGradient.ShowGradient(0.25f, 0f, 0.25f, false, true, null, null);
				// Opens the customizer store with extra index set to 0.
				GUIManager.instance.ReplaceUI(ConstGUI.customizerStore, delegate
				{
					GUIGradient.ContinueGradient();
				}, null, "index", 0);
            }
        }

        public void ButtonConfigOnClick()
        {
			SoundManager.Instance.PlayButtonGeneric();

            GUIManager.instance.ShowPopup(ConstGUI.config);
        }

        public void ButtonLevelsMenu()
        {
			SoundManager.Instance.PlayButtonGeneric();

            SendAnalytic(GameMode.Mission);
            SendGoogleAnalytics(GameMode.Mission);
            // A player whose last completed basic tutorial phase comes before MovementTutorial
            // skips the levels menu. The chosen mode is stored as tutorialGameMode and the game
            // loads directly.
            if (Configuration.lastCompletedBasicTutorialPhase < TutorialPhase.MovementTutorial)
            {
                Configuration.tutorialGameMode = GameMode.Mission;
                LoadGame();
            }
            else
            {
                AnalyticsEventSender.Instance.LogEvent("levels_selection");
				GUIGradient.ShowGradient(0.25f, 0f, 0.25f, false, true, null, null);
				// The second callback sets currentGameMode to Mission, so the mode is recorded as
				// part of the menu swap rather than before it.
				GUIManager.instance.ReplaceUI(ConstGUI.levelsMenu, delegate
				{
					GUIGradient.ContinueGradient();
				}, delegate
				{
                    Configuration.currentGameMode = GameMode.Mission;
                });
            }
        }


        public void ButtonMultiplayerMenu()
        {
			SoundManager.Instance.PlayButtonGeneric();

            // Unlocked players get analytics and then either the tutorial load or the multiplayer
            // home; locked players get a generic popup naming the unlock level.
            if (m_MultiplayerButtonLock.IsUnlock())
            {
                SendAnalytic(GameMode.Multiplayer);
                SendGoogleAnalytics(GameMode.Multiplayer);

                AnalyticsEventSender.Instance.LogEvent("multiplayer_selection");
                if (Configuration.lastCompletedBasicTutorialPhase < TutorialPhase.MovementTutorial)
                {
                    Configuration.tutorialGameMode = GameMode.Multiplayer;
                    LoadGame();
                }
                else
                {
                    Configuration.currentGameMode = GameMode.Multiplayer;
                    GUIGradient.ShowGradient(0.25f, 0f, 0.25f, false, true, null, null);
                    GUIManager.instance.ReplaceUI(ConstGUI.multiplayerHome, delegate
                    {
                        GUIGradient.ContinueGradient();
                    }, (System.Action)null);
                }
            }
            else
            {
                // ShowPopup must come before PutExtra, because PutExtra targets currentGUI, which
                // is the popup just shown; levelToUnlock is passed as the parameter for the
                // localized locked message.
                GUIManager.instance.ShowPopup(ConstGUI.popupGeneric, "index", 0);
                const string ID_MESSAGE = "btnmultiplayer_locked_lbl";

                object[] aParameter =
                {
                    m_MultiplayerButtonLock.levelToUnlock
                };

                GUIManager.instance.currentGUI.PutExtra(
                    "descriptionId", ID_MESSAGE,
                    "params", aParameter);
            }
        }       

        public void ButtonInfinity()
        {
			SoundManager.Instance.PlayButtonGeneric();

            SendAnalytic(GameMode.Endless);
            SendGoogleAnalytics(GameMode.Endless);
            if (Configuration.lastCompletedBasicTutorialPhase < TutorialPhase.MovementTutorial)
            {
                Configuration.tutorialGameMode = GameMode.Endless;
                LoadGame();
            }
            else
            {
                AnalyticsEventSender.Instance.LogEvent("endless_selection");

                // Counts every endless selection made after the tutorial and persists it across
                // sessions; the incremented count decides whether a try-set offer appears. For
                // example, a stored 4 becomes 5, and IsTrySetAvailable is asked about play 5 on
                // the current GUI.
                int playsCount = FilePlayerPrefs.GetInt("EndlessPlaysCount", 0);
                playsCount++;
                FilePlayerPrefs.SetInt("EndlessPlaysCount", playsCount);

                var isAvailable = SetManager.Instance.IsTrySetAvailable(GUIManager.instance.currentGUIId, playsCount);
                if (isAvailable)
                {
                    // When an offer is available, the sets popup opens with index 4 and receives
                    // LoadGame as its callback, so the game starts from the popup rather than from
                    // here.
                    System.Action gameAction = LoadGame;

                    GUIManager.instance.ShowPopup(ConstGUI.sets, "index", 4);
                    GUIManager.instance.currentGUI.PutExtra("callback", gameAction);
                }
                else
                {
                    LoadGame();
                }


            }
        }

		/// <summary>
		/// Sets currentGameMode to Endless and opens the independent loading screen with the
		/// endless in-game GUI and that mode's scene name; its callback destroys the independent
		/// loading GUI. Tutorial loads from the other mode buttons also pass through here, with the
		/// requested mode kept in tutorialGameMode.
		/// </summary>
		private void LoadGame()
		{
			Configuration.currentGameMode = GameMode.Endless;

			GUIManager.instance.ShowGUIIndependent(ConstGUI.loadingIngame, delegate
			{
				GUIManager.instance.DestroyGUI(GUIManager.instance.LGUILoadingIndependnet);
			}, new Dictionary<object, object>
					{
						{
							"gui", ConstGUI.ingameEndless
						},
						{
                            "sceneName", GameManager.Instance.GetGameSceneName(Configuration.currentGameMode)
						}
					});

            // Notifies the ads layer that play is starting; Start sends OnExitIngame.
            BxAds.instance.OnEnterIngame();
        }

         /// <summary>
         /// Shows at most one popup per open, checked in this order: free premium pack, one-time
         /// offer, subscription. Only when CheckAccessByNotification returns false does it go on to
         /// multiplayer unlocked, daily gift, scheduled push, the Facebook popup and finally the
         /// rate check. Each push-style branch sets its own persisted flag so that popup appears
         /// once per install.
         /// </summary>
         public override void OpenGUI()
        {
            base.OpenGUI();

            var premiumPack = BusInventory.Instance.FindProductIAP("premiumCoinMultiplier");
            var premiumStockOld = premiumPack.stock;

            if (GUIFreePremiumPack.CheckIsActiveFreePremiumPack() && premiumPack.stock != premiumStockOld &&
            FilePlayerPrefs.GetInt("free_premium_pack_pushed", 0) == 0)
            {
                GUIManager.instance.ShowPopup(ConstGUI.push, "index", 4);
                FilePlayerPrefs.SetInt("free_premium_pack_pushed", 1);
                m_IsPushed = true;
            }
            else if (GUI_OneTimeOfferPack.CheckIsActiveOneTimeOfferPack() && PlayerPrefs.GetInt("one_time_offer_pushed") == 0)
            {
                GUIManager.instance.ShowPopup(ConstGUI.push, "index", 3);
                PlayerPrefs.SetInt("one_time_offer_pushed", 1);
                m_IsPushed = true;
            }
            else if (GUISubscriptionPopup.IsSubscriptionAvailable() && PlayerPrefs.GetInt("subscription_1_pushed") == 0)
            {
                GUIManager.instance.ShowPopup(ConstGUI.push, "index", 5);
                // The subscription popup is told it was pushed. This branch leaves m_IsPushed
                // unset, so Focus does not follow it with the multiplayer popup.
                GUIManager.instance.currentGUI.PutExtra("is_pushed", true);
                PlayerPrefs.SetInt("subscription_1_pushed", 1);
            }
            else if (!NotificationScheduler.instance.CheckAccessByNotification())
            {
                // Shown once: the button must be unlocked now, isLockCloud must be true and the
                // persisted multiplayer_unlock_pushed flag must be unset.
                if (m_MultiplayerButtonLock.IsUnlock() && m_MultiplayerButtonLock.isLockCloud &&
                FilePlayerPrefs.GetBool("multiplayer_unlock_pushed", false) == false)
                {
                    SendAnalyticsMultiplayerUnlock();
                    GUIManager.instance.ShowPopup(ConstGUI.popupGeneric, "index", 0);
                    GUIManager.instance.currentGUI.PutExtra("descriptionId", "multiplayer_unlocked_lbl");
                    FilePlayerPrefs.SetBool("multiplayer_unlock_pushed", true);
                }
                else if (GUIDailyGift.isDailyGiftAvailable())
                {
                    GUIManager.instance.ShowPopup(ConstGUI.dailyGift);
                }
                else if (PushManager.Instance.IsTimeToPush())
                {
                    PushManager.Instance.ShowPush();
                }
                else if (BusFacebookManager.IsFacebookPopUpAvailable(1))
                {
                    GUIManager.instance.ShowPopup(ConstGUI.facebook, "index", 1);
                }
                else
                {
                    // Last option when nothing else applies; the rate check is passed MainMenu as
                    // its source.
                    GUIRate.CheckShowRate("MainMenu");
                }
            }
        }

        /// <summary>
        /// A visible cross-promotion ad or a pending info-panel flag consumes the back press by
        /// closing the ad. Otherwise the remote config switch exitpopup_enable chooses between a
        /// confirmation popup and quitting at once.
        /// </summary>
        public override void OnCancel()
        {
            if(CrossPromotionManager.Instance.ExistAdsShown() || m_IgnoreOneCancel)
            {
                CrossPromotionManager.Instance.CloseAdShown();
                m_IgnoreOneCancel = false;
            }
            else if (Singleton<FirebaseRemoteConfigManager>.Instance.GetValueBool("exitpopup_enable"))
            {
                GUIManager.instance.ShowPopup(ConstGUI.popupGeneric, "index", 7);
                // Popup index 7 gets the exit description, closePressYes false and a callback that
                // quits only when called with true.
                GUIManager.instance.currentGUI.PutExtra(
                        "descriptionId", "guigeneric_exitgamedescription_lbl",
                        "closePressYes", false,
                        "callback", (Action<bool>)(isOk =>
                        {
                            if (isOk)
                            {
                                ExitGame();
                            }
                        }));
            }
            else
            {
                ExitGame();
            }                
        }

        /// <summary>
        /// Quitting is handed to the ads layer, and Application.Quit runs only from its callback,
        /// so the app stays open until that callback fires.
        /// </summary>
        private void ExitGame()
        {
            Debug.Log("=================================");
            BxAds.instance.OnApplicationExit(() =>
            {
                Application.Quit();
            });
        }

        public override void Focus()
        {
            base.Focus();
            if (m_IsCheck == false)
            {
                BusInventory.Instance.CheckTimeProduct();
                m_IsCheck = true;
            }

            ShowCrossPromotion();

            AnalyticsEventSender.Instance.LogEvent("main_menu");

            if (isFirstShowMainMenu)
            {
                isFirstShowMainMenu = false;
                if (Configuration.sessionCounter == 1)
                {
                    AnalyticsEventSender.Instance.LogEvent("First_main_menu");
                }

                AnalyticsEventSender.Instance.LogEvent("App_loaded");
            }

            // Catches the multiplayer unlock popup that OpenGUI skipped because a premium or offer
            // push came first; the same conditions and the persisted flag keep it to one showing.
            if (m_IsPushed && m_MultiplayerButtonLock.IsUnlock() && m_MultiplayerButtonLock.isLockCloud &&
                FilePlayerPrefs.GetBool("multiplayer_unlock_pushed", false) == false)
            {
                SendAnalyticsMultiplayerUnlock();
                GUIManager.instance.ShowPopup(ConstGUI.popupGeneric, "index", 0);
                GUIManager.instance.currentGUI.PutExtra("descriptionId", "multiplayer_unlocked_lbl");
                FilePlayerPrefs.SetBool("multiplayer_unlock_pushed", true);
            }
            if(onFocus != null)
            {
                onFocus();
            }
        }

        /// <summary>
        /// Shows a cross-promotion ad when removeads is not bought, or when remote config
        /// crosspromotion_spenders allows buyers to see them too. For an interstitial, it attaches
        /// a close handler that unsubscribes itself, so the handler runs at most once.
        /// </summary>
        private void ShowCrossPromotion()
        {
            var product = BusInventory.Instance.FindProduct("removeads");
            if (!product.IsBought() || 
                Singleton<FirebaseRemoteConfigManager>.Instance.GetValueBool("crosspromotion_spenders"))
            {
                ACPView adUi = CrossPromotionManager.Instance.InstantiateAd();
                if (adUi != null && adUi.adType == AdType.Interstitial)
                {
                    // Declared as null first so the lambda can refer to its own delegate when it
                    // removes itself.
                    Action onClose = null;
                    onClose = () =>
                    {
                        adUi.adClosed -= onClose;
                    };

                    adUi.adClosed += onClose;
                }
            }
        }

        public override void LostFocus()
        {
            base.LostFocus();
            // Cleared so the next Focus repeats the timed-product check.
            m_IsCheck = false;
            // Destroys any cross-promotion ad when the manager exists.
            if (CrossPromotionManager.Instance != null)
            {
                CrossPromotionManager.Instance.DestroyAd();
            }
        }

        private void RemoveListener()
        {

        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            RemoveListener();
        }

        /// <summary>
        /// Logs multiplayer_unlocked at most once per install. Both callers pass through this flag,
        /// separately from the popup's own flag.
        /// </summary>
        private void SendAnalyticsMultiplayerUnlock()
        {
            if (FilePlayerPrefs.GetBool("multiplayer_unlock_analytics_sent", false) == false)
            {
                AnalyticsEventSender.Instance.LogEvent("multiplayer_unlocked");
                FilePlayerPrefs.SetBool("multiplayer_unlock_analytics_sent", true);
            }
        }

        /// <summary>
        /// In the first session (sessionCounter 1), the first mode pick logs First_selection_mode
        /// and the next logs Play_Again, each once per install; every call then logs
        /// mode_selection. For example, picking Endless then Levels in session one logs
        /// First_selection_mode endless, then Play_Again levels, plus one mode_selection for each
        /// pick. A mode outside the four cases logs nothing but still sets the first-selection
        /// flag.
        /// </summary>
        public void SendAnalytic(GameMode gameMode)
        {
            if (Configuration.sessionCounter == 1)
            {
                if (FilePlayerPrefs.GetInt("is_first_selection_mode", 0) == 0)
                {
                    switch (gameMode)
                    {
                        case GameMode.Endless:
                            AnalyticsEventSender.Instance.LogEvent("First_selection_mode", "selection", "endless");
                            break;
                        case GameMode.Mission:
                            AnalyticsEventSender.Instance.LogEvent("First_selection_mode", "selection", "levels");
                            break;
                        case GameMode.Multiplayer:
                            AnalyticsEventSender.Instance.LogEvent("First_selection_mode", "selection", "multiplayer");
                            break;
                        case GameMode.Snake_MiniGame:
                            AnalyticsEventSender.Instance.LogEvent("First_selection_mode", "selection", "snake");
                            break;
                    }

                    FilePlayerPrefs.SetInt("is_first_selection_mode", 1);
                }
                else
                {
                    if (FilePlayerPrefs.GetInt("is_sent_second_selecion_mode", 0) == 0)
                    {
                        switch (gameMode)
                        {
                            case GameMode.Endless:
                                AnalyticsEventSender.Instance.LogEvent("Play_Again", "selection", "endless");
                                break;
                            case GameMode.Mission:
                                AnalyticsEventSender.Instance.LogEvent("Play_Again", "selection", "levels");
                                break;
                            case GameMode.Multiplayer:
                                AnalyticsEventSender.Instance.LogEvent("Play_Again", "selection", "multiplayer");
                                break;
                            case GameMode.Snake_MiniGame:
                                AnalyticsEventSender.Instance.LogEvent("Play_Again", "selection", "snake");
                                break;
                        }

                        FilePlayerPrefs.SetInt("is_sent_second_selecion_mode", 1);
                    }
                }
            }

            switch (gameMode)
            {
                case GameMode.Endless:
                    AnalyticsEventSender.Instance.LogEvent("mode_selection", "mode", "endless");
                    break;
                case GameMode.Mission:
                    AnalyticsEventSender.Instance.LogEvent("mode_selection", "mode", "levels");
                    break;
                case GameMode.Multiplayer:
                    AnalyticsEventSender.Instance.LogEvent("mode_selection", "mode", "multiplayer");
                    break;
                case GameMode.Snake_MiniGame:
                    AnalyticsEventSender.Instance.LogEvent("mode_selection", "mode", "snake");
                    break;
            }
        }

        /// <summary>
        /// Runs once per install: sets multiplayer and snake to Not_Played as user properties, logs
        /// the matching state events and saves the prefs right away. ButtonSnakeMiniGame later
        /// switches Snake_State to Played.
        /// </summary>
        public void SendFirstSessionAnalytic()
        {
            if (FilePlayerPrefs.GetInt("is_first_session", 0) == 0)
            {
                AnalyticsEventSender.Instance.SetUserProperty("Multiplayer_State", "Not_Played");
                AnalyticsEventSender.Instance.SetUserProperty("Snake_State", "Not_Played");

                AnalyticsEventSender.Instance.LogEvent("multiplayer_state");
                AnalyticsEventSender.Instance.LogEvent("snake_state");

                FilePlayerPrefs.SetInt("is_first_session", 1);
                FilePlayerPrefs.Save();
            }
        }

        /// <summary>
        /// Once per install, reads experiment_id from remote config with default as the fallback.
        /// It stores the id as a user property and a saved event, and logs an event whose name is
        /// the id itself.
        /// </summary>
        void SendExperimentFirstSessionAnalytic()
        {
            if (FilePlayerPrefs.GetInt("experiment_sent", 0) == 0)
            {
                string experimentId = BxRemoteConfig.instance.GetStringProperty("experiment_id", "default");

                AnalyticsEventSender.Instance.SetUserProperty("Experiment_ID", experimentId);

                AnalyticsEventSender.Instance.SaveEvent("Experiment", "ID", experimentId, 1);
                AnalyticsEventSender.Instance.LogEvent(experimentId);

                FilePlayerPrefs.SetInt("experiment_sent", 1);
            }
        }

        /// <summary>
        /// Launches the snake mini game in the MiniGame scene through the loading screen and an
        /// orientation-change GUI targeting landscape left or right. Unlike the other mode buttons,
        /// it has no tutorial check.
        /// </summary>
        public void ButtonSnakeMiniGame()
        {
            SendAnalytic(GameMode.Snake_MiniGame);
            SendGoogleAnalytics(GameMode.Snake_MiniGame);



            if (FilePlayerPrefs.GetInt("is_sent_snake_state", 0) == 0)
            {
                AnalyticsEventSender.Instance.SetUserProperty("Snake_State", "Played");
                AnalyticsEventSender.Instance.LogEvent("snake_state");

                FilePlayerPrefs.SetInt("is_sent_snake_state", 1);
                FilePlayerPrefs.Save();
            }

            BxAds.instance.OnEnterIngame();
            // autoInit is turned off; the game is started explicitly by the
            // change_rotation_complete callback below.
            BusRush.MiniGame.GameManager.autoInit = false;

            GUIManager.instance.ShowGUIIndependent(ConstGUI.loadingIngame, delegate
            {
                GUIManager.instance.DestroyGUI(GUIManager.instance.LGUILoadingIndependnet);
            }, new Dictionary<object, object>
                {
                    {
                        "gui", ConstGUI.changeOrientation
                    },
                    {
                        "sceneName", "MiniGame"
                    },
                    {
                        "dataNewGui", new Dictionary<object, object>
                        {
                            {
                                "device_rotation_target", DeviceOrientation.LandscapeLeft
                            },
                            {
                                "2nd_device_rotation_target", DeviceOrientation.LandscapeRight
                            },
                            {
                                "id_set_text", "guichangeorientation_description_lbl"
                            },
                            {
                                "change_rotation_complete", (System.Action)delegate
                                {
                                    // Once rotation completes, all GUIs are destroyed before the
                                    // mini game starts.
                                    GUIManager.instance.DestroyAllGUIs();
                                    BusRush.MiniGame.GameManager.Instance.StartGame();
                                }
                            },
                            {
                                "code_open_gui", (System.Action)delegate
                                {
                                    // Runs when the orientation GUI opens: removes the in-game
                                    // loading GUI and switches the screen to landscape.
                                    Destroy(GUIManager.instance.GetComponentInChildren<GUILoadingIngame>().gameObject);
                                    Screen.orientation = ScreenOrientation.Landscape;
                                }
                            }
                        }
                    }
                });

            AnalyticsEventSender.Instance.LogEvent("snake_selection");
        }

        /// <summary>
        /// Reads the persisted semicolon-separated button order and reports the clicked mode's
        /// zero-based position as Button Clicked. For example, an order of
        /// BtnModeLevels;BtnModeEndless reports 1 for Endless, while an empty or unmatched order
        /// reports no position. It then logs Selection, and logs First Selection only while
        /// first_button_pressed is unset. That flag is shared by all modes, so only the first mode
        /// ever picked gets it; Levels and Multiplayer also record a ButtonPress.
        /// </summary>
        public void SendGoogleAnalytics(GameMode gameMode)
        {
            string order = FilePlayerPrefs.GetString("order_button_menu", string.Empty);
            string[] orderSplitted = order.Split(';');
            switch (gameMode)
            {
                case GameMode.Endless:
                    for(int i = 0; i < orderSplitted.Length; i++)
                    {
                        if(orderSplitted[i].Equals("BtnModeEndless"))
                        {
                            AnalyticsEventSender.Instance.SaveEvent("Modes", "Button Clicked", i.ToString(), 1);
                            break;
                        }
                    }
                    AnalyticsEventSender.Instance.SaveEvent("Modes", "Selection", "Endless", 1);
                    if (FilePlayerPrefs.GetInt("first_button_pressed", 0) != 1)
                    {
                        AnalyticsEventSender.Instance.SaveEvent("Modes", "First Selection", "Endless", 1);
                        FilePlayerPrefs.SetInt("first_button_pressed", 1);
                    }
                    break;
                case GameMode.Mission:
                    for (int i = 0; i < orderSplitted.Length; i++)
                    {
                        if (orderSplitted[i].Equals("BtnModeLevels"))
                        {
                            AnalyticsEventSender.Instance.SaveEvent("Modes", "Button Clicked", i.ToString(), 1);
                            break;
                        }
                    }
                    AnalyticsEventSender.Instance.SaveEvent("Modes", "Selection", "Levels", 1);
                    AnalyticsEventSender.Instance.ButtonPress("Levels");
                    if (FilePlayerPrefs.GetInt("first_button_pressed", 0) != 1)
                    {
                        AnalyticsEventSender.Instance.SaveEvent("Modes", "First Selection", "Levels", 1);
                        FilePlayerPrefs.SetInt("first_button_pressed", 1);
                    }
                    break;
                case GameMode.Multiplayer:
                    for (int i = 0; i < orderSplitted.Length; i++)
                    {
                        if (orderSplitted[i].Equals("BtnModeMultiplayer"))
                        {
                            AnalyticsEventSender.Instance.SaveEvent("Modes", "Button Clicked", i.ToString(), 1);
                            break;
                        }
                    }
                    AnalyticsEventSender.Instance.SaveEvent("Modes", "Selection", "Multiplayer", 1);
                    AnalyticsEventSender.Instance.ButtonPress("Multiplayer");
                    if (FilePlayerPrefs.GetInt("first_button_pressed", 0) != 1)
                    {
                        AnalyticsEventSender.Instance.SaveEvent("Modes", "First Selection", "Multiplayer", 1);
                        FilePlayerPrefs.SetInt("first_button_pressed", 1);
                    }
                    break;
                case GameMode.Snake_MiniGame:
                    for (int i = 0; i < orderSplitted.Length; i++)
                    {
                        if (orderSplitted[i].Equals("BtnMiniGameSnake"))
                        {
                            AnalyticsEventSender.Instance.SaveEvent("Modes", "Button Clicked", i.ToString(), 1);
                            break;
                        }
                    }
                    AnalyticsEventSender.Instance.SaveEvent("Modes", "Selection", "snake_minigame", 1);
                    if (FilePlayerPrefs.GetInt("first_button_pressed", 0) != 1)
                    {
                        AnalyticsEventSender.Instance.SaveEvent("Modes", "First Selection", "snake_minigame", 1);
                        FilePlayerPrefs.SetInt("first_button_pressed", 1);
                    }
                    break;
            }
        }
    }
}
