using UnityEngine;
using AlbeTix;
using System;
using System.Collections.Generic;

namespace AlbeTix.CrossPromotion
{
	/// <summary>
	/// Singleton that holds the parsed ad list, downloads the images one by one, and gives out the
	/// next ready ad to one waiting callback.
	/// One manager for both cross-promotions: the bubble one (namespace CrossPromotion: SetAds,
	/// GetNextAd(GetNextAdDelegate)) and the views one (ads and proxy from Initialize, views made
	/// from prefabs by InstantiateAd, shown-state kept on the ads).
	/// </summary>
	public class CrossPromotionManager : MonoBehaviour
	{
		public delegate void GetNextAdDelegate(CrossPromotionAd crossPromotionAd);
		
		private static CrossPromotionManager s_instance;

		[SerializeField]
		private AdType m_AdType;

		[SerializeField]
		private List<ACPView> m_AdPrefabs = new List<ACPView>();

		[SerializeField]
		private Transform m_AdParent;

		[SerializeField]
		private GameObject m_InfoPanel;

		private ICrossPromotionProxy m_Proxy;
		private ACPView m_AdShown;
		private GameObject m_InfoPanelInstance;

		private AdType m_NextAdType;
		private Action<CrossPromotionAd> m_NextAdCallback = null;

		public event Action<CrossPromotionAd> onAdClicked;
		public event Action<GameObject> onInfoPanelShowed;

		private bool isInitialized;

		private List<CrossPromotionAd> _adsList;
		private int _downloadIndex = 0;
		private bool _imagesDownloadStarted = false;
		private int _currentIndex = 0;
		
		public bool isInBubbleMode = false;

		private GetNextAdDelegate _getNextAdCallback = null;

		public bool IsInitialized
		{
			get{ return isInitialized; }
			set{ isInitialized = value; }
		}

		public int AdsDownloaded
		{
			get
			{
				// This is one more than the count of images downloaded and kept.
				return this._downloadIndex + 1;
			}
		}

		public static CrossPromotionManager GetInstance()
		{
			return s_instance;
		}

		public static CrossPromotionManager Instance
		{
			get { return s_instance; }
		}

		/// <summary>
		/// Null until Initialize(list, proxy) is called.
		/// </summary>
		public ICrossPromotionProxy proxy
		{
			get { return m_Proxy; }
		}

		/// <summary>
		/// The kind of view InstantiateAd() makes; set on the manager in the scene.
		/// </summary>
		public AdType adType
		{
			get { return m_AdType; }
		}
		
		void Awake()
		{
			if (s_instance == null)
			{
				s_instance = this;
				this.Initialize();
			}
			else
			{
				Destroy(this.gameObject);
			}
		}

		private void Initialize()
		{
			isInitialized = false;
			this._adsList = new List<CrossPromotionAd>();
			this.isInBubbleMode = false;
		}

		/// <summary>
		/// Format: count#image#url#image#url... Any parse or index error leaves IsInitialized
		/// false, but ads added before the error stay in the list.
		/// </summary>
		public void SetAds(string crossPromotionString)
		{
			try
			{
				string[] arrayFromString = crossPromotionString.Split('#');
				
				int currentIndex = 0;
				int numberOfAds = int.Parse(arrayFromString[currentIndex]);
				currentIndex++;

				for(int i = 0; i < numberOfAds; i++)
				{
					string urlImage = arrayFromString[currentIndex];
					currentIndex++;
					string urlAd = arrayFromString[currentIndex];
					currentIndex++;
					
					CrossPromotionAd ad = new CrossPromotionAd(urlImage, urlAd);
					
					this._adsList.Add(ad);
					
					Debug.Log("CrossPromotion - Ad correclty added to crossPromotion ads list");
				}

				isInitialized = true;
			}
			catch(System.Exception e)
			{
				Debug.Log("CrossPromotion - Error parsing cross promotion ads: " + e);
			}
		}

		/// <summary>
		/// Takes the proxy's list as it is (the proxy keeps handing out the same list) and starts
		/// the image downloads.
		/// </summary>
		public void Initialize(List<CrossPromotionAd> ads, ICrossPromotionProxy proxy)
		{
			this.m_Proxy = proxy;
			this._adsList = ads;
			this._downloadIndex = 0;
			this._currentIndex = 0;
			isInitialized = true;

			if(!this._imagesDownloadStarted)
			{
				this._imagesDownloadStarted = true;
				this.DownloadNextAdImage();
			}
		}

		private void DownloadNextAdImage()
		{
			if(this._downloadIndex < this._adsList.Count)
				StartCoroutine(this._adsList[this._downloadIndex].DownloadImage(new CrossPromotionAd.ImageDownloadDelegate(this.ImageDownloadedCallback)));
		}

		/// <summary>
		/// A failed image is removed, so the same index then points to the next ad; a waiting
		/// request is retried before the next download starts.
		/// </summary>
		public void ImageDownloadedCallback()
		{
			if(!this._adsList[this._downloadIndex].IsAvailable())
				this._adsList.RemoveAt(this._downloadIndex);
			else
				this._downloadIndex++;
		
			this.GetNextAd();
			this.GiveNextAdOfType();
			this.DownloadNextAdImage();
		}

		public void GetNextAd(GetNextAdDelegate callback)
		{
			if(!this._imagesDownloadStarted)
			{
				this._imagesDownloadStarted = true;
				this.DownloadNextAdImage();
			}

			this._getNextAdCallback = callback;
			
			this.GetNextAd();
		}

