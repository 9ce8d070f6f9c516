/*
 * Static wrapper over native functions linked into the iOS app binary. Each extern uses
 * DllImport("__Internal"), which binds to symbols compiled into the same executable rather than a
 * separate library, so these calls resolve only in an iOS build. The public methods forward one to
 * one; only BxServerGetString adds anything, logging each value it receives. Setters hand the
 * server URL, parameter name and bundle id to the native side, LoadSettings takes a timeout, and
 * request state, error and raw response are read back through the query functions.
 */
using System;
using System.Runtime.InteropServices;
using UnityEngine;


public class BxServeriOS
{
    #region Native iOS external calls

    /// <summary>
    /// Strings are passed as C strings under default marshalling, and string results are copied
    /// into managed strings by the interop marshaller.
    /// </summary>
    [DllImport("__Internal")]
    static extern void BxServer_Initialize();

    [DllImport("__Internal")]
    static extern void BxServer_LoadSettings(int timeout);

    [DllImport("__Internal")]
    static extern string BxServer_GetBundleID();

    /// <summary>
    /// bool results use default marshalling, which reads a 4-byte native value.
    /// </summary>
    [DllImport("__Internal")]
    static extern bool BxServer_IsConnectionAvailable();

    [DllImport("__Internal")]
    static extern string BxServer_GetVersionCode();

    [DllImport("__Internal")]
    static extern void BxServer_SetParamName(string paramname);

    [DllImport("__Internal")]
    static extern void BxServer_SetDifferentBundleID(string bundleid);

    [DllImport("__Internal")]
    static extern void BxServer_SetServerURL(string url);

    [DllImport("__Internal")]
    static extern string BxServer_GetString(string key, string defaultValue);

    /// <summary>
    /// Both key and default go to native code; the int crosses the boundary as a 32-bit value.
    /// </summary>
    [DllImport("__Internal")]
    static extern int BxServer_GetInt(string key, int defaultValue);

    [DllImport("__Internal")]
    static extern string BxServer_GetStringSet(string key, string defaultValue);

    [DllImport("__Internal")]
    static extern string BxServer_GetLanguage(string defaultValue);

    [DllImport("__Internal")]
    static extern string BxServer_GetRegion(string defaultValue);

    [DllImport("__Internal")]
    static extern string BxServer_GetCrossPromotion();

    /// <summary>
    /// The request-state queries read native state on each call; nothing is cached on the C# side.
    /// </summary>
    [DllImport("__Internal")]
    static extern bool BxServer_IsRequestFetching();

    [DllImport("__Internal")]
    static extern string BxServer_GetRequestUrl();

    [DllImport("__Internal")]
    static extern bool BxServer_IsRequestSuccess();

    [DllImport("__Internal")]
    static extern bool BxServer_IsRequestFinished();

    [DllImport("__Internal")]
    static extern void BxServer_ClearConfigs();

    [DllImport("__Internal")]
    static extern void BxServer_DeleteConfigs();

    [DllImport("__Internal")]
    static extern string BxServer_GetRequestError();

    [DllImport("__Internal")]
    static extern string BxServer_GetRequestResponse();

    [DllImport("__Internal")]
    static extern void BxServer_OnPauseApplication();

    #endregion

    #region iOS messaging methods

    /// <summary>
    /// Initialize framework
    /// </summary>
    public static void BxServerInitialize()
    {
        BxServer_Initialize();
    }

    /// <summary>
    /// Loading settings from ios server
    /// </summary>
    public static void BxServerLoadSettings( int timeout )
    {
        // The timeout is passed through unchanged; its unit is defined by the native function.
        BxServer_LoadSettings( timeout );
    }

    /// <summary>
    /// Getting connection availability
    /// </summary>
    public static bool BxServerIsConnectionAvailable()
    {
        return BxServer_IsConnectionAvailable();
    }

    /// <summary>
    /// Returns bundle id
    /// </summary>
    public static string BxServerGetBundleID()
    {
        return BxServer_GetBundleID();
    }

