// Stand-in for UnityEngine.PlayerPrefs (Unity engine): in memory, written to PlayerPrefs.json in persistentDataPath on Save() (and on quit), read from it on first use.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public class PlayerPrefsException : Exception
    {
        public PlayerPrefsException(string error) : base(error) { }
    }

    public static class PlayerPrefs
    {
        /// <summary>
        /// The lock lets these methods be called from any thread, whereas Unity allows PlayerPrefs
        /// calls only from the main thread.
        /// </summary>
        static readonly object s_lock = new object();
        static Dictionary<string, object> s_values; // int, float or string; null until first use

        internal static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

        /// <summary>Forgets the in-memory values; the next access reads the file of the current persistentDataPath.</summary>
        internal static void ResetMemory()
        {
            lock (s_lock) s_values = null;
        }

        static Dictionary<string, object> Values
        {
            get
            {
                if (s_values != null) return s_values;
                s_values = new Dictionary<string, object>();
                try
                {
                    if (File.Exists(FilePath))
                    {
                        var root = JObject.Parse(File.ReadAllText(FilePath));
                        foreach (var p in root.Properties())
                        {
                            var o = (JObject)p.Value;
                            string t = (string)o["type"];
                            var v = o["value"];
                            s_values[p.Name] = t == "int" ? (object)(int)v : t == "float" ? (object)(float)v : (string)v;
                        }
                    }
                }
                catch (Exception e)
                {
                    // If the file cannot be read, this stub logs a warning and starts with no
                    // values, and the next Save overwrites the file with whatever has been set
                    // since.
                    Debug.LogWarning("PlayerPrefs file could not be read: " + e.Message);
                }
                return s_values;
            }
        }

        static void Set(string key, object value)
        {
            if (key == null) throw new ArgumentNullException(nameof(key));
            lock (s_lock) Values[key] = value;
        }

        static T Get<T>(string key, T defaultValue)
        {
            if (key == null) return defaultValue;
            lock (s_lock) return Values.TryGetValue(key, out var v) && v is T t ? t : defaultValue;
        }

        public static void SetInt(string key, int value) => Set(key, value);
        public static void SetFloat(string key, float value) => Set(key, value);
        public static void SetString(string key, string value) => Set(key, value ?? string.Empty);

        public static int GetInt(string key) => Get(key, 0);
        public static int GetInt(string key, int defaultValue) => Get(key, defaultValue);
        public static float GetFloat(string key) => Get(key, 0f);
        public static float GetFloat(string key, float defaultValue) => Get(key, defaultValue);
        public static string GetString(string key) => Get(key, string.Empty);
        public static string GetString(string key, string defaultValue) => Get(key, defaultValue);

        public static bool HasKey(string key)
        {
            if (key == null) return false;
            lock (s_lock) return Values.ContainsKey(key);
        }

        public static void DeleteKey(string key)
        {
            if (key == null) return;
            lock (s_lock) Values.Remove(key);
        }

        public static void DeleteAll()
        {
            lock (s_lock) Values.Clear();
        }

        /// <summary>Writes every value to PlayerPrefs.json in persistentDataPath.</summary>
        public static void Save()
        {
            lock (s_lock)
            {
                if (s_values == null) return; // nothing read or changed
                var root = new JObject();
                foreach (var kv in s_values)
                {
                    string t = kv.Value is int ? "int" : kv.Value is float ? "float" : "string";
                    root[kv.Key] = new JObject { ["type"] = t, ["value"] = JToken.FromObject(kv.Value) };
                }
                Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
                File.WriteAllText(FilePath, root.ToString(Formatting.Indented));
            }
        }
    }
}
