/*
 * Allows an ad load only when more than SecondsToRefreshAds seconds have passed since the last
 * allowed load, compared in milliseconds.
 */
using UnityEngine;

public class TimeCheckPolicy : AdLoadPolicy
{
	private long lastLoad;
	
    public TimeCheckPolicy (bool b) : base(b) { }

    public override bool loadAd()
    {
		// lastLoad starts at 0, so with SecondsToRefreshAds = 30 the first load passes only after
		// 30 s of play time.
		if ((long) (Time.time * 1000) - lastLoad > SecondsToRefreshAds * 1000) {
			lastLoad = (long) (Time.time * 1000);
			return true;
		}
		return false;
    }
}
