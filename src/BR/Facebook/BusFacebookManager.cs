/*
 * Game-specific layer over the generic Facebook manager. It gates login on the static
 * isFacebookActive flag, rewards the first successful login and decides when to show the Facebook
 * invitation popup. Start reads the popup thresholds from remote config, increments a persisted
 * session counter and subscribes to game-over and mission-unlock messages. Each of those messages
 * triggers a delayed upload of local data, and OnDestroy removes the listeners. Login, the
 * auto-login in InitCallback and IsFacebookPopUpAvailable all depend on isFacebookActive and on
 * flags persisted in player prefs.
 */
using UnityEngine;
using System.Collections;
using Facebook;
using UI;
using System;
using BR.Store;
using AlbeTix;

namespace BR.Facebook
{
	/// <summary>
	/// Bus facebook manager.
	/// </summary>
	public class BusFacebookManager : FacebookManagerBase<BusUserData>
	{
		/// <summary>
		/// Number of levels played this session at which the levels popup may appear. Remote config
		/// can replace it, and the check needs an exact match.
		/// </summary>
		private static int m_facebookPopupLevelsPlaycount;

		public static bool isFacebookActive;

		private static string m_facebookSessionCount = "FacebookSessionCount";

		private static string AUTO_LOGIN_ID = "IsLoggedInFacebook";

		/// <summary>
		/// Minimum session counts before the levels popup or the main-menu popup may appear. Both
		/// can be replaced from remote config in Start.
		/// </summary>
		private static int m_facebookPopupLevelsSessions = 3;
		private static int m_facebookPopupMainmenuSessions = 2;

		private static int m_isFacebookActiveServer;

		protected override void Awake()
		{
			base.Awake();
		}

		void Start () 
		{			
			m_isFacebookActiveServer = BxRemoteConfig.instance.GetIntProperty("facebook_active", 1);
			// Reset on each Start, so Login refuses and IsFacebookPopUpAvailable returns false
			// until something sets it to true.
			isFacebookActive = false;

			m_facebookPopupLevelsSessions = BxRemoteConfig.instance.GetIntProperty("facebook_popup_levels_sessions", m_facebookPopupLevelsSessions);
			m_facebookPopupLevelsPlaycount = BxRemoteConfig.instance.GetIntProperty("facebook_popup_levels_playcount", m_facebookPopupLevelsPlaycount);

			m_facebookPopupMainmenuSessions = BxRemoteConfig.instance.GetIntProperty("facebook_popup_mainmenu_sessions", m_facebookPopupMainmenuSessions);

			Messenger.AddListener(BusEvent.GameStateEvents.GameOver, GameOver);
			Messenger.AddListener<Level>(BusEvent.MissionModeEvents.MissionUnlocked, MissionUnlockedEvent);
			// Counts this launch. With the default main-menu threshold of 2, the popup becomes
			// possible from the second session on.
			SetFacebookSession();
		}

		protected override void InitCallback()
		{
			base.InitCallback();

			if (isFacebookActive == true)
			{
				// Auto-login runs only after an earlier successful login stored 1 under this key;
				// Logout stores 0.
				if (FilePlayerPrefs.GetInt(AUTO_LOGIN_ID, 0) == 1)
				{
					base.Login();
				}
			}
		}

		public override void OnDestroy()
		{
			base.OnDestroy();
			Messenger.RemoveListener(BusEvent.GameStateEvents.GameOver, GameOver);
			Messenger.RemoveListener<Level>(BusEvent.MissionModeEvents.MissionUnlocked, MissionUnlockedEvent);
		}

		private void GameOver()
		{
			if (Configuration.currentGameMode == GameMode.Endless)
			{
				// At game over only endless games upload, while every mission unlock also starts
				// the upload.
				StartCoroutine(WaitSendData());
			}
		}

		private void SetFacebookSession()
		{
			int value = FilePlayerPrefs.GetInt(m_facebookSessionCount);
			value++;
			FilePlayerPrefs.SetInt(m_facebookSessionCount, value);
		}

		private static int GetFacebookSession()
		{
			return FilePlayerPrefs.GetInt(m_facebookSessionCount);
		}

		private IEnumerator WaitSendData()
		{
			// Waits one second before SaveLocalData, which then reads the latest stored score and
			// level.
			yield return new WaitForSeconds(1f);
			SaveLocalData();
		}

