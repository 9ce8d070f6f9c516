/*
 * Wraps an Audience Network AdView as a banner ad. The constructor turns the position and size
 * strings into the library's enums. Load builds a new view, attaches it to the wrapper's game
 * object and subscribes the handlers before it requests an ad. Show then places that view at the
 * stored position, so Load must run before Show. The handlers forward library callbacks to the
 * base class events, with a message naming the ad id.
 */
using System;
using UnityEngine;
using AudienceNetwork;

namespace AlbeTix.Ads.Facebook
{

	public class BxFacebookBanner : BxBannerAd
	{
		private AdView adView;

		private AdPosition currentAdViewPosition;

		private AdSize facebookBannerSize;


		public BxFacebookBanner (MonoBehaviour w, string id, string pos, string size, string adUnitId) : base(w, id, pos, size)
		{
			this.AdCompany = "Facebook";
			this.AdUnitId = adUnitId;
			this.currentAdViewPosition = this.StringToAdPosition (pos);

			// The string is upper-cased first, so matching ignores case. Any other value leaves
			// the field unassigned, so it keeps the enum's default value.
			size = size.ToUpper ();
			switch (size) {
			case "BANNER_HEIGHT_50":
				this.facebookBannerSize = AudienceNetwork.AdSize.BANNER_HEIGHT_50;
				break;
			case "BANNER_HEIGHT_90":
				this.facebookBannerSize = AudienceNetwork.AdSize.BANNER_HEIGHT_90;
				break;
			case "RECTANGLE_HEIGHT_250":
				this.facebookBannerSize = AudienceNetwork.AdSize.RECTANGLE_HEIGHT_250;
				break;
			default:
				break;
			}
		}


		public string AdUnitId { get; protected set; }

		// -- Events Callbacks --

		protected virtual void HandleOnAdLoaded() {
			this.OnAdLoaded(new BxAdEventArgs() { 
				Message = String.Format("Facebook Ad {0} Loaded Succesful", this.Id) 
			});
		}
		
		protected virtual void HandleOnAdFailedToLoad(string error) {
			// The view's handlers are detached before the failure is reported.
			this.UnregisterEvents();
			this.OnAdFailedToLoad(new BxAdEventArgs() { 
				Message = String.Format ("Facebook Ad {0} Failed to Load, reason: {1}", this.Id, error) 
			});
		}
		
		protected virtual void HandleOnAdImpression() {
			this.OnAdOpening(new BxAdEventArgs() { 
				Message = String.Format("Facebook RewardedAd {0} Impression Counted", this.Id) 
			});
		}
		
		
		protected virtual void HandleOnAdClosed() {
			this.UnregisterEvents();
			this.OnAdClosed(new BxAdEventArgs() { 
				Message = String.Format("Facebook Ad {0} Closed", this.Id) 
			});
		}
			
		
		/// <summary>
		/// Any existing view is destroyed first, so each Load replaces the previous view instead of
		/// adding a second one.
		/// </summary>
		public override void Load() {
			if (adView != null) {
				this.Destroy ();
			}
				
			// Create a banner's ad view with a unique placement ID (generate your own on the Facebook app settings).
			// Use different ID for each ad placement in your app.
			adView = new AdView (this.AdUnitId, this.facebookBannerSize);

			// Register the ad view to your placeholder game object so it can register touches.
			// Note: if you are adding the ad view manually as a prefab, ignore this step.
			adView.Register (Wrapper.gameObject);
			// Unsubscribing before subscribing keeps each handler attached to this view at most
			// once.
			this.UnregisterEvents ();
			this.RegisterEvents ();

			// Initiate a request to load an ad.
			adView.LoadAd();
		}
		
		private AdPosition StringToAdPosition(string pos) {
			// BOTTOM is the fallback. For example, "left" yields BOTTOM, and "top" yields TOP
			// because the input is upper-cased.
			AdPosition result = AdPosition.BOTTOM;

			pos = pos.ToUpper ();
			switch (pos) {
			case "BOTTOM":
				result = AdPosition.BOTTOM;
				break;
			case "CUSTOM":
				result = AdPosition.CUSTOM;
				break;
			case "TOP":
				result = AdPosition.TOP;
				break;
			default:
				break;
			}

			return result;
		}

		public override void SetPosition(string position) {
			base.SetPosition(position);
			// Keeps the enum in step with the base class position, so the next Show uses the new
			// placement.
			this.currentAdViewPosition = this.StringToAdPosition (position);
		}
			
		public override void Show() {
			adView.Show(this.currentAdViewPosition);
		}
		
		
		public override void Close() {
		}
		
		public override void Destroy() {
			base.Destroy ();
			this.UnregisterEvents();
			if (adView != null) {
				adView.Dispose ();
			}
			
		}
		
		
		/// <summary>
		/// Returns at once when no view exists, so this method and UnregisterEvents can both be
		/// called before the first Load.
		/// </summary>
		protected void RegisterEvents() {
			if (this.adView == null) {
				return;
			}
			adView.AdViewDidLoad += this.HandleOnAdLoaded;
			adView.AdViewDidFailWithError += this.HandleOnAdFailedToLoad;
			adView.AdViewWillLogImpression += this.HandleOnAdImpression;
		}
		
		
		protected void UnregisterEvents() {
			if (this.adView == null) {
				return;
			}
			adView.AdViewDidLoad -= this.HandleOnAdLoaded;
			adView.AdViewDidFailWithError -= this.HandleOnAdFailedToLoad;
			adView.AdViewWillLogImpression -= this.HandleOnAdImpression;
		}
		

	}
}
