/*
 * Routes gameplay analytics to three sinks, each switched on by its own remote-config flag read
 * once in Start: the BxAnalytics custom-event calls, Unity console logging for category events and
 * custom dimensions, and Firebase Analytics. Until Start has run, every flag is false, so earlier
 * calls send nothing. Awake keeps the first instance in the static singleton and destroys later
 * duplicates, and OnDestroy clears the singleton only if it still points at this object. The
 * dictionary-based LogEvent converts each entry through GetParamater into a Firebase Parameter and
 * hands the array to the private params overload.
 */
using UnityEngine;

using System.Collections;
using System.Collections.Generic;

using Firebase.Analytics;
using Firebase;
using System;
using AlbeTix;

public class AnalyticsEventSender : MonoBehaviour
{
    private static AnalyticsEventSender _Instance;
    /// <summary>
    /// Gates SaveEvent and SaveCustomDimension, which only write to the Unity console and to
    /// FilePlayerPrefs.
    /// </summary>
    private bool m_sendBxEvent;
    /// <summary>
    /// Gates every call that forwards to BxAnalytics, plus the console line in RequestingRewarded.
    /// </summary>
    private bool m_sendBxCustomEvent;
    private bool m_sendFirebaseEvent;
    private bool m_sendScreenEvents;

    /// <summary>
    /// Filled once in Start; SaveEvent passes an event on only when its category matches an entry
    /// exactly.
    /// </summary>
    private List<string> m_activeCategories = new List<string>();

    /// <summary>
    /// Returned by lastScreen until the first SendScreenChange call replaces it.
    /// </summary>
    private string m_lastScreen = "not_set";

    public AnalyticsEventSender() { }

    public static AnalyticsEventSender Instance
    {
        get
        {
            return _Instance;
        }
    }

    public string lastScreen
    {
        get
        {
            return m_lastScreen;
        }
    }

    void Awake()
    {
        if (_Instance == null)
        {
            _Instance = this;
        }
        else
        {
            Destroy(gameObject);
        }
    }

    void OnDestroy()
    {
        if (_Instance == this)
        {
            _Instance = null;
        }
    }

    void Start()
    {
        // Each flag counts as on only when the remote value is exactly 1; the default of 0 leaves
        // it off.
        this.m_sendBxEvent = BxRemoteConfig.instance.GetIntProperty("bxAnalyticsEnabled", 0) == 1;
        this.m_sendFirebaseEvent = BxRemoteConfig.instance.GetIntProperty("firebaseAnalyticsEnabled", 0) == 1;
        this.m_sendScreenEvents = BxRemoteConfig.instance.GetIntProperty("bxScreenEventsEnabled", 0) == 1;
        this.m_sendBxCustomEvent = BxRemoteConfig.instance.GetIntProperty("bx_custom_events_enabled", 0) == 1;

        var categories = BxRemoteConfig.instance.GetStringProperty("analyticsCategoriesActive", string.Empty);
        // Splits on both commas and semicolons without trimming, so "a, b" gives "a" and " b". An
        // empty config gives a list holding one empty string.
        m_activeCategories.AddRange(categories.Split(',', ';'));

        // Collection is switched on or off before the dependency check, so it follows the flag
        // even if setup fails.
        FirebaseAnalytics.SetAnalyticsCollectionEnabled(m_sendFirebaseEvent);

        Firebase.DependencyStatus dependencyStatus = FirebaseApp.CheckDependencies();

        if (dependencyStatus != DependencyStatus.Available)
        {
            // After the async fix the status is checked again; if it is still not Available,
            // "App_started" is never logged.
            FirebaseApp.FixDependenciesAsync().ContinueWith( task =>
                {
                    if (FirebaseApp.CheckDependencies() == DependencyStatus.Available)
                    {
                        this.FireBaseInitialized();
                    }
                });
        }
        else
        {
            FireBaseInitialized();
        }
    }

    private void FireBaseInitialized()
    {
        // Also goes through the Firebase flag check, so nothing is logged when Firebase analytics
        // is disabled.
        this.LogEvent("App_started");
    }

    public void SendScreenChange(string screen)
    {
        // The last screen is stored even when the screen event is not sent.
        m_lastScreen = screen;

        // Both the screen-events flag and the custom-events flag must be on.
        if (m_sendScreenEvents && m_sendBxCustomEvent)
        {
            BxAnalytics.instance.SaveEnterScreen(screen);
        }
    }

    public void SaveEvent(string category, string action, string label, long value)
    {
        // The category must match an entry exactly, including case. If either check fails, nothing
        // happens.
        if (m_activeCategories.Contains(category))
        {
            if (m_sendBxEvent)
            {
                Debug.LogFormat("SaveEvent: {0},{1},{2},{3}", category, action, label, value);
            }
        }
    }

    public void SaveCustomDimension(int dimensionKey, string dimensionValue)
    {
        if (m_sendBxEvent)
        {
            // The key is the prefix plus the number, for example dimension 2 gives
            // "Analytics_CD_Dim_2". The fallback string is what comes back when nothing is stored,
            // so a first call normally counts as a change.
            string oldValue = FilePlayerPrefs.GetString(string.Format("{0}{1}", "Analytics_CD_Dim_", dimensionKey.ToString()), "AZBzabusaBUDBUFsafi");

            // Storing and logging happen only on a change, so repeating the same value does
            // nothing.
            if (oldValue != dimensionValue)
            {
                FilePlayerPrefs.SetString(string.Format("{0}{1}", "Analytics_CD_Dim_", dimensionKey.ToString()), dimensionValue);

                Debug.LogFormat("SaveCustomDimension: {0} - {1}", dimensionKey, dimensionValue);
            }
        }
    }

