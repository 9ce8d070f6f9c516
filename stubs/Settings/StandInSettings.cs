// Settings of the stand-ins (not from any library): the local JSON settings file that the remote-config
// stand-ins serve (the native plugin's properties and Firebase Remote Config), named by the environment
// variable REMOTE_CONFIG_FILE. Without it, or for a key it lacks, the callers' defaults apply.
using System;
using System.IO;
using Newtonsoft.Json.Linq;

namespace StandIns
{
    public static class StandInSettings
    {
        public const string RemoteConfigVariable = "REMOTE_CONFIG_FILE";

        /// <summary>The settings file's values, read anew on each call (a test may change the file).</summary>
        public static JObject RemoteConfig()
        {
            string path = Environment.GetEnvironmentVariable(RemoteConfigVariable);
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
                return new JObject();
            return JObject.Parse(File.ReadAllText(path));
        }
    }
}
