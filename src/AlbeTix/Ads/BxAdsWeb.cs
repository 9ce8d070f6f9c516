using UnityEngine;
using System;
using AlbeTix.Ads;

namespace AlbeTix.Ads
{
	public class BxAdsWeb : iBxAds
	{
		public BxAdsWeb()
		{
		}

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
            String gameLanguage = "var userLang = navigator.language || navigator.userLanguage; u.getUnity().SendMessage( 'BxAds', 'GetBrowserLanguage', userLang ); ";
            #if UNITY_EDITOR
            Debug.Log(gameLanguage);
            #else
	        Application.ExternalEval(gameLanguage);
            #endif   

            String removeCrappyCanvasMargins = @"
           var unity = document.getElementById('unityPlayer');
 
           //facebook
           if(unity == null)
               unity = document.getElementById('unityPlayerEmbed');
 
           if(unity != null)
           {                             
               unity.style.display = 'block';
               unity.style.align = 'center';
               unity.setAttribute('align', 'center');
               unity.children[0].style.display = 'block';
               unity.children[0].style.align = 'center';
               unity.children[0].setAttribute('align', 'center');
               unity.parentNode.setAttribute('align', 'center');
           }
           ";
           #if UNITY_EDITOR
            Debug.Log(removeCrappyCanvasMargins);
           #else
            Application.ExternalEval(removeCrappyCanvasMargins);
            #endif            
	    }
		
		public void ShowHeyzapMediationTestSuite()
		{

        }
	
	    public void ShowBanner()
	    {

        }
	
	    public void ShowSpecificNetworkInterstitial(AdProviders adNetwork)
	    {
	
	    }
	
	    public void ShowSpecificNetworkRewardedAd(AdProviders adNetwork)
	    {
	
	    }
	
	    public Boolean IsAdProviderAvailable(AdProviders adNetwork)
	    {
	        return false;
		}

	    public Boolean isAdProviderInterstitialFill(AdProviders adNetwork)
	    {
	        return false;
	    }

	    public Boolean isAdProviderRewardedFill(AdProviders adNetwork)
	    {
	        return false;
	    }

	    public Boolean isAdProviderBannerFill(AdProviders adNetwork)
	    {
	        return false;
	    }
	
	    public void HideBanner()
	    {
	
	    }
	
	    public Boolean IsBannerShowing()
	    {
	        return false;
	    }
	
	
		public void LoadAdFromPriorities(AdPlacementId placement)
	    {
	        //dummy
	    }

        public void ForceLoadAllRewarded()
        {

        }

        public void ForceLoadAllInterstitial()
        {

        }

        public void ShowInterstitial()
	    {
	
	    }
	
	    public void OnLoaded()
	    {
	
	    }
	
	    public void SetBannerPosition(Int32 position)
	    {
	
	    }
	
		public Int32 GetBannerPosition()
	    {
	        return -1;
	    }
	
	    public void OnApplicationExit()
	    {
	
	    }
	
	    public void OnMoreGames()
	    {
	
		}

	    public void SetAdsEnabled(Boolean enabled)
	    {
	
	    }
	
	    public Boolean IsAdsEnabled()
	    {
	        return false;
	    }
	
	    public Boolean IsRewardedAdAvailableToShow()
	    {
	        return false;
	    }
		
		public Boolean IsInterstitialAvailableToShow(AdPlacementId placement)
		{
		    return false;
		}

        public void LoadNativeAd(Vector2 adSize)
        {

        }

        public void ShowNativeAd(Vector2 screenPosition)
        {

        }

        public void HideNativeAd()
        {
           
        }

	    public void ShowRewardedAd()
	    {
	
	    }

        public void OnExitIngame()
        {

        }

        public void OnEnterIngame()
        {

        }
        public Boolean IsDoubleCoinsAvailable()
        {
            return false;
        }

        public Int32 IsRateAvailable()
        {
            return 0;
        }
        public void SetAdReward(Int32 reward)
        {
        }

        public Int32 GetAdReward()
        {
            return 0;
        }

        public Boolean IsAdRewardAvailable()
        {
            return false;
        }

        public String GetCountry(String country)
        {
            return "US";
        }

        public void OnLose()
        {

        }

        public void OnWin()
        {

        }
	}
}
