/*
 * Inspector asset holding the options FilePlayerPrefsVersion.Init copies into FilePlayerPrefs:
 * encryption flag, autosave flag, file name, Base64 key and IV.
 */
using UnityEngine;

/// <summary>
/// Used with FilePlayerPrefsInitialized
/// </summary>
public class FilePlayerPrefsSetting : ScriptableObject
{
    [SerializeField]
    public bool isEncrypted = default;

    [SerializeField]
    public bool autoSaveData = default;

    [SerializeField]
    public string fileName = "data.dat";

    [SerializeField]
    public string password = "AAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAA=";

    [SerializeField]
    public string IV = "AAAAAAAAAAAAAAAAAAAAAA==";
}
