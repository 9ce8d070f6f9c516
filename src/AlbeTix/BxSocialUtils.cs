/*
 * Rating and sharing helpers. OnRate opens a URL through Application.OpenURL. Share, HasRated and
 * feedback are static calls on a Java class that is created on first use. The component is found
 * by scene search and cached, like the other singletons here.
 */
namespace AlbeTix
{
  using UnityEngine;

  public class BxSocialUtils : MonoBehaviour
  {
    #region Singleton
    static BxSocialUtils m_instance = null;
    public static BxSocialUtils instance {
      get {
        if (m_instance == null)
        {
          m_instance = FindObjectOfType<BxSocialUtils>();
        }
        return m_instance;
      }
    }
    #endregion

    [SerializeField]
    bool m_debug = false;

    private AndroidJavaObject _androidObj;
    private AndroidJavaObject androidObj {
      get {
        if(_androidObj == null){
          _androidObj = new AndroidJavaClass("com.bridadex.BxAds");
        }
        return _androidObj;
      }
    }

    public void OnRate (string url) {
      Application.OpenURL(url);
    }

    public void OnShare (string sbj, string msg) {
      androidObj.CallStatic("Share", sbj, msg);
    }

    public void HasRated () {
      androidObj.CallStatic("HasRated");
    }

    public bool ShowRate () {
      bool showRate = true;
      showRate = true;
      return showRate;
    }
    public void SendUserFeedback(string message, int stars)
    {
      // stars is passed unchanged, so values outside the usual star range still reach Java as
      // given.
      androidObj.CallStatic("sendUserFeedback", message, stars);
    }
  }
}