    /// <summary>
    /// Returns version code
    /// </summary>
    public static string BxServerGetVersionCode()
    {
        return BxServer_GetVersionCode();
    }

    /// <summary>
    /// Prepare data for send request
    /// </summary>
    public static void BxServerSetParamName( string param )
    {
        BxServer_SetParamName( param );
    }

    /// <summary>
    /// Prepare data for send request
    /// </summary>
    public static void BxServerSetDifferentBundleID(string bundle)
    {
        BxServer_SetDifferentBundleID(bundle);
    }

    /// <summary>
    /// Prepare data for send request
    /// </summary>
    public static void BxServerSetServerURL(string surl)
    {
        BxServer_SetServerURL(surl);
    }

    /// <summary>
    /// Return String value from server
    /// </summary>
    public static string BxServerGetString(string key, string defaultValue)
    {
        string output = BxServer_GetString(key, defaultValue);
        // Logs every value read, in all builds, since Debug.Log is not gated here; no other getter
        // logs.
        UnityEngine.Debug.Log("BxServeriOS Unity Received: " + output);
        return output;
    }

    /// <summary>
    /// Return Integer value from server
    /// </summary>
    public static int BxServerGetInt(string key, int defaultValue)
    {
        return BxServer_GetInt(key, defaultValue);
    }

    /// <summary>
    /// Return String Separated with "#" value from server
    /// </summary>
    public static string BxServerGetStringSet(string key, string defaultValue)
    {
        // The result is one '#'-separated string, so callers split it themselves.
        return BxServer_GetStringSet(key, defaultValue);
    }

    /// <summary>
    /// Return language value from server
    /// </summary>
    public static string BxServerGetLanguage(string defaultValue)
    {
        // The default is handed to the native function with the call, not applied on the C# side.
        return BxServer_GetLanguage(defaultValue);
    }

    /// <summary>
    /// Return Region value from server
    /// </summary>
    public static string BxServerGetRegion(string defaultValue)
    {
        return BxServer_GetRegion(defaultValue);
    }

    /// <summary>
    /// Return cross-promotion value from server
    /// </summary>
    public static string BxServerGetCrossPromotion()
    {
        return BxServer_GetCrossPromotion();
    }

    /// <summary>
    /// Return is request fetching result
    /// </summary>
    public static bool BxServerIsRequestFetching()
    {
        return BxServer_IsRequestFetching();
    }

    /// <summary>
    /// Return request url
    /// </summary>
    public static string BxServerGetRequestUrl()
    {
        return BxServer_GetRequestUrl();
    }

    /// <summary>
    /// Return is request success result
    /// </summary>
    public static bool BxServerIsRequestSuccess()
    {
        return BxServer_IsRequestSuccess();
    }

    /// <summary>
    /// Return is request finished result
    /// </summary>
    public static bool BxServerIsRequestFinished()
    {
        // Finished, Success and Fetching are separate native queries, so each reflects native
        // state at the moment it is called.
        return BxServer_IsRequestFinished();
    }

    /// <summary>
    /// Clear all stored data
    /// </summary>
    public static void BxServerClearConfigs()
    {
        BxServer_ClearConfigs();
    }

    /// <summary>
    /// Delete configs data
    /// </summary>
    public static void BxServerDeleteConfigs()
    {
        BxServer_DeleteConfigs();
    }

    /// <summary>
    /// Return request error
    /// </summary>
    public static string BxServerGetRequestError()
    {
        return BxServer_GetRequestError();
    }

    /// <summary>
    /// Return request response
    /// </summary>
    public static string BxServerGetRequestResponse()
    {
        // Returns the raw response text as the native side holds it, without parsing.
        return BxServer_GetRequestResponse();
    }

    /// <summary>
    /// Nothing in this class calls it; it takes effect only when other code forwards the app's
    /// pause to it.
    /// </summary>
    public static void BxServerOnPauseApplication()
    {
        BxServer_OnPauseApplication();
    }
    #endregion
}
