/*
 * Loads and shows an Audience Network interstitial through the BxAd lifecycle. Each Load disposes
 * any previous InterstitialAd, creates one for AdUnitId, registers it with the wrapper's
 * GameObject, attaches the handlers and requests an ad. The handlers call the BxAd methods
 * directly, and those methods then queue the user callbacks.
 */
using UnityEngine;

using AlbeTix.Ads;
using AudienceNetwork;
 

namespace AlbeTix.Ads.Facebook
{
    public class BxFacebookInterstitial: BxAd
    {
        
        #region Attributes

        private InterstitialAd interstitial;

        #endregion

        #region Properties

        public string AdUnitId {get; protected set;}

        #endregion

        #region Constructors

        public BxFacebookInterstitial(MonoBehaviour w, string id, string adUnitId): base(w, id) 
        {
            AdUnitId = adUnitId;
            AdCompany = "Facebook";
        }

        #endregion

        #region Callback Handlers

        #region Events

        protected virtual void HandleOnAdLoaded()
        {
            OnAdLoaded(new BxAdEventArgs() {
                Message = $"Facebook Ad {Id} Loaded Succesful"
            });
        }

        protected virtual void HandleOnAdFailedToLoad(string error)
        {
            UnregisterEvents();
            OnAdFailedToLoad(new BxAdEventArgs() {
                Message = $"Facebook Ad {Id} Failed to Load, reason: {error}"
            });
        }

        /// <summary>
        /// An impression is reported as opening, which sets State to Showing.
        /// </summary>
        protected virtual void HandleOnAdImpression()
        {
            OnAdOpening(new BxAdEventArgs() {
                Message = $"Facebook Ad {Id} Impression Counted"
            });
        }

        /// <summary>
        /// Both the close event and the activity-destroyed event end here; the first one to arrive
        /// detaches both, so the other no longer reaches this object and OnAdClosed runs once per
        /// shown ad.
        /// </summary>
        protected virtual void HandleOnAdClosed()
        {
            UnregisterEvents();
            OnAdClosed(new BxAdEventArgs() {
                Message = $"Facebook Ad {Id} Closed"
            });
        }

        #endregion

        #endregion

        #region Methods

        public override void Load()
        {   
            if (interstitial != null) {
                // Destroy also resets State and stops a pending retry through base Destroy before
                // the new object is created.
                Destroy();
            }

            this.interstitial = new InterstitialAd(this.AdUnitId);
            
            // The SDK object is tied to the wrapper's GameObject, so the wrapper must still exist
            // when Load runs.
            this.interstitial.Register(Wrapper.gameObject);

            // Clearing before adding keeps each handler attached once.
            UnregisterEvents();
            RegisterEvents();

            interstitial.LoadAd();
        }

        public override void Show() 
        {
            // There is no loaded check; a Show before loading has finished is passed straight to
            // the SDK.
            if (interstitial == null) return;
            
            interstitial.Show();
        }

        public override void Destroy() 
        {
            base.Destroy();
            UnregisterEvents();
            // The field keeps the disposed object, so a later Load finds it non-null and calls
            // Destroy again before replacing it.
            if (interstitial != null) {
                interstitial.Dispose();
            }
        }


        protected void UnregisterEvents() 
        {
            if (interstitial == null) return;

            interstitial.InterstitialAdDidLoad                      -= this.HandleOnAdLoaded;
            interstitial.InterstitialAdDidFailWithError             -= this.HandleOnAdFailedToLoad; 
            interstitial.InterstitialAdWillLogImpression            -= this.HandleOnAdImpression;
            interstitial.interstitialAdDidClose                     -= this.HandleOnAdClosed;
            interstitial.interstitialAdActivityDestroyed            -= this.HandleOnAdClosed;
        }

        protected void RegisterEvents() 
        {
            if (interstitial == null) return;

            interstitial.InterstitialAdDidLoad                      += this.HandleOnAdLoaded;
            interstitial.InterstitialAdDidFailWithError             += this.HandleOnAdFailedToLoad; 
            interstitial.InterstitialAdWillLogImpression            += this.HandleOnAdImpression;
            interstitial.interstitialAdDidClose                     += this.HandleOnAdClosed;
            interstitial.interstitialAdActivityDestroyed            += this.HandleOnAdClosed;
        }

        #endregion
    }
}
