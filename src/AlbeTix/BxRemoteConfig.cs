/*
 * Reads remote configuration values and request status held on the Java side, through static calls
 * on an Android class. That class's name is taken from the platform-specific code object of BxAds.
 * The typed getters send a property name and a fallback to Java and return Java's answer. The
 * cross-promotion helpers are built on those getters. Subscribers to onFetchCompleted are notified
 * when onAdsServerRequestCompleted runs.
 */
namespace AlbeTix
{
  using System;
  using UnityEngine;

  #pragma warning disable 618

  public class BxRemoteConfig : MonoBehaviour
  {
    public event Action onFetchCompleted;

    [SerializeField]
    string m_url = "http://203.0.113.10/web_services/RequestInfo.aspx";

    [SerializeField]
    string m_packageName = "com.torretra.busrush2";

    [SerializeField]
    int m_requestTimeoutMiliseconds = 5000;

    bool m_isFetching = false;
    bool m_requestFinished = false;

    string m_error;
    string m_rawResponse;

    #region Singleton
    static BxRemoteConfig m_instance = null;
    public static BxRemoteConfig instance {
      get {
        if (m_instance == null)
        {
          m_instance = FindObjectOfType<BxRemoteConfig>();
        }
        return m_instance;
      }
    }
    #endregion

    private AndroidJavaObject _androidObj;
    private AndroidJavaObject androidObj {
      get {
        if(_androidObj == null){
          // The class name is read once and cached. BxAds.instance must exist at first use. The
          // cast throws InvalidCastException if PlatformDependentCode is not an
          // AbstractBxAdsAndroid.
          _androidObj = new AndroidJavaClass(((AbstractBxAdsAndroid)BxAds.instance.PlatformDependentCode).GetClassName());
        }
        return _androidObj;
      }
    }
    public string url { get { return m_url; } set{ m_url = value; } }
    public string packageName { get { return m_packageName; } set{ m_packageName = value; } }

    void Awake () {
    }

    public string GetError() {
      // Each call asks Java again and overwrites m_error, so the cached field only holds the
      // latest answer.
      m_error = androidObj.CallStatic<string>("getRequestError");
      return m_error;
    }

    void onAdsServerRequestCompleted () {
      // The null check skips raising the event when nobody has subscribed; invoking an event with
      // no handlers would throw.
      if(onFetchCompleted != null)
      {
        onFetchCompleted();
      }
    }

    public bool Fetched { get { return IsQueryExecuted(); } }

    public bool IsQueryExecuted () {
      return androidObj.CallStatic<bool>("isAdServerQueryExcecuted");
    }

    public int GetIntProperty (string property, int defaultValue) {
      int value = defaultValue;
      // The key and defaultValue both go to Java. The returned value comes only from Java, so the
      // local default is replaced whatever happens.
      value = androidObj.CallStatic<int>("GetIntProperty", new object[2] { property, defaultValue });
      return value;
    }

    public string GetStringProperty (string property, string defaultValue) {
      string value = defaultValue;
      value = androidObj.CallStatic<string>("GetStringProperty", new object[2] { property, defaultValue });
      return value;
    }

    /// <summary>
    /// The "count#url#imageUrl#..." line kept under "crosspromotion", as the standalone config
    /// keeps it; empty when the server sent none.
    /// </summary>
    public string GetCrossPromotionString () {
      return GetStringProperty("crosspromotion", string.Empty);
    }

    /// <summary>
    /// Only the value 1 of "cross_promotion_enabled" enables it, as in the standalone config.
    /// </summary>
    public bool IsCrossPromotionEnabled () {
      return GetIntProperty("cross_promotion_enabled", 0) == 1;
    }

    public bool IsAvailable () {
      bool value = false;
      value = androidObj.CallStatic<bool>("isAdsServerConnectionAvalaible");
      return value;
    }

    public string GetRawResponse() {
      return m_rawResponse;
    }

    public bool IsFetching () {
      return m_isFetching;
    }

    public string[] GetStringSet (string property, string[] defaultValue) {
      return null;
    }
    public string GetCountryCode()
    {
      // Comes from the device's current region settings, not from the server. The result is a
      // two-letter ISO code such as "US".
      return System.Globalization.RegionInfo.CurrentRegion.TwoLetterISORegionName;
    }
  }
}
