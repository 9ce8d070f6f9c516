/*
 * Loads and shows an AdMob interstitial, keeping one InterstitialAd at a time. Each Load replaces
 * the previous one through Destroy, attaches the BxAdmobAd handlers and requests an ad built by
 * the shared AdmobWrapper.
 */
using GoogleMobileAds.Api;
using UnityEngine;

using AlbeTix.Ads.Admob;
using AlbeTix.Ads;

namespace AlbeTix.Ads.Admob
{
    public class BxAdmobInterstitial: BxAdmobAd
    {
        #region Attributes

        private InterstitialAd interstitial;

        private AdmobWrapper admobWrapper;

        #endregion

        #region Constructors

        public BxAdmobInterstitial(MonoBehaviour w, string id, string adUnitId): base(w, id, adUnitId) 
        {
            admobWrapper = Wrapper as AdmobWrapper;
        }

        #endregion

        #region Methods

        public override void Load()
        {   
            if (interstitial != null) {
                // Destroy also runs base Destroy, which resets State to Uninitialized and stops
                // any pending retry coroutine before the replacement is created.
                Destroy();
            }

            interstitial = new InterstitialAd(AdUnitId);

            // Unregistering first means each handler is attached only once to the new object.
            UnregisterEvents();
            RegisterEvents();

            interstitial.LoadAd(admobWrapper.BuildAdRequest());
        }

        public override void Show() 
        {
            // Until the SDK reports the ad as loaded, a call just returns.
            if (interstitial == null || !interstitial.IsLoaded()) return;
            interstitial.Show();
        }

        public override void Destroy() 
        {
            base.Destroy();
            UnregisterEvents();
            if (interstitial != null) {
                interstitial.Destroy();
                interstitial = null;
            }
        }


        protected override void UnregisterEvents() 
        {
            if (interstitial == null) return;

            interstitial.OnAdLoaded        -= this.HandleOnAdLoaded;
            interstitial.OnAdFailedToLoad  -= this.HandleOnAdFailedToLoad; 
            interstitial.OnAdOpening       -= this.HandleOnAdOpening;
            interstitial.OnAdClosed        -= this.HandleOnAdClosed;
        }

        protected override void RegisterEvents() 
        {
            if (interstitial == null) return;

            interstitial.OnAdLoaded        += this.HandleOnAdLoaded;
            interstitial.OnAdFailedToLoad  += this.HandleOnAdFailedToLoad; 
            interstitial.OnAdOpening       += this.HandleOnAdOpening;
            interstitial.OnAdClosed        += this.HandleOnAdClosed;
        }

        #endregion
    }
}