		private void MissionUnlockedEvent(Level level)
		{
			StartCoroutine(WaitSendData());
		}

		public override void Login(System.Action<bool> callback = null)
		{
			if (!isFacebookActive)
			{
				if (callback != null)
				{
					callback(false);
				}
				return;
			}

			base.Login((success) =>
			{
				if (success)
				{
					// LoginOnce is true once the reward flag has been stored, so the block below
					// runs only while that flag is unset. It grants the Facebook gift products and
					// three prize tickets once.
					bool firstTime = LoginOnce();

					if (firstTime == false)
					{
						var characters = BusInventory.Instance.GetFacebookGifts();
						foreach (var c in characters)
						{
							BusInventory.Instance.GiveProduct(c, 1);
						}

						BusProduct m_product = (BusProduct)BusInventory.Instance.FindProduct ("csmPrizeTicket");
						BusInventory.Instance.GiveProduct(m_product, 3);

						// If the Facebook screen is already open, it switches to its connected
						// sub-view; otherwise it opens as a popup on that sub-view.
						if (GUIManager.instance.currentGUIId == ConstGUI.facebook)
						{
							if (GUIManager.instance.currentGUI is global::UI.GUISubGUIBase)
							{
								var tempGUI = GUIManager.instance.currentGUI as global::UI.GUISubGUIBase;
								tempGUI.ShowSubGui(ConstGUI.Facebook.connected);
							}
						}
						else

						{
							GUIManager.instance.ShowPopup(ConstGUI.facebook,
								"index", ConstGUI.Facebook.connected);
						}

						FilePlayerPrefs.SetInt("FacebookLogin", 1);
					}

					// Set on every successful login, so InitCallback logs in again automatically
					// at the next launch.
					FilePlayerPrefs.SetInt(AUTO_LOGIN_ID, 1);

				}
				else
				{
					GUIManager.instance.ShowPopup(ConstGUI.popupGeneric, "index", ConstGUI.PopupGeneric.acceptNoTitle);
					global::UI.GUISubGUIBase.PutExtra(GUIManager.instance.currentGUI, "descriptionId", "facebook_connect_failed_lbl");
				}
				
				if (callback != null)
				{
					callback(success);
				}

			});
		}

		public override void Logout()
		{
			base.Logout();

			FilePlayerPrefs.SetInt(AUTO_LOGIN_ID, 0);
		}

		public static bool LoginOnce()
		{
			// The key stays at 0 until Login grants the first-login reward.
			int firstLogin = FilePlayerPrefs.GetInt("FacebookLogin");
			bool loginAlready = true;
			if (firstLogin.Equals(0))
			{
				loginAlready = false;
			}
			return loginAlready;
		}

		/// <summary>
		/// gui 1 is checked against the main-menu rules and gui 6 against the levels rules; any
		/// other value returns false. Each popup is offered at most once, because its flag is
		/// stored as 1 as soon as it is allowed, and neither is offered after the first-login
		/// reward. Example: with 2 main-menu sessions, a call in session 1 returns false and the
		/// first call in session 2 returns true.
		/// </summary>
		public static bool IsFacebookPopUpAvailable(int gui)
		{
			if (!isFacebookActive)
				return false;

			int numberOfVisit = GetFacebookSession();
			var gotBonus = LoginOnce();
			var numberOfPlay = MissionGameRules.levelsPlayInSession;
			bool showBullon = false;
			int showMainMenu = FilePlayerPrefs.GetInt("ShowFacebookPopupMainMenu");
			int showFbLevelsPopUp = FilePlayerPrefs.GetInt("ShowFacebookPopupLevels");

			if (!gotBonus)
			{
				switch (gui)
				{
					case 1:
						if (numberOfVisit >= m_facebookPopupMainmenuSessions && showMainMenu != 1)
						{
							FilePlayerPrefs.SetInt("ShowFacebookPopupMainMenu", 1);
							showBullon = true;
						}
						break;
					case 6:
						if (numberOfVisit >= m_facebookPopupLevelsSessions &&
							numberOfPlay == m_facebookPopupLevelsPlaycount && showFbLevelsPopUp != 1)
						{
							FilePlayerPrefs.SetInt("ShowFacebookPopupLevels", 1);
							showBullon = true;
						}
						break;
					default:
						break;
				}
			}

			return showBullon;

		}
	}
}