		/// <summary>
		/// An ad is given out only if the one at the cursor has finished downloading; otherwise the
		/// callback waits for the next download callback.
		/// </summary>
		private void GetNextAd()
		{
			if(this._getNextAdCallback == null)
				return;

			if(this._currentIndex < this._adsList.Count && this._adsList[this._currentIndex].IsAvailable())
			{
				int index = this._currentIndex;
				this._currentIndex++;
				this._getNextAdCallback(this._adsList[index]);
				// Cleared after the call, so each request gets at most one ad.
				this._getNextAdCallback = null;
			}
		}

		/// <summary>
		/// Gives callback the first downloaded ad of type not shown yet; without one it waits for
		/// the next finished download. A new request replaces a waiting one.
		/// </summary>
		public void GetNextAd(AdType type, Action<CrossPromotionAd> callback)
		{
			if(!this._imagesDownloadStarted)
			{
				this._imagesDownloadStarted = true;
				this.DownloadNextAdImage();
			}

			this.m_NextAdType = type;
			this.m_NextAdCallback = callback;

			this.GiveNextAdOfType();
		}

		private void GiveNextAdOfType()
		{
			if(this.m_NextAdCallback == null)
				return;

			CrossPromotionAd ad = this._adsList.Find(x => x.adType == this.m_NextAdType && !x.isShowed && x.IsAvailable());
			if(ad != null)
			{
				Action<CrossPromotionAd> callback = this.m_NextAdCallback;
				this.m_NextAdCallback = null;
				callback(ad);
			}
		}

		/// <summary>
		/// True while an ad of adType has not been shown yet (downloaded or still downloading;
		/// failed downloads leave the list).
		/// </summary>
		public bool HasAdAvailable()
		{
			return this._adsList.Exists(x => x.adType == this.m_AdType && !x.isShowed);
		}

		public void RestartAdShowed(AdType type)
		{
			foreach(CrossPromotionAd ad in this._adsList)
			{
				if(ad.adType == type)
					ad.isShowed = false;
			}
		}

		public ACPView InstantiateAd()
		{
			return this.InstantiateAd(this.m_AdType);
		}

		/// <summary>
		/// Makes the view of type from its prefab. Nothing is made (null) while another view is
		/// shown, without a prefab of that type, or, for views that show downloaded ads (all but
		/// LoadScreen, which brings its own games), before an image of that type has arrived.
		/// </summary>
		public ACPView InstantiateAd(AdType type)
		{
			if(this.m_AdShown != null)
				return null;

			if(type != AdType.LoadScreen && !this._adsList.Exists(x => x.adType == type && x.IsAvailable()))
				return null;

			ACPView prefab = this.m_AdPrefabs.Find(x => x != null && x.adType == type);
			if(prefab == null)
				return null;

			ACPView view = this.m_AdParent != null ? Instantiate(prefab, this.m_AdParent) : Instantiate(prefab);
			view.adClosed += () => this.OnAdViewClosed(view);
			this.m_AdShown = view;
			return view;
		}

		private void OnAdViewClosed(ACPView view)
		{
			if(object.ReferenceEquals(this.m_AdShown, view))
			{
				this.m_AdShown = null;
				this.m_NextAdCallback = null;
			}
		}

		public bool ExistAdsShown()
		{
			return this.m_AdShown != null || this.m_InfoPanelInstance != null;
		}

		/// <summary>
		/// Back press: closes the info panel when it is open, else the shown view.
		/// </summary>
		public void CloseAdShown()
		{
			if(this.m_InfoPanelInstance != null)
			{
				Destroy(this.m_InfoPanelInstance);
				this.m_InfoPanelInstance = null;
			}
			else if(this.m_AdShown != null)
			{
				Destroy(this.m_AdShown.gameObject);
				this.m_AdShown = null;
				this.m_NextAdCallback = null;
			}
		}

		/// <summary>
		/// Removes the shown view and the info panel, e.g. when the screen under them loses focus.
		/// </summary>
		public void DestroyAd()
		{
			if(this.m_InfoPanelInstance != null)
			{
				Destroy(this.m_InfoPanelInstance);
				this.m_InfoPanelInstance = null;
			}

			if(this.m_AdShown != null)
			{
				Destroy(this.m_AdShown.gameObject);
				this.m_AdShown = null;
			}
			this.m_NextAdCallback = null;
		}

		/// <summary>
		/// Opens the ad's store page and tells the listeners (analytics).
		/// </summary>
		public void AdOnClick(CrossPromotionAd ad)
		{
			ad.isShowed = true;
			Application.OpenURL(ad.url);

			if(this.onAdClicked != null)
				this.onAdClicked(ad);
		}

		public void ShowInfoPanel()
		{
			if(this.m_InfoPanelInstance != null || this.m_InfoPanel == null)
				return;

			this.m_InfoPanelInstance = Instantiate(this.m_InfoPanel);

			if(this.onInfoPanelShowed != null)
				this.onInfoPanelShowed(this.m_InfoPanelInstance);
		}

		public void RestartAdSequence()
		{
			this._currentIndex = 0;
		}

		public void ExitBubbleMode()
		{
			global::CrossPromotion.CrossPromotionController[] controllers = FindObjectsOfType<global::CrossPromotion.CrossPromotionController>();
			
			foreach(global::CrossPromotion.CrossPromotionController c in controllers)
			{
				c.OnBackgroundTouch();
				c.OnBackgroundRelease();
			}

			this._getNextAdCallback = null;
		}
	}
}
