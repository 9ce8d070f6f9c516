/*
 * Waits frame by frame until the remote-config singleton exists, then reads the cross-promotion
 * string from it. When remote config reports cross promotion as enabled, it passes that string to
 * the serialized manager. Both the coroutine start and the fetch-completed handler lead to one
 * initializer, and a flag limits that initializer to a single run.
 */
using AlbeTix.CrossPromotion;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace AlbeTix
{
public class CrossPromotionStarter : MonoBehaviour
{
    [SerializeField]
    private bool m_debug;

    [SerializeField]
    private CrossPromotionManager m_crossPromotionManager;

    [SerializeField]
    private string crossPromotionString = "3#https://play.google.com/store/apps/details?id=com.example.carunblocker#http://203.0.113.10/gamesfiles/crosspromotion/unity/battleofwizard-l.png#"
                                         + "https://play.google.com/store/apps/details?id=com.example.footballstars#http://i.imgur.com/Quk64SD.png#"
                                         + "https://play.google.com/store/apps/details?id=com.example.busrush&hl=en#http://i.imgur.com/QqZxKWY.png#";

    private AndroidJavaObject _androidObj;
    private bool _crossPromotionInitialized;

	private AndroidJavaObject androidObj
	{
		get
		{
			if (this._androidObj == null)
			{
				this._androidObj = new AndroidJavaClass("com.bridadex.BxAds");
			}
			return this._androidObj;
		}
	}
	
    private IEnumerator Start()
    {
        while (BxRemoteConfig.instance == null)
        {
            yield return null;
        }
        InitCrossPromotion();
    }

    private void OnRemoteConfigFetchCompleted()
    {
        InitCrossPromotion();
    }

    private void InitCrossPromotion()
    {
        if (!_crossPromotionInitialized)
        {
            // Set before remote config is read, so any later call, such as one from the
            // fetch-completed handler, does nothing.
            _crossPromotionInitialized = true;
            crossPromotionString = BxRemoteConfig.instance.GetCrossPromotionString();
            if (BxRemoteConfig.instance.IsCrossPromotionEnabled())
            {
                m_crossPromotionManager.SetAds(crossPromotionString);
            }
        }
    }
}
}
