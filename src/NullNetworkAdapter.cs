/*
 * Provides an ad load policy built with true and an adapter that reports no ads. Awake keeps the
 * first adapter as a static singleton and destroys the game object of any later one.
 */
using UnityEngine;

using AlbeTix.Ads;
using AlbeTix.Ads.Facebook;

public class NullAdLoadPolicy : AdLoadPolicy {

	public NullAdLoadPolicy() : base(true) { }
}

public class NullNetworkAdapter : NetworkAdapter
{
	private static NullNetworkAdapter instance = null;
	
	public NullNetworkAdapter() { }
		
	public void Awake()
    {
        if (instance == null)
        {
            instance = GetComponent<NullNetworkAdapter>();
        }
        else {                        
            Destroy(gameObject);
        }
    }

    public static NullNetworkAdapter Instance () {
		return instance;
	}
	
	public override bool IsAdAvailable(AdType type) {
		return false;
	}
}
