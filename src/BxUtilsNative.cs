/*
 * Static helpers that reach device details through a Java adapter class on Android: network
 * availability, bundle identifier, version code and name, and a native prompt dialog. The Java
 * class handle is created on first use and shared by all calls. Prompt keeps its callback in a
 * static field for OnPromptResult to invoke when the reply arrives.
 */
using System;
using UnityEngine;

public class BxUtilsNative {
    #region Native methods


    /// <summary>
    /// Access to the native methods by using java plugin class
    /// </summary>
    private static AndroidJavaObject androidObj
    {
        get
        {
            if (_androidObj == null)
            {
                // A different Java class from the one the AlbeTix wrappers use.
                _androidObj = new AndroidJavaClass("com.bridadex.unity.UnityAdapter");
            }
            return _androidObj;
        }
    }
    #endregion

    #region Public methods

    /// <summary>
    /// Checks through the native function whether a network connection is available.
    /// </summary>
    public static bool IsNetworkAvailable()
    {
        bool available = false;
        available = androidObj.CallStatic<bool>("isNetworkAvailable");
        return available;
    }

    /// <summary>
    /// Gets the bundle identifier (in Android this parameter cannot be get in Unity project settings).
    /// In android we are using this native function to get the bundle id.
    /// </summary>
    public static string GetBundleIdentifier()
    {
        return androidObj.CallStatic<string>("getBundleIdentifier");
    }

    /// <summary>
    /// Gets the bundle version code in android.
    /// Android consists of bundle and version code. 
    /// </summary>
    public static int GetVersionCode()
    {
        int versionCode = 0;
        versionCode = androidObj.CallStatic<int>("getVersionCode");
        // Returns the integer version code as the Java side reports it.
        return versionCode;
    }

    /// <summary>
    /// Gets the bundle version number in android.
    /// Android consists of bundle and version code.
    /// </summary>
    public static string GetVersion()
    {
        // Application.version is overwritten by the native result, so the Java version name is
        // what gets returned.
        string versionCode = Application.version;
        versionCode = androidObj.CallStatic<string>("getVersionName");
        return versionCode;
    }



    /// <summary>
    /// Show a alter message in native android process, controlled by callback response coming from java
    /// </summary>
    public static void Prompt(string title, string msg, Action<bool> callback)
    {
        m_promptCallback = callback;

        // Lowercase showMsgWithCB here, while the AlbeTix prompt calls ShowMsgWithCB; Java method
        // names are case-sensitive, so each must match its own Java class.
        androidObj.CallStatic("showMsgWithCB", title, msg, "BxAds", "OnPromptResult");
    }


    #endregion

    #region Callback receivers

    void OnPromptResult(string param)
    {
        if (m_promptCallback != null)
        {
            // bool.Parse accepts "true" or "false" in any letter case and throws FormatException
            // otherwise; the stored callback stays set after use.
            m_promptCallback(bool.Parse(param));
        }
    }
    #endregion

    /// <summary>
    /// Declared last but initialized before any static member runs, so androidObj sees null on
    /// first access.
    /// </summary>
    private static AndroidJavaObject _androidObj = null;
    private static Action<bool> m_promptCallback = null;
}
