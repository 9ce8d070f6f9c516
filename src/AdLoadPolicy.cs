/*
 * Holds ad timing settings and a same-placement flag; the base loadAd always returns true, and
 * subclasses can override it.
 */
using UnityEngine; 
using AlbeTix.Ads.Admob;
	
public class AdLoadPolicy
{
	public float SecondsToRefreshAds = 3.0f;
	public float SecondsToWaitRequests = 1.0f;
	public bool RequestSamePlacement = true;
	
	public AdLoadPolicy( bool RequestSamePlacement ){
		this.RequestSamePlacement = RequestSamePlacement;
	}
	
	public virtual bool loadAd(){
		return true;
	}
}
