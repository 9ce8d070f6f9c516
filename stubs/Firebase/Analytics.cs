// Stand-in for Firebase Analytics (Firebase Unity SDK): records the events and user properties it is given (while
// collection is enabled) in lists a test can read; sends nothing.
using System.Collections.Generic;
using UnityEngine;

namespace Firebase.Analytics
{
    public class Parameter
    {
        public string Name { get; private set; }
        public object Value { get; private set; }

        public Parameter(string parameterName, string parameterValue) { Name = parameterName; Value = parameterValue; }
        public Parameter(string parameterName, long parameterValue) { Name = parameterName; Value = parameterValue; }
        public Parameter(string parameterName, double parameterValue) { Name = parameterName; Value = parameterValue; }
    }

    /// <summary>One logged event (stand-in record, not SDK API).</summary>
    public class LoggedEvent
    {
        public string Name;
        public Dictionary<string, object> Parameters = new Dictionary<string, object>();
        public override string ToString() { return Name + "(" + string.Join(", ", Parameters) + ")"; }
    }

    public static class FirebaseAnalytics
    {
        public const string EventEcommercePurchase = "ecommerce_purchase";
        public const string EventSelectContent = "select_content";
        public const string EventSpendVirtualCurrency = "spend_virtual_currency";
        public const string EventTutorialBegin = "tutorial_begin";
        public const string EventTutorialComplete = "tutorial_complete";
        public const string EventUnlockAchievement = "unlock_achievement";

        public const string ParameterAchievementId = "achievement_id";
        public const string ParameterContentType = "content_type";
        public const string ParameterCurrency = "currency";
        public const string ParameterItemId = "item_id";
        public const string ParameterItemName = "item_name";
        public const string ParameterValue = "value";
        public const string ParameterVirtualCurrencyName = "virtual_currency_name";

        /// <summary>Events logged while collection was enabled, since the last Engine.Reset (stand-in record).</summary>
        public static readonly List<LoggedEvent> LoggedEvents = new List<LoggedEvent>();

        /// <summary>User properties set while collection was enabled (stand-in record).</summary>
        public static readonly Dictionary<string, string> UserProperties = new Dictionary<string, string>();

        /// <summary>Last value given to SetAnalyticsCollectionEnabled (stand-in record; the SDK's default is on).</summary>
        public static bool CollectionEnabled { get; private set; } = true;

        static FirebaseAnalytics()
        {
            Engine.Resetting += () => { LoggedEvents.Clear(); UserProperties.Clear(); CollectionEnabled = true; };
        }

        public static void SetAnalyticsCollectionEnabled(bool enabled)
        {
            CollectionEnabled = enabled;
        }

        public static void SetUserProperty(string name, string property)
        {
            // Stores any name and value as given; the SDK limits user property names and values in
            // length.
            if (CollectionEnabled) UserProperties[name] = property;
        }

        public static void LogEvent(string name)
        {
            Record(name);
        }

        public static void LogEvent(string name, string parameterName, string parameterValue)
        {
            Record(name, new Parameter(parameterName, parameterValue));
        }

        public static void LogEvent(string name, string parameterName, int parameterValue)
        {
            Record(name, new Parameter(parameterName, parameterValue));
        }

        public static void LogEvent(string name, string parameterName, long parameterValue)
        {
            Record(name, new Parameter(parameterName, parameterValue));
        }

        public static void LogEvent(string name, string parameterName, double parameterValue)
        {
            Record(name, new Parameter(parameterName, parameterValue));
        }

        public static void LogEvent(string name, params Parameter[] parameters)
        {
            Record(name, parameters);
        }

        /// <summary>
        /// Records names and parameters without the SDK's checks on name length and characters, so
        /// an event the SDK would drop still shows up in LoggedEvents.
        /// </summary>
        static void Record(string name, params Parameter[] parameters)
        {
            if (!CollectionEnabled) return;
            var logged = new LoggedEvent { Name = name };
            if (parameters != null)
                foreach (var parameter in parameters)
                    if (parameter != null) logged.Parameters[parameter.Name] = parameter.Value;
            LoggedEvents.Add(logged);
        }
    }
}
