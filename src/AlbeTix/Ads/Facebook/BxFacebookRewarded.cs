/*
 * Loads and shows an Audience Network rewarded video through the BxRewardedAd lifecycle. Every SDK
 * handler wraps its BxAd call in UnityMainThreadDispatcher, so state changes, the retry logic and
 * the max-retry notification run on the dispatcher's thread; the base methods then queue the user
 * callbacks a second time. Load replaces any previous RewardedVideoAd, and a completed video is
 * reported as a reward.
 */
using UnityEngine;

using AlbeTix.Ads;
using AudienceNetwork;

namespace AlbeTix.Ads.Facebook
{
    public class BxFacebookRewarded : BxRewardedAd
    {
        #region Attributes

        private RewardedVideoAd rewardedVideoAd;

        /// <summary>
        /// Built fresh on each Load and handed to the RewardedVideoAd constructor.
        /// </summary>
        private RewardData rewardData;

        #endregion

        #region Constructors

        public BxFacebookRewarded(MonoBehaviour w, string id, string adUnitId): base(w, id) 
        {
            AdUnitId = adUnitId;
            AdCompany = "Facebook";
        }


        #endregion

        #region Properties

        public string AdUnitId {get; protected set;}

        #endregion

        #region Callback Handlers

        #region Events

        protected virtual void HandleOnAdLoaded()
        {
            // Because this is queued, State becomes Loaded only when the dispatcher runs it;
            // OnAdLoaded then queues the listener callback once more.
            UnityMainThreadDispatcher.Instance.Enqueue(() => {
                OnAdLoaded(new BxAdEventArgs() {
                    Message = $"Facebook Ad {Id} Loaded Succesful"
                });
            });
        }

        protected virtual void HandleOnAdFailedToLoad(string error)
        {
            // Handlers are detached immediately, before the queued failure handling runs; the
            // retry's Load attaches them to a new object.
            UnregisterEvents();

            UnityMainThreadDispatcher.Instance.Enqueue(() => {
                OnAdFailedToLoad(new BxAdEventArgs() {
                    Message = $"Facebook Ad {Id} Failed to Load, reason: {error}"
                });
            });
        }

        protected virtual void HandleOnAdImpression()
        {
            UnityMainThreadDispatcher.Instance.Enqueue(() => {
                OnAdOpening(new BxAdEventArgs() {
                    Message = $"Facebook RewardedAd {Id} Impression Counted"
                });
            });
        }

        protected virtual void HandleOnAdClosed()
        {
            // Detached now so that later events from this object are ignored; the queued
            // OnAdClosed may then call Load when ReloadOnClose is set, which attaches them to a
            // replacement.
            UnregisterEvents();

            UnityMainThreadDispatcher.Instance.Enqueue(() => {
                OnAdClosed(new BxAdEventArgs() {
                    Message = $"Facebook Ad {Id} Closed"
                });
            });
        }

        /// <summary>
        /// Completing the video counts as a reward by itself, so GotReward is true here.
        /// </summary>
        private void HandleOnRewardedVideoComplete() 
        {
            UnityMainThreadDispatcher.Instance.Enqueue(() => {
                OnAdRewarded(new BxRewardedAdEventArgs(){
                    Message = $"Facebook Ad {Id} Completed",
                    GotReward = true,
                });
            });
        }

        private void HandleOnAdRewardValidated() 
        {
            UnityMainThreadDispatcher.Instance.Enqueue(() => {
                OnAdRewarded(new BxRewardedAdEventArgs(){
                    Message = $"Facebook Ad {Id} Validated",
                    GotReward = true, 
                });
            });
        }

        private void HandleOnAdRewardNotValidated() 
        {
            UnityMainThreadDispatcher.Instance.Enqueue(() => {
                OnAdRewarded(new BxRewardedAdEventArgs(){
                    Message = $"Facebook Ad {Id} Not Validated",
                    GotReward = false,
                });
            });
        }
        #endregion

        #endregion

        #region Methods

        public override void Load()
        {   
            if (rewardedVideoAd != null) {
                // Destroy resets State and stops a pending retry through base Destroy, and the old
                // object is disposed before it is replaced.
                Destroy();
            }

            this.rewardData = new RewardData();
            this.rewardData.Currency = "NOT_SET";
            this.rewardData.UserId   = "NOT_SET";

            this.rewardedVideoAd = new RewardedVideoAd(AdUnitId, rewardData);

            // Register ties the ad to the wrapper's GameObject before any handler is attached or
            // any load is requested.
            this.rewardedVideoAd.Register(Wrapper.gameObject);

            UnregisterEvents();
            RegisterEvents();

            rewardedVideoAd.LoadAd();
        }

        public override void Show() 
        {
            // There is no loaded check; Show is forwarded whenever an object exists, even before
            // its load finishes.
            if (rewardedVideoAd == null) return;
            
            rewardedVideoAd.Show();
        }

        public override void Destroy() 
        {
            base.Destroy();
            UnregisterEvents();
            // The field is left pointing at the disposed object, so a later Load still takes the
            // Destroy branch.
            if (rewardedVideoAd != null) {
                rewardedVideoAd.Dispose();
            }
        }


        protected void UnregisterEvents() 
        {
            if (rewardedVideoAd == null) return;

            rewardedVideoAd.RewardedVideoAdDidLoad                      -= this.HandleOnAdLoaded;
            rewardedVideoAd.RewardedVideoAdDidFailWithError             -= this.HandleOnAdFailedToLoad; 
            rewardedVideoAd.RewardedVideoAdWillLogImpression            -= this.HandleOnAdImpression;
            rewardedVideoAd.RewardedVideoAdComplete                     -= this.HandleOnRewardedVideoComplete;
            rewardedVideoAd.RewardedVideoAdDidClose                     -= this.HandleOnAdClosed;
        }

        protected void RegisterEvents() 
        {
            if (rewardedVideoAd == null) return;

            rewardedVideoAd.RewardedVideoAdDidLoad                      += this.HandleOnAdLoaded;
            rewardedVideoAd.RewardedVideoAdDidFailWithError             += this.HandleOnAdFailedToLoad; 
            rewardedVideoAd.RewardedVideoAdWillLogImpression            += this.HandleOnAdImpression;
            rewardedVideoAd.RewardedVideoAdComplete                     += this.HandleOnRewardedVideoComplete;
            rewardedVideoAd.RewardedVideoAdDidClose                     += this.HandleOnAdClosed;
        }
        #endregion
    }
}