    public void ButtonPress(string buttonName)
    {
        if (m_sendBxCustomEvent)
        {
            BxAnalytics.instance.SaveButtonPress(buttonName);
        }
    }

    public void BackButtonPress()
    {
        if (m_sendBxCustomEvent)
        {
            BxAnalytics.instance.SaveBackButtonPress();
        }
    }

    public void LevelStart(string levelName)
    {
        if (m_sendBxCustomEvent)
        {
            BxAnalytics.instance.SaveLevelStart(levelName);
        }
    }

    public void LevelComplete(string levelName)
    {
        if (m_sendBxCustomEvent)
        {
            BxAnalytics.instance.SaveLevelComplete(levelName);
        }
    }

    public void LevelDie(string levelName)
    {
        if (m_sendBxCustomEvent)
        {
            BxAnalytics.instance.SaveLevelDie(levelName);
        }
    }

    public void LevelRevive(string levelName, string reviveMethod)
    {
        if (m_sendBxCustomEvent)
        {
            BxAnalytics.instance.SaveLevelRevive(levelName, reviveMethod);
        }
    }

    public void RequestingRewarded(string screen)
    {
        if (m_sendBxCustomEvent)
        {
            // Only writes a console line; nothing is sent to any backend.
            Debug.Log("GoogleAnalytics.RequestingRewarded: " + screen);
        }
    }

    public void ItemBuy(string itemId, int quantity, float price)
    {
        if (m_sendBxCustomEvent)
        {
            // float.ToString uses the current culture, so 1.5 may become "1.5" or "1,5".
            BxAnalytics.instance.SaveItemBuy(itemId, quantity, price.ToString());
        }
    }

    public void ItemEquip(string itemId)
    {
        if (m_sendBxCustomEvent)
        {
            BxAnalytics.instance.SaveItemEquip(itemId);
        }
    }

    public void ItemSpend(string itemId, int quantity)
    {
        if (m_sendBxCustomEvent)
        {
            BxAnalytics.instance.SaveItemSpend(itemId, quantity);
        }
    }

    public void ItemWin(string itemId, int quantity)
    {
        if (m_sendBxCustomEvent)
        {
            BxAnalytics.instance.SaveItemWin(itemId, quantity);
        }
    }

    public void InAppItemBuy(string itemId, int quantity, float price)
    {
        if (m_sendBxCustomEvent)
        {
            BxAnalytics.instance.SaveInAppItemBuy(itemId, quantity, price.ToString());
        }
    }

    public void InAppItemTryBuy(string itemId, int quantity, float price)
    {
        if (m_sendBxCustomEvent)
        {
            BxAnalytics.instance.SaveInAppItemTryBuy(itemId, quantity, price.ToString());
        }
    }

    // FIREBASE ANALYTICS

    public void LogEvent(string name)
    {
        // Each Firebase overload checks the flag on its own, so any one of them can be called
        // directly.
        if (m_sendFirebaseEvent)
        {
            FirebaseAnalytics.LogEvent(name);
        }
    }

    public void LogEvent(string name, string parameterName, string parameterValue)
    {
        if (m_sendFirebaseEvent)
        {
            FirebaseAnalytics.LogEvent(name,
            parameterName, parameterValue);
        }
    }

    public void LogEvent(string name, string parameterName, int parameterValue)
    {
        if (m_sendFirebaseEvent)
        {
            FirebaseAnalytics.LogEvent(name,
            parameterName, parameterValue);
        }
    }

    public void LogEvent(string name, string parameterName, long parameterValue)
    {
        if (m_sendFirebaseEvent)
        {
            FirebaseAnalytics.LogEvent(name,
            parameterName, parameterValue);
        }
    }

    public void LogEvent(string name, string parameterName, double parameterValue)
    {
        if (m_sendFirebaseEvent)
        {
            FirebaseAnalytics.LogEvent(name,
            parameterName, parameterValue);
        }
    }

    /// <summary>
    /// The catch covers the conversion: a null dictionary or an unsupported value type is logged as
    /// an error, and no event is sent.
    /// </summary>
    public void LogEvent(string name, IDictionary<string, object> parameters)
    {
        try
        {
            if (m_sendFirebaseEvent)
            {
                LogEvent(name, System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Select(parameters, x => GetParamater(x.Key, x.Value))));
            }
        }
        catch (System.Exception exception)
        {
            Debug.LogErrorFormat("-- Firebase -- {0}", exception.Message);
        }
    }

    /// <summary>
    /// Matches exact boxed types only. A float, bool, decimal or null value hits the throw, so 3.5f
    /// fails while 3.5 becomes a double parameter.
    /// </summary>
    Parameter GetParamater(string key, object value)
    {
        Parameter parameter = null;

        if (value is string)
        {
            parameter = new Parameter(Convert.ToString(key), Convert.ToString(value));
        }
        else if (value is long)
        {
            parameter = new Parameter(Convert.ToString(key), Convert.ToInt64(value));
        }
        else if (value is int)
        {
            parameter = new Parameter(Convert.ToString(key), Convert.ToInt32(value));
        }
        else if (value is double)
        {
            parameter = new Parameter(Convert.ToString(key), Convert.ToDouble(value));
        }
        else
        {
            throw new Exception("Paramaters incompatible (int-string-long-double)");
        }


        return parameter;
    }

    /// <summary>
    /// The array built in the dictionary overload resolves to this overload, which rechecks the
    /// flag before sending.
    /// </summary>
    private void LogEvent(string name, params Firebase.Analytics.Parameter[] parameters)
    {
        if (m_sendFirebaseEvent)
        {
            FirebaseAnalytics.LogEvent(name, parameters);
        }
    }

    public void SetUserProperty(string name, string property)
    {
        if (m_sendFirebaseEvent)
        {
            FirebaseAnalytics.SetUserProperty(name, property);
        }
    }
}
