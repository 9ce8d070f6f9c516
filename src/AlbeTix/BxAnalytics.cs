/*
 * Forwards gameplay, screen, item and session analytics from Unity to static methods of a Java
 * class through Unity's Android bridge. Each public method makes one CallStatic to a Java method
 * of its own name, passing its arguments in order. Only then, if m_debug is set, does it write a
 * matching console line. The Java class handle is made on first use and reused. The component
 * itself is found by a scene search and cached in a static field, so callers go through instance.
 * Nothing is returned to the caller.
 */
namespace AlbeTix
{
  using UnityEngine;
  public class BxAnalytics : MonoBehaviour
  {
    #region Singleton
    static BxAnalytics m_instance = null;
    public static BxAnalytics instance {
      get {
        // The scene search runs only while the cache is null. If no BxAnalytics is loaded,
        // FindObjectOfType returns null, so callers get null and the search repeats on every
        // access. Unity's overloaded == also treats a destroyed instance as null, which triggers a
        // new search.
        if (m_instance == null)
        {
          m_instance = FindObjectOfType<BxAnalytics>();
        }
        return m_instance;
      }
    }
    #endregion

    /// <summary>
    /// Serialized so it can be toggled in the inspector; it changes only console output, never what
    /// is sent to Java.
    /// </summary>
    [SerializeField]
    bool m_debug = false;

    private AndroidJavaObject _androidObj;
    private AndroidJavaObject androidObj {
      get {
        // Made on the first analytics call and reused for all later ones. It is an
        // AndroidJavaClass, so only static calls are made through it.
        if(_androidObj == null){
          _androidObj = new AndroidJavaClass("com.bridadex.BxAds");
        }
        return _androidObj;
      }
    }

    public void SaveScreen (string screen) {
      androidObj.CallStatic("SaveScreen", screen);
      // The log line comes after the call, so if CallStatic throws, nothing is logged.
      if(m_debug) Debug.Log("BxAds.SaveScreen() screen: " + screen);
    }

    /// <summary>
    /// Unity builds the JNI signature from the argument types, so value must reach a Java method
    /// taking (String, String, String, long); passing an int here would look for a different
    /// signature.
    /// </summary>
    public void SaveEvent (string category, string action, string label, long value) {
      androidObj.CallStatic("SaveEvent", category, action, label, value);
      if(m_debug) Debug.Log("BxAds.SaveEvent() " + category + ", " + action + ", " + label + ", " + value);
    }

    /// <summary>
    /// This overload and the one below call the same Java method name. Java tells them apart by
    /// signature: (int, String) here and (String, int, String) below.
    /// </summary>
    public void SaveCustomDimension (int dimension, string dimensionvalue) {
      androidObj.CallStatic("SaveCustomDimension", dimension, dimensionvalue);
      if(m_debug) Debug.Log("BxAds.SaveCustomDimension() " + dimension + ", " + dimensionvalue);
    }

    public void SaveCustomDimension (string screen, int dimension, string dimensionvalue) {
      androidObj.CallStatic("SaveCustomDimension", screen, dimension, dimensionvalue);
      if(m_debug) Debug.Log("BxAds.SaveCustomDimension() screen: " + screen + " dimension: " + dimension + " dimensionvalue: " + dimensionvalue);
    }

    public void SaveLevelStart (string level) {
      androidObj.CallStatic("SaveLevelStart", level);
      if(m_debug) Debug.Log("BxAds.SaveLevelStart() level: " + level);
    }

    public void SaveLevelDie (string level) {
      androidObj.CallStatic("SaveLevelDie", level);
      if(m_debug) Debug.Log("BxAds.SaveLevelDie() level: " + level);
    }

    public void SaveLevelComplete (string level) {
      androidObj.CallStatic("SaveLevelComplete", level);
      if(m_debug) Debug.Log("BxAds.SaveLevelComplete() level: " + level);
    }

    public void SaveLevelRevive (string level, string reviveType) {
      this.androidObj.CallStatic("SaveLevelRevive", level, reviveType);
      if(this.m_debug) Debug.Log("BxAds.SaveLevelRevive() level: " + level + " reviveType: " + reviveType);
    }

    public void SaveButtonPress (string button) {
      androidObj.CallStatic("SaveButtonPress", button);
      if(m_debug) Debug.Log("BxAds.SaveButtonPress() level: " + button);
    }

    public void SaveBackButtonPress () {
      androidObj.CallStatic("SaveBackButtonPress");
      if(m_debug) Debug.Log("BxAds.SaveBackButtonPress()");
    }

    public void SaveEnterScreen (string screen) {
      androidObj.CallStatic("SaveEnterScreen", screen);
      if(m_debug) Debug.Log("BxAds.SaveEnterScreen() screen: " + screen);
    }

    /// <summary>
    /// price is passed through as text, not as a number, so any formatting is kept exactly as the
    /// caller wrote it.
    /// </summary>
    public void SaveItemBuy (string item, int amount, string price) {
      androidObj.CallStatic("SaveItemBuy", item, amount, price);
      if(m_debug) Debug.Log("BxAds.SaveItemBuy() item: " + item + " amount: " + amount + " price: " + price);
    }

    public void SaveItemWin (string item, int amount) {
      androidObj.CallStatic("SaveItemWin", item, amount);
      if(m_debug) Debug.Log("BxAds.SaveItemWin() item: " + item + " amount: " + amount);
    }

    public void SaveItemSpend (string item, int amount) {
      androidObj.CallStatic("SaveItemSpend", item, amount);
      if(m_debug) Debug.Log("BxAds.SaveItemSpend() item: " + item + " amount: " + amount);
    }

    public void SaveItemEquip (string item) {
      androidObj.CallStatic("SaveItemEquip", item);
      if(m_debug) Debug.Log("BxAds.SaveItemEquip() item: " + item);
    }

    public void SaveInAppItemBuy (string item, int amount, string price) {
      androidObj.CallStatic("SaveInAppItemBuy", item, amount, price);
      if(m_debug) Debug.Log("BxAds.SaveInAppItemBuy() item: " + item + " amount: " + amount + " price: " + price);
    }

    public void SaveInAppItemTryBuy (string item, int amount, string price) {
      androidObj.CallStatic("SaveInAppItemTryBuy", item, amount, price);
      if(m_debug) Debug.Log("BxAds.SaveInAppItemTryBuy() Item: " + item + " Amount: " + amount + " Price: " + price);
    }

    public void SaveStartSession (string userId) {
      androidObj.CallStatic("SaveStartSession", userId);
      if(m_debug) Debug.Log("BxAds.SaveStartSession() userId: " + userId);
    }

    public void SetExperimentId(string id) {
      androidObj.CallStatic("SetExperimentId", id);
      if(m_debug) Debug.Log("BxAds.SetExperimentId() id: " + id);
    }

    /// <summary>
    /// The int is passed unchanged; this method adds no range check or mapping.
    /// </summary>
    public void SaveGPSSpender(int value) {
      androidObj.CallStatic("SaveGPSSpender", value);
      if(m_debug) Debug.Log("BxAds.SaveGPSSpender() value: " + value);
    }
  }
}
