/*
 * Holds server tuning values that are read from a JSON config file and exposed through read-only
 * static properties. LoadConfig parses the file with SimpleJSON. If reading or parsing fails, all
 * four values fall back to fixed defaults. Afterwards, a positive version value overrides the
 * global multiplayer version.
 */
using UnityEngine;

using System.IO;

using SimpleJSON;

public static class GameLiftServerConfig
{
    private static string m_configFilePath = "server.cfg";

    private static bool m_playerCollisionEnabled = false;
    /// <summary>
    /// These stay at -1 until LoadConfig runs, so callers should load before reading the
    /// properties.
    /// </summary>
    private static int m_secondsToAddBot = -1;
    private static int m_secondsToStartLoading = -1;
    private static int m_overrideVersion = -1;

    public static bool playerCollisionEnabled { get { return m_playerCollisionEnabled; } }
    public static int secondsToAddBot { get { return m_secondsToAddBot; } }
    public static int secondsToStartLoading { get { return m_secondsToStartLoading; } }
    public static int overrideVersion { get { return m_overrideVersion; } }

    public static void LoadConfig()
    {
        try
        {
            string jsonString = File.ReadAllText(m_configFilePath);

            JSONNode json = JSON.Parse(jsonString);

            m_playerCollisionEnabled = json["playerCollisionEnabled"].AsBool;
            m_secondsToAddBot = json["secondsToAddBot"].AsInt;
            m_secondsToStartLoading = json["secondsToStartLoading"].AsInt;
            m_overrideVersion = json["overrideVersion"].AsInt;
        }
        catch
        {
            // Reached when the file is missing, unreadable or unparsable. Every field is reset
            // here, so values assigned before the failure never mix with the defaults.
            m_playerCollisionEnabled = false;
            m_secondsToAddBot = 17;
            m_secondsToStartLoading = 1;
            m_overrideVersion = -1;
        }

        // Only positive values override, so both the -1 default and a 0 leave the global version
        // as it was.
        if(m_overrideVersion > 0)
        {
            Globals.MULTIPLAYER_LOCAL_VERSION = m_overrideVersion;
        }
    }
}
