/*
 * Picks a storage backend on Awake and moves saved data into it when the stored version changes.
 * Each backend implements IPrefsVersion: version 0 wraps Unity PlayerPrefs, and version 1 wraps
 * FilePlayerPrefs configured from a FilePlayerPrefsSetting asset. The PlayerPrefs int "sv" records
 * the version last set up. When it differs from m_currentVersion, backends are probed from newest
 * to oldest for m_keyToCheck, and the first that has it becomes the source. If the source is not
 * the current version, the keys in m_listKeys are read and deleted from it, then written into the
 * current backend.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class FilePlayerPrefsInitialized : MonoBehaviour
{
    //Unique value to check if PlayerPrefs data exist
    private const string UNIQUE_STRING = "0987654321qwertyuiopasdfghjklzxcvbnm[];,.";
    /// <summary>
    /// A stored value equal to one of these sentinels is taken as absent, e.g. an int key holding
    /// int.MinValue + 1.
    /// </summary>
    private const int UNIQUE_INT = int.MinValue + 1;
    private const float UNIQUE_FLOAT = float.NegativeInfinity;

    [SerializeField]
    private FilePlayerPrefsSetting m_filePlayerPrefsSetting = default;

    /// <summary>
    /// A key whose presence in a backend marks that backend as holding saved data.
    /// </summary>
    [SerializeField]
    private string m_keyToCheck = default;

    /// <summary>
    /// Only these keys are migrated; other keys stay in the old backend.
    /// </summary>
    [SerializeField]
    private List<string> m_listKeys = new List<string>();

    /// <summary>
    /// Must equal versionPrefs of a registered backend, otherwise the Find calls in Awake return
    /// null.
    /// </summary>
    [SerializeField]
    private int m_currentVersion = 1;

    private List<IPrefsVersion> m_versions = new List<IPrefsVersion>();

    public interface IPrefsVersion
    {
        int versionPrefs { get; }

        void Init();

        bool CheckIfVersion(string key);

        /// <summary>
        /// Reads the listed keys and removes them from this backend.
        /// </summary>
        Dictionary<string, object> GetData(List<string> keys);

        void SetData(Dictionary<string, object> data);
    }

    public class PlayerPrefsVersion : IPrefsVersion
    {
        public int versionPrefs => 0;

        public PlayerPrefsVersion()
        {

        }

        public bool CheckIfVersion(string key)
        {
            return PlayerPrefs.HasKey(key);
        }

        public Dictionary<string, object> GetData(List<string> keys)
        {
            Dictionary<string, object> dic = new Dictionary<string, object>();
            for (int i = keys.Count - 1; i >= 0; i--)
            {
                string keyName = keys[i];

                object data = null;
                //We check for string, int and float.
                if (PlayerPrefs.GetString(keyName, UNIQUE_STRING) != UNIQUE_STRING)
                {
                    data = PlayerPrefs.GetString(keyName);
                }
                else if (PlayerPrefs.GetInt(keyName, UNIQUE_INT) != UNIQUE_INT)
                {
                    data = PlayerPrefs.GetInt(keyName);
                }
                else if (PlayerPrefs.GetFloat(keyName, UNIQUE_FLOAT) != UNIQUE_FLOAT)
                {
                    data = PlayerPrefs.GetFloat(keyName);
                }

                if(data != null)
                {
                    dic.Add(keyName, data);
                }
                PlayerPrefs.DeleteKey(keyName);
            }
            // Persists the deletions to disk.
            PlayerPrefs.Save();
            return dic;
        }

        public void Init()
        {

        }

        public void SetData(Dictionary<string, object> data)
        {
            foreach (var item in data)
            {
                //We add data according to its type
                if(item.Value.GetType() == StringType)
                {
                    PlayerPrefs.SetString(item.Key, Convert.ToString(item.Value));
                }
                else if (item.Value.GetType() == IntType)
                {
                    PlayerPrefs.SetInt(item.Key, Convert.ToInt32(item.Value));
                }
                else if (item.Value.GetType() == FloatType)
                {
                    PlayerPrefs.SetFloat(item.Key, Convert.ToSingle(item.Value));
                }
                else if (item.Value.GetType() == BoolType)
                {
                    PlayerPrefs.SetInt(item.Key, Convert.ToInt32(item.Value));
                }
            }
            PlayerPrefs.Save();
        }
    }

    public class FilePlayerPrefsVersion : IPrefsVersion
    {
        private FilePlayerPrefsSetting m_filePlayerPrefsSetting = default;
        public int versionPrefs => 1;

        public FilePlayerPrefsVersion(FilePlayerPrefsSetting filePlayerPrefsSetting)
        {
            m_filePlayerPrefsSetting = filePlayerPrefsSetting;
        }

        /// <summary>
        /// We get each data according to the list of keys
        /// </summary>
        /// <param name="keys"></param>
        /// <returns></returns>
        public Dictionary<string, object> GetData(List<string> keys)
        {
            Dictionary<string, object> dic = new Dictionary<string, object>();
            for (int i = keys.Count - 1; i >= 0; i--)
            {
                string keyName = keys[i];
                object data = null;
                // FilePlayerPrefs getters return the default when the stored type differs, so each
                // sentinel test matches only its own type. The int test reads long storage and the
                // float test reads double storage.
                if (FilePlayerPrefs.GetString(keyName, UNIQUE_STRING) != UNIQUE_STRING)
                {
                    data = FilePlayerPrefs.GetString(keyName);
                }
                else if (FilePlayerPrefs.GetInt(keyName, UNIQUE_INT) != UNIQUE_INT)
                {
                    data = FilePlayerPrefs.GetInt(keyName);
                }
                else if (FilePlayerPrefs.GetFloat(keyName, UNIQUE_FLOAT) != UNIQUE_FLOAT)
                {
                    data = FilePlayerPrefs.GetFloat(keyName);
                }
                else
                {
                    // GetBool returns false for a missing key, so every listed key gets an entry,
                    // and an absent one becomes false.
                    data = FilePlayerPrefs.GetBool(keyName);
                }

                if (data != null)
                {
                    dic.Add(keyName, data);
                }

                FilePlayerPrefs.DeleteKey(keyName);
            }
            // Forces a write whatever AutoSaveData says, so the deletions reach disk.
            FilePlayerPrefs.Save();
            return dic;
        }

        /// <summary>
        /// Copies the asset's settings into FilePlayerPrefs' static fields; it must run before
        /// FilePlayerPrefs is first accessed, because the cached model is not reloaded.
        /// </summary>
        public void Init()
        {
            FilePlayerPrefs.AutoSaveData = m_filePlayerPrefsSetting.autoSaveData;
            FilePlayerPrefs.FileName = m_filePlayerPrefsSetting.fileName;
            FilePlayerPrefs.Password = m_filePlayerPrefsSetting.password;
            FilePlayerPrefs.IV = m_filePlayerPrefsSetting.IV;
            FilePlayerPrefs.IsEncryptData = m_filePlayerPrefsSetting.isEncrypted;
        }

        /// <summary>
        /// According to the type of value, we call the Set function
        /// </summary>
        /// <param name="data"></param>
        public void SetData(Dictionary<string, object> data)
        {
            foreach (var item in data)
            {
                // Each value goes to the setter for its type, so ints end up stored as long and
                // floats as double.
                if (item.Value.GetType() == StringType)
                {
                    FilePlayerPrefs.SetString(item.Key, Convert.ToString(item.Value));
                }
                else if (item.Value.GetType() == IntType)
                {
                    FilePlayerPrefs.SetInt(item.Key, Convert.ToInt32(item.Value));
                }
                else if (item.Value.GetType() == FloatType)
                {
                    FilePlayerPrefs.SetFloat(item.Key, Convert.ToSingle(item.Value));
                }
                else if (item.Value.GetType() == BoolType)
                {
                    FilePlayerPrefs.SetBool(item.Key, Convert.ToBoolean(item.Value));
                }
            }
            FilePlayerPrefs.Save();
        }

        /// <summary>
        /// HasKey goes through GetSaveFile, which creates an empty save file if none exists.
        /// </summary>
        public bool CheckIfVersion(string key)
        {
            return FilePlayerPrefs.HasKey(key);
        }
    }

    /// <summary>
    /// Shared by the nested backends for their exact type comparisons.
    /// </summary>
    private static Type StringType = typeof(string);
    private static Type DoubleType = typeof(double);
    private static Type FloatType = typeof(float);
    private static Type IntType = typeof(int);
    private static Type LongType = typeof(long);
    private static Type BoolType = typeof(bool);

    private void Awake()
    {
        //We can add version if we have multiple
        //** Important: Add version by ascending order (0, 1, 2, ...)
        m_versions.Add(new PlayerPrefsVersion());
        m_versions.Add(new FilePlayerPrefsVersion(m_filePlayerPrefsSetting));

        IPrefsVersion prefsVersion = null;
        //We check for new version
        if (PlayerPrefs.GetInt("sv", -1) == -1 || PlayerPrefs.GetInt("sv", -1) != m_currentVersion)
        {
            //We need to find which version used for our saved data
            for (int i = m_versions.Count - 1; i >= 0; i--)
            {
                // Init runs before the check so FilePlayerPrefs looks in the configured file.
                m_versions[i].Init();

                //We check if data exists for this current version
                if (m_versions[i].CheckIfVersion(m_keyToCheck))
                {
                    prefsVersion = m_versions[i];
                    break;
                }
            }

            if (prefsVersion != null)
            {
                //We get the data from this version and transfer it to the current one
                prefsVersion.Init();
                // Example: when "sv" is missing and m_keyToCheck is found only in PlayerPrefs, the
                // source is version 0 and the current version is 1. The listed keys then move into
                // the file and are deleted from PlayerPrefs.
                if (prefsVersion.versionPrefs != m_currentVersion)
                {
                    IPrefsVersion currentSaveSystem = m_versions.Find(x => x.versionPrefs == m_currentVersion);
                    currentSaveSystem.SetData(prefsVersion.GetData(m_listKeys));
                    prefsVersion = currentSaveSystem;
                }
            }

            // Written even when no backend held data, so later launches skip probing.
            PlayerPrefs.SetInt("sv", m_currentVersion);
        }

        // Reached when the marker already matched or no backend held data; the current backend
        // still needs Init.
        if (prefsVersion == null)
        {
            prefsVersion = m_versions.Find(x => x.versionPrefs == m_currentVersion);
            prefsVersion.Init();
        }
    }
}
