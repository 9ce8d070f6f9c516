/*
 * Wraps AdMob's single RewardBasedVideoAd instance, which every BxAdmobRewarded object shares
 * through static fields. Only the object that called Load most recently keeps its handlers
 * attached to that instance: Load detaches the previous owner, takes ownership and requests an ad
 * for its own unit. Show works only for the current owner once the SDK reports a loaded ad, and
 * rewards reach listeners through OnAdRewarded.
 */
using System;
using GoogleMobileAds.Api;
using UnityEngine;

using AlbeTix.Ads.Admob;
using AlbeTix.Ads;

//https://developers.google.com/admob/unity/rewarded-video

namespace AlbeTix.Ads.Admob
{
    public class BxAdmobRewarded : BxRewardedAd
    {
        #region Attributes

        /// <summary>
        /// Static so that all objects agree on which one owns the shared video instance; it is null
        /// before the first Load and after its owner is destroyed.
        /// </summary>
        private static BxAdmobRewarded currentRegisteredRewardedAd;

        /// <summary>
        /// Fetched from RewardBasedVideoAd.Instance on the first Load and kept afterwards, even
        /// when its owner is destroyed.
        /// </summary>
        private static RewardBasedVideoAd rewardBasedVideoInstance;

        private AdmobWrapper admobWrapper;

        #endregion

        #region Constructors

        public BxAdmobRewarded(MonoBehaviour w, string id, string adUnitId): base(w, id) 
        {
            AdUnitId = adUnitId;
            AdCompany = "AdMob";

            admobWrapper = Wrapper as AdmobWrapper;
        }


        #endregion



        #region Properties

        public string AdUnitId {get; protected set;}

        #endregion

        #region Callback Handlers

        #region Events

        protected virtual void HandleOnAdLoaded(object sender, EventArgs args)
        {
            OnAdLoaded(new BxAdEventArgs() {
                Message = $"Admob Ad {Id} Loaded Succesful"
            });
        }

        protected virtual void HandleOnAdFailedToLoad(object sender, AdFailedToLoadEventArgs args)
        {
            UnregisterEvents();
            OnAdFailedToLoad(new BxAdEventArgs() {
                Message = $"Admob Ad {Id} Failed to Load, reason: {args.Message}"
            });
        }

        protected virtual void HandleOnAdOpening(object sender, EventArgs args)
        {
            OnAdOpening(new BxAdEventArgs() {
                Message = $"Admob Ad {Id} Opening"
            });
        }

        protected virtual void HandleOnAdClosed(object sender, EventArgs args)
        {
            UnregisterEvents();
            OnAdClosed(new BxAdEventArgs() {
                Message = $"Admob Ad {Id} Closed"
            });
        }

        /// <summary>
        /// Every reward event reports GotReward true, with the SDK's reward type and amount placed
        /// in the message.
        /// </summary>
        private void HandleOnAdRewarded(object sender, Reward args) 
        {
            OnAdRewarded(new BxRewardedAdEventArgs(){
                Message = $"Admob Ad {Id} Rewarded, Type: {args.Type}, Amount: {args.Amount.ToString()}",
                GotReward = true,
            });
        }
        #endregion


        #endregion

        #region Methods

        public override void Load()
        {   
            // There is only one reference to the reward video instance
            if (currentRegisteredRewardedAd != this && currentRegisteredRewardedAd != null) {
                // Example: A loads, then B loads; A's handlers come off the shared instance, so A
                // stops receiving B's events, and A.Show then returns without showing.
                currentRegisteredRewardedAd.OnAdInstanceChanged(this);
            }

            currentRegisteredRewardedAd = this;

            if (rewardBasedVideoInstance == null) {
                rewardBasedVideoInstance = RewardBasedVideoAd.Instance;
            }

            // The shared instance may still hold this object's handlers from an earlier Load, so
            // they are removed before being added back once.
            UnregisterEvents();
            RegisterEvents();

            // The unit id goes with the load call because one shared instance serves every
            // rewarded object.
            rewardBasedVideoInstance.LoadAd(admobWrapper.BuildAdRequest(), AdUnitId);
        }

        public override void Show() 
        {
            // A replaced owner cannot show an ad loaded for another object's unit.
            if (rewardBasedVideoInstance == null || 
                currentRegisteredRewardedAd != this ||
                !rewardBasedVideoInstance.IsLoaded()) return;

            rewardBasedVideoInstance.Show();
        }

        public override void Destroy() 
        {
            base.Destroy();
            UnregisterEvents();
            
            // The shared SDK instance is kept; only ownership is released, so a later Load by any
            // object takes it over.
            if (currentRegisteredRewardedAd == this) {
                currentRegisteredRewardedAd = null;
            }
        }


        protected void RegisterEvents() 
        {
            if (rewardBasedVideoInstance == null) 
                return;

            rewardBasedVideoInstance.OnAdLoaded        += this.HandleOnAdLoaded;
            rewardBasedVideoInstance.OnAdFailedToLoad  += this.HandleOnAdFailedToLoad; 
            rewardBasedVideoInstance.OnAdOpening       += this.HandleOnAdOpening;
            rewardBasedVideoInstance.OnAdRewarded      += this.HandleOnAdRewarded;
            rewardBasedVideoInstance.OnAdClosed        += this.HandleOnAdClosed;

        }

        protected void UnregisterEvents() 
        {
            if (rewardBasedVideoInstance == null) return;

            rewardBasedVideoInstance.OnAdLoaded        -= this.HandleOnAdLoaded;
            rewardBasedVideoInstance.OnAdFailedToLoad  -= this.HandleOnAdFailedToLoad; 
            rewardBasedVideoInstance.OnAdOpening       -= this.HandleOnAdOpening;
            rewardBasedVideoInstance.OnAdRewarded      -= this.HandleOnAdRewarded;
            rewardBasedVideoInstance.OnAdClosed        -= this.HandleOnAdClosed;
        }

        /// <summary>
        /// Called on the previous owner when another object loads, so that its handlers no longer
        /// receive the new owner's events.
        /// </summary>
        private void OnAdInstanceChanged(BxAdmobRewarded newInstance)
        {
            UnregisterEvents();
        }
        #endregion
    }

}
