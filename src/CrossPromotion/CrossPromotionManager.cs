using UnityEngine;
using AlbeTix;
using System.Collections.Generic;

namespace CrossPromotion
{
	/// <summary>
	/// Singleton that holds the parsed ad list, downloads the images one by one, and gives out the
	/// next ready ad to one waiting callback.
	/// </summary>
	public class CrossPromotionManager : MonoBehaviour
	{
		public delegate void GetNextAdDelegate(CrossPromotionAd crossPromotionAd);
		
		private static CrossPromotionManager s_instance;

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

		public void RestartAdSequence()
		{
			this._currentIndex = 0;
		}

		public void ExitBubbleMode()
		{
			CrossPromotionController[] controllers = FindObjectsOfType<CrossPromotionController>();
			
			foreach(CrossPromotionController c in controllers)
			{
				c.OnBackgroundTouch();
				c.OnBackgroundRelease();
			}

			this._getNextAdCallback = null;
		}
	}
}
