/*
 * Shows one interstitial cross-promotion ad. Start checks whether the manager has an ad available.
 * If none is, it either resets the shown ads (auto-reset) or destroys itself, and otherwise asks
 * the manager for the next ad with OnCreateAd as callback. OnCreateAd picks the UI root matching
 * the remote-config size mode and the screen orientation. Setting then activates that root's
 * Vertical or Horizontal child to match the image shape and wires its icon and buttons.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

namespace AlbeTix.CrossPromotion
{
	public class InterstitialCPView : ACPView
	{
		/// <summary>
		/// One entry per size-mode and screen-orientation pair. Entries that don't match the
		/// current pair are deactivated.
		/// </summary>
		[Serializable]
		public class ModeSetting
		{
			[SerializeField]
			public Orientation orientation;
			[SerializeField]
			public Transform uiGo;
			[SerializeField]
			public InterstitialMode sizeType;
		}

		
		[SerializeField]
		InterstitialMode m_SizeTypeDefault;
		[SerializeField]
		List<ModeSetting> m_InterstitialSetting;


		CrossPromotionAd m_CrossPromotionAd;

		Image m_Icon;
		Button m_InstallButton;
		Button m_CloseButton;
		Button m_InfoButton;
		[SerializeField]
		bool m_AutoReset = true;

		public enum Orientation
		{
			Vertical,
			Horizontal
		}

		[Header("Only Editor")]
		[SerializeField] Orientation m_ScreenOrientation = Orientation.Horizontal;
		[SerializeField] Orientation m_InterstitialOrientation = Orientation.Horizontal;


		void Start () 
		{
			m_AutoReset = GetAutoReset();
			if (!CrossPromotionManager.Instance.HasAdAvailable())
			{
				if(m_AutoReset)
					CrossPromotionManager.Instance.RestartAdShowed(adType);
				else
				{
					DestroySelf();
					return;
				}
					
			}
			CrossPromotionManager.Instance.GetNextAd(adType, OnCreateAd);
		}

		public bool GetAutoReset()
		{
			// The serialized flag supplies the default. Only a property value of 1 gives true.
			// Example: property unset with m_AutoReset true gives a default of 1, so the result is
			// true; a property value of 2 gives false.
			return CrossPromotionManager.Instance.proxy.GetIntProperty("cross_promotion_auto_reset", m_AutoReset ? 1 : 0) == 1 ? true : false;
		}

		private void OnCreateAd(CrossPromotionAd crossPromotionAd)
		{
			m_SizeTypeDefault = GetSizeType();
			// The chosen mode is stored on the ad so that click analytics can report it as a size
			// letter.
			crossPromotionAd.crossPromotionMode = (int) m_SizeTypeDefault;

			Orientation screenOrientation = m_ScreenOrientation;
			screenOrientation = GetScreenOrientation();

			Transform uiGo = null;
			for(int i = 0 ; i < m_InterstitialSetting.Count ; ++i)
			{
				ModeSetting modeSetting = m_InterstitialSetting[i];
				// Every matching entry is activated, and uiGo ends up as the last match.
				if(modeSetting.sizeType == m_SizeTypeDefault && modeSetting.orientation == screenOrientation)
				{
					uiGo = modeSetting.uiGo;
					uiGo.gameObject.SetActive(true);
				}
				else
				{
					modeSetting.uiGo.gameObject.SetActive(false);
				}	
				
			}
			Setting(crossPromotionAd, uiGo);
		}

		
		public void Setting(CrossPromotionAd crossPromotionAd, Transform uiGo)
		{
			m_CrossPromotionAd = crossPromotionAd;
			// The ad is flagged as shown as soon as it is laid out, before any click or close.
			m_CrossPromotionAd.isShowed = true;

			Orientation interstitialOrientation = m_InterstitialOrientation;
			interstitialOrientation = GetImageOrientation(crossPromotionAd.image);
			
			List<Transform> uiOrientationList = new List<Transform>();
			// The UI root needs children named exactly "Vertical" and "Horizontal". The comparison
			// below ignores case.
			uiOrientationList.Add(uiGo.Find(Orientation.Vertical.ToString()));
			uiOrientationList.Add(uiGo.Find(Orientation.Horizontal.ToString()));

			for(int i = 0 ; i < uiOrientationList.Count ; ++i)
			{
				Transform orientationItem = uiOrientationList[i];
				string orientation = interstitialOrientation.ToString();
				orientationItem.gameObject.SetActive(orientationItem.name.Equals(orientation, StringComparison.OrdinalIgnoreCase));
				if(orientationItem.gameObject.activeSelf)
				{
					// The active child needs Icon, InstallButton, CloseButton and InfoButton
					// children carrying the matching components.
					m_Icon = orientationItem.Find("Icon").GetComponent<Image>();
					m_InstallButton = orientationItem.Find("InstallButton").GetComponent<Button>();
					m_CloseButton = orientationItem.Find("CloseButton").GetComponent<Button>();
					m_InfoButton = orientationItem.Find("InfoButton").GetComponent<Button>();

					m_Icon.sprite = crossPromotionAd.image;
					m_CloseButton.onClick.AddListener(OnCloseClicked);
					m_InfoButton.onClick.AddListener(OnInfoClicked);
					m_InstallButton.onClick.AddListener(OnAdClicked);	
				}
			}
		}

		private Orientation GetImageOrientation(Sprite sprite)
		{
			// A square image counts as Horizontal. Example: 512x1024 is Vertical, and 1024x1024 is
			// Horizontal.
			return (sprite.texture.width < sprite.texture.height) ? Orientation.Vertical : Orientation.Horizontal;
		}

		public Orientation GetScreenOrientation()
		{
			// Landscape orientations give Horizontal. Every other value, including portrait and
			// auto-rotation, gives Vertical.
			if (Screen.orientation == ScreenOrientation.LandscapeLeft || Screen.orientation == ScreenOrientation.LandscapeLeft ||
		           Screen.orientation == ScreenOrientation.LandscapeRight)
				return Orientation.Horizontal;
			else
				return Orientation.Vertical;
		}

		private InterstitialMode GetSizeType()
		{
			// The remote-config integer is cast straight to the enum, with the current default as
			// fallback.
			return (InterstitialMode) CrossPromotionManager.Instance.proxy.GetIntProperty("cross_promo_interstial_mode", (int)m_SizeTypeDefault);
		}

		public void OnAdClicked()
		{
			CrossPromotionManager.Instance.AdOnClick(m_CrossPromotionAd);
			DestroySelf();
		}

		public void OnCloseClicked()
		{
			DestroySelf();
		}

		public void OnInfoClicked()
		{
			CrossPromotionManager.Instance.ShowInfoPanel();
		}
	}
}
