/*
 * Demo component that connects UI controls to FilePlayerPrefs. Control callbacks keep four values
 * in fields, and Save writes them under fixed keys and forces a disk write. Load runs on Start,
 * reads the values back and pushes them into the controls.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class FilePlayerPrefsTest : MonoBehaviour
{
    private string m_stringData = string.Empty;
    private int m_intergerData = 0;
    private float m_floatData = 0f;
    private bool m_boolData = false;

    [SerializeField]
    private InputField m_stringText = default;
    [SerializeField]
    private InputField m_integerText = default;
    [SerializeField]
    private InputField m_floatText = default;
    [SerializeField]
    private Toggle m_boolText = default;
    [SerializeField]
    private Toggle m_encryptDataIndicator = default;

    public void StringDataUpdate(string stringData)
    {
        m_stringData = stringData;
    }

    public void IntergerDataUpdate(string intergerData)
    {
        // Convert.ToInt32 throws FormatException for text that is not a whole number, such as
        // "1.5" or an empty field.
        m_intergerData = Convert.ToInt32(intergerData);
    }

    public void FloatDataUpdate(string floatData)
    {
        // Parsed with the current culture's decimal separator.
        m_floatData = Convert.ToSingle(floatData);
    }

    public void BoolDataUpdate(bool floatData)
    {
        m_boolData = floatData;
    }

    private void Start()
    {
        Load();
    }

    public void Save()
    {
        FilePlayerPrefs.SetString("stringData", m_stringData);
        FilePlayerPrefs.SetInt("integerData", m_intergerData);
        FilePlayerPrefs.SetFloat("floatData", m_floatData);
        FilePlayerPrefs.SetBool("boolData", m_boolData);
        // Needed because the setters write to disk only when AutoSaveData is true.
        FilePlayerPrefs.Save();
        Debug.Log("Save Success");
    }

    public void Load()
    {
        // The current field values are the defaults, so a missing key keeps what is already shown.
        m_stringData = FilePlayerPrefs.GetString("stringData", m_stringData);
        m_intergerData = FilePlayerPrefs.GetInt("integerData", m_intergerData);
        m_floatData = FilePlayerPrefs.GetFloat("floatData", m_floatData);
        m_boolData = FilePlayerPrefs.GetBool("boolData", m_boolData);

        m_stringText.text = m_stringData;
        m_integerText.text = m_intergerData.ToString();
        m_floatText.text = m_floatData.ToString();
        m_boolText.isOn = m_boolData;

        Debug.Log("Load Success");
    }
}
