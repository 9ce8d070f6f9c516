/*
 * Maps AdMob SDK ad events onto the shared BxAd lifecycle, so a subclass only creates its SDK ad
 * object and attaches or detaches these handlers through RegisterEvents and UnregisterEvents. The
 * state changes, retries and user callbacks come from the BxAd methods each handler calls.
 */
using System;
using GoogleMobileAds.Api;
using UnityEngine;

using AlbeTix.Ads;

namespace AlbeTix.Ads.Admob
{
    public abstract class BxAdmobAd : BxAd
    {
        #region Properties

        public string AdUnitId {get; protected set;}

        #endregion

        public BxAdmobAd(MonoBehaviour w, string id, string adUnitId): base(w, id) 
        {
            AdCompany = "AdMob";

            AdUnitId = adUnitId;
        }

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
            // Handlers come off before the base retry logic runs, so the failed SDK object sends
            // nothing more; the retry's Load attaches them again.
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
            // Detaching first matters because the base OnAdClosed calls Load right away when
            // ReloadOnClose is set.
            UnregisterEvents();
            OnAdClosed(new BxAdEventArgs() {
                Message = $"Admob Ad {Id} Closed"
            });
        }

        #endregion

        protected abstract void UnregisterEvents();

        protected abstract void RegisterEvents();

        #endregion
    }
}
