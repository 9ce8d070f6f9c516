/*
 * Shows an AdMob banner. The constructor turns the position and size strings into SDK values; Load
 * builds a fresh BannerView, wires its events into the BxAd lifecycle and requests an ad with the
 * view hidden; Show and Close toggle its visibility. SetPosition, Show and Close expect Load to
 * have created bannerView first, since they use it without a null check.
 */
using System;
using GoogleMobileAds.Api;
using UnityEngine;

namespace AlbeTix.Ads.Admob
{
    public class BxAdmobBanner : BxBannerAd
    {
        #region Attributes

        private BannerView bannerView;

        private AdmobWrapper admobWrapper;

        private AdPosition admobBannerPos;

        private AdSize admobBannerSize;

        #endregion

        #region Constructors

        public BxAdmobBanner(MonoBehaviour w, string id, string pos, string size, string adUnitId): base(w, id, pos, size) 
        {
            // Load builds its request through this field, so the banner must be given an
            // AdmobWrapper as its MonoBehaviour.
            admobWrapper = Wrapper as AdmobWrapper;

            AdCompany = "AdMob";

            AdUnitId = adUnitId;

            admobBannerPos = StringToAdPosition(pos);

            // Upper-casing makes the match ignore case: "smartBanner" becomes SMARTBANNER and
            // selects AdSize.SmartBanner; a name outside the five cases leaves admobBannerSize at
            // its default value.
            size = size.ToUpper();
            switch(size)
            {
                case "BANNER"           : admobBannerSize = AdSize.Banner;          break;
                case "SMARTBANNER"      : admobBannerSize = AdSize.SmartBanner;     break;
                case "IABBANNER"        : admobBannerSize = AdSize.IABBanner;       break;
                case "LEADERBOARD"      : admobBannerSize = AdSize.Leaderboard;     break;
                case "MEDIUMRECTANGLE"  : admobBannerSize = AdSize.MediumRectangle; break;
            }
        }

        public string AdUnitId {get; protected set;}

        #region Events

        protected virtual void HandleOnAdLoaded(object sender, EventArgs args)
        {
            OnAdLoaded(new BxAdEventArgs() {
                Message = $"Admob Ad {Id} Loaded Succesful"
            });
        }

        protected virtual void HandleOnAdFailedToLoad(object sender, AdFailedToLoadEventArgs args)
        {
            // Detaching before the base failure handling stops this view's later events; the
            // retry's Load attaches the handlers to its new view.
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
            // Detached before OnAdClosed, whose ReloadOnClose path calls Load and builds a
            // replacement view.
            UnregisterEvents();
            OnAdClosed(new BxAdEventArgs() {
                Message = $"Admob Ad {Id} Closed"
            });
        }

        #endregion
        #endregion

        #region Methods

        public override void Load()
        {   
            // Only one view exists at a time; the previous one is destroyed before it is replaced.
            if (bannerView != null) {
                bannerView.Destroy();
            }

            bannerView = new BannerView(AdUnitId, admobBannerSize, admobBannerPos);

            // Removing a delegate that is not attached has no effect, so this pair leaves exactly
            // one subscription of each handler on the new view.
            UnregisterEvents();
            RegisterEvents();

            // The view is hidden before the request is sent; Show is what makes it visible.
            bannerView.Hide();
            bannerView.LoadAd(admobWrapper.BuildAdRequest());
            
        }

        /// <summary>
        /// Unrecognised names fall back to Bottom. For example, "topLeft" becomes TOPLEFT and
        /// yields TopLeft, while "middle" yields Bottom.
        /// </summary>
        private AdPosition StringToAdPosition(string pos)
        {
            AdPosition ret = AdPosition.Bottom;
            pos = pos.ToUpper();
            switch(pos)
            {
                case "BOTTOM"       : ret = AdPosition.Bottom;      break;
                case "BOTTOMLEFT"   : ret = AdPosition.BottomLeft;  break;
                case "BOTTOMRIGHT"  : ret = AdPosition.BottomRight; break;
                case "CENTER"       : ret = AdPosition.Center;      break;
                case "TOP"          : ret = AdPosition.Top;         break;
                case "TOPLEFT"      : ret = AdPosition.TopLeft;     break;
                case "TOPRIGHT"     : ret = AdPosition.TopRight;    break;
            }
            return ret;
        }

        public override void SetPosition(string position)
        {
            // The base keeps the raw string for GetPosition, while the live view is moved to the
            // parsed SDK position.
            base.SetPosition(position);
            bannerView.SetPosition(StringToAdPosition(position));
        }

        public override void Show() 
        {
            bannerView.Show();
        }

        public override void Close() 
        {
            bannerView.Hide();
        }

        public override void Destroy() 
        {
            // Base Destroy resets State and stops a pending retry, so no retry reloads the banner
            // after this.
            base.Destroy();
            UnregisterEvents();
            if (bannerView != null) {
                bannerView.Destroy();
                bannerView = null;
            }
        }


        protected void RegisterEvents() 
        {
            if (bannerView == null) return;

            bannerView.OnAdLoaded        += this.HandleOnAdLoaded;
            bannerView.OnAdFailedToLoad  += this.HandleOnAdFailedToLoad; 
            bannerView.OnAdOpening       += this.HandleOnAdOpening;
            bannerView.OnAdClosed        += this.HandleOnAdClosed;
        }

        protected void UnregisterEvents() 
        {
            if (bannerView == null) return;

            bannerView.OnAdLoaded        -= this.HandleOnAdLoaded;
            bannerView.OnAdFailedToLoad  -= this.HandleOnAdFailedToLoad; 
            bannerView.OnAdOpening       -= this.HandleOnAdOpening;
            bannerView.OnAdClosed        -= this.HandleOnAdClosed;
        }
        #endregion
    }
}
