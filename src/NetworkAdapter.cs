/*
 * Base MonoBehaviour for ad network adapters. Each request, show and query method is a virtual
 * no-op, and the show and availability checks return false, so a subclass overrides only what its
 * network supports. It holds state for subclasses: the provider name, ads grouped by type, an
 * event listener and request counters.
 */
using System.Collections.Generic;
using UnityEngine;

using AlbeTix.Ads;
using AlbeTix.Ads.Facebook;

public class NetworkAdapter : MonoBehaviour
{
	protected AdProviders netName;
	protected Dictionary<AdType, List<BxAd>> m_ads;
	protected IAdEventListener eventListener;

	/// <summary>
	/// These flags are static, so every adapter instance shares them.
	/// </summary>
	protected static bool bestInterstitialPriceFound = false;
	protected static bool bestRewardedPriceFound = false;

	protected int currentInterstitialAdRequest = -1;
	
	protected int currentRewardedRequest = 0;
	
	public virtual AdProviders Name() {
		return AdProviders.none;
	}
	
	protected virtual void InitPlacements() {  }
	
	public virtual void Initialize(IAdEventListener listener) { }


	public virtual void RequestBanner() { }
	
	public virtual void RequestInterstitial(bool reqSamePlacement) {	}
	
	public virtual void RequestRewarded(bool reqSamePlacement) {	}
	
	
	public virtual void ShowBanner () {	}
	
	public virtual void HideBanner () { }
	
	public virtual bool ShowInterstitial() {	return false;	}
	
	public virtual bool ShowRewarded() {	return false;	}
	
	public virtual void Destroy() {	}


	public virtual bool IsAdAvailable(AdType type) {
		return false;
	}
	
	public virtual bool ShowAd(AdType type) {
		return false;
	}
}
