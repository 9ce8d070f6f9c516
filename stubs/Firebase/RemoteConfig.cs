// Stand-in for Firebase Remote Config (Firebase Unity SDK): a small working replacement. Defaults come from
// the caller; a fetch reads the local settings file named by REMOTE_CONFIG_FILE (StandIns.StandInSettings)
// and completes through the player loop; ActivateFetched makes the fetched values win over the defaults.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Threading.Tasks;
using StandIns;

namespace Firebase.RemoteConfig
{
    public enum LastFetchStatus { Success, Failure, Pending }

    public class ConfigInfo
    {
        public LastFetchStatus LastFetchStatus { get; internal set; } = LastFetchStatus.Pending;
    }

    public struct ConfigValue
    {
        readonly string m_value;
        internal ConfigValue(string value) { m_value = value ?? ""; }

        public string StringValue { get { return m_value ?? ""; } }
        public long LongValue { get { return (long)DoubleValue; } }
        public double DoubleValue
        {
            get { double d; return double.TryParse(StringValue, NumberStyles.Float, CultureInfo.InvariantCulture, out d) ? d : 0; }
        }
        public bool BooleanValue
        {
            get
            {
                string s = StringValue.Trim().ToLowerInvariant();
                return s == "true" || s == "1" || s == "yes" || s == "y" || s == "on";
            }
        }
        public IEnumerable<byte> ByteArrayValue { get { return Encoding.UTF8.GetBytes(StringValue); } }
    }

    public static class FirebaseRemoteConfig
    {
        static readonly Dictionary<string, string> s_defaults = new Dictionary<string, string>();
        static Dictionary<string, string> s_fetched;
        static readonly Dictionary<string, string> s_active = new Dictionary<string, string>();

        public static ConfigInfo Info { get; private set; } = new ConfigInfo();

        static FirebaseRemoteConfig()
        {
            UnityEngine.Engine.Resetting += () =>
            {
                s_defaults.Clear(); s_active.Clear(); s_fetched = null; Info = new ConfigInfo();
            };
        }

        public static void SetDefaults(IDictionary<string, object> defaults)
        {
            s_defaults.Clear();
            foreach (var pair in defaults)
                s_defaults[pair.Key] = Convert.ToString(pair.Value, CultureInfo.InvariantCulture).Replace("True", "true").Replace("False", "false");
        }

        public static ConfigValue GetValue(string key)
        {
            string value;
            if (s_active.TryGetValue(key, out value) || s_defaults.TryGetValue(key, out value))
                return new ConfigValue(value);
            return new ConfigValue("");
        }

        /// <summary>Reads the settings file; the task completes in the next frame of the player loop.</summary>
        public static Task FetchAsync(TimeSpan cacheExpiration)
        {
            // cacheExpiration is ignored: every fetch reads the settings file again, where the SDK
            // reuses values fetched within that time.
            var done = new TaskCompletionSource<bool>();
            UnityEngine.Engine.NextFrame(() =>
            {
                var fetched = new Dictionary<string, string>();
                foreach (var property in StandInSettings.RemoteConfig().Properties())
                    fetched[property.Name] = property.Value.Type == Newtonsoft.Json.Linq.JTokenType.String
                        ? (string)property.Value : property.Value.ToString(Newtonsoft.Json.Formatting.None);
                s_fetched = fetched;
                // A fetch always ends in Success here; the SDK reports Failure when the server
                // can't be reached.
                Info.LastFetchStatus = LastFetchStatus.Success;
                done.SetResult(true);
            });
            return done.Task;
        }

        public static bool ActivateFetched()
        {
            if (s_fetched == null)
                return false;
            foreach (var pair in s_fetched)
                s_active[pair.Key] = pair.Value;
            s_fetched = null;
            return true;
        }
    }
}
