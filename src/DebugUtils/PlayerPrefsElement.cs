/*
 * Shows and edits one FilePlayerPrefs entry in a row of UI controls. Init stores the key and works
 * out the value's type by probing with sentinel defaults. It then shows either the text field or
 * the toggle to match, fills it from storage and wires the Save, Delete and Reload buttons. Edits
 * go into m_value through UpdateDataString or UpdateDataBool and reach storage only when Save
 * converts and writes them. Every button ends by re-reading storage into the control.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace DebugUtils
{
    public class PlayerPrefsElement : MonoBehaviour
    {
        private string m_key = string.Empty;
        public string key { get { return m_key; } }
        private enum ValueType { String, Float, Int, Bool }
        /// <summary>
        /// Set once in InitData and never changed, so after Delete the row keeps its type, and a
        /// later Save writes the default back with that type.
        /// </summary>
        private ValueType m_valueType;
        /// <summary>
        /// Holds either the typed value last read from storage or, after UpdateDataString, the raw
        /// text; SaveData converts whichever it holds.
        /// </summary>
        private object m_value;

        /// <summary>
        /// Sentinel defaults for the probe in InitData: a read that returns anything other than its
        /// sentinel means a value of that type is stored.
        /// </summary>
        private const string UNIQUE_STRING  = "0987654321qwertyuiopasdfghjklzxcvbnm[];,.";
        private const int UNIQUE_INT        = -2147483647;
        private const float UNIQUE_FLOAT    = float.NegativeInfinity;
        private InputField m_dataInput;
        private Toggle m_toggle;

        public void Init(string key)
        {
            m_key = key;
            // InitData must run before the branch below picks a control from m_valueType, and the
            // lookups must finish before UpdateData writes to those controls.
            InitData();
            var keyText     = transform.Find("KeyText").GetComponent<Text>();
            m_dataInput     = transform.Find("InputField").GetComponent<InputField>();
            m_toggle        = transform.Find("ToggleField").GetComponent<Toggle>();
            var saveButton  = transform.Find("SaveButton").GetComponent<Button>();
            var deleteButton= transform.Find("DeleteButton").GetComponent<Button>();
            var reloadButton= transform.Find("ReloadButton").GetComponent<Button>();

            if (m_valueType == ValueType.Bool)
            {
                m_dataInput.gameObject.SetActive(false);
                m_toggle.gameObject.SetActive(true);
            }
            else
            {
                m_dataInput.gameObject.SetActive(true);
                m_toggle.gameObject.SetActive(false);

                // String rows keep the field's existing content type; only Float and Int have a
                // case here.
                switch(m_valueType)
                {
                    case ValueType.Float:
                        m_dataInput.contentType = InputField.ContentType.DecimalNumber;
                        break;
                    case ValueType.Int:
                        m_dataInput.contentType = InputField.ContentType.IntegerNumber;
                        break;
                }
            }

            keyText.text = m_key;
            UpdateData();

            saveButton.onClick.AddListener(Save);
            deleteButton.onClick.AddListener(Delete);
            reloadButton.onClick.AddListener(ReloadData);
        }

        private void InitData()
        {
            // Probes run in the order string, int, float, and the first read that differs from its
            // sentinel wins. A missing key, or one that returns every sentinel, falls through to
            // Bool. A stored int equal to UNIQUE_INT also moves on to the float probe.
            if (FilePlayerPrefs.GetString(key, UNIQUE_STRING) != UNIQUE_STRING) {
                m_valueType = ValueType.String;
                m_value     = FilePlayerPrefs.GetString(key, string.Empty);
            }
            else if (FilePlayerPrefs.GetInt(key, UNIQUE_INT) != UNIQUE_INT) {
                m_valueType = ValueType.Int;
                m_value     = FilePlayerPrefs.GetInt(key, default(int));
            }
            else if (FilePlayerPrefs.GetFloat(key, UNIQUE_FLOAT) != UNIQUE_FLOAT) {
                m_valueType = ValueType.Float;
                m_value     = FilePlayerPrefs.GetFloat(key, default(float));
            }
            else {
                m_valueType = ValueType.Bool;
                m_value     = FilePlayerPrefs.GetBool(key, default(bool));
            }
        }

        public void Save()
        {
            SaveData();
            UpdateData();
        }

        public void Delete()
        {
            // After deletion, UpdateData shows the type's default, since the row keeps its type.
            if (FilePlayerPrefs.HasKey(key)) {
                FilePlayerPrefs.DeleteKey(key);
            }
            UpdateData();
        }

        public void ReloadData()
        {
            UpdateData();
        }

        /// <summary>
        /// Re-reads storage for the fixed type and replaces any unsaved edit in m_value; bool goes
        /// to the toggle and the rest go to the text field as text.
        /// </summary>
        public void UpdateData()
        {
            switch(m_valueType)
            {
                case ValueType.String:
                    m_value = FilePlayerPrefs.GetString(key, string.Empty);
                    m_dataInput.text = m_value.ToString();
                    break;
                case ValueType.Float:
                    m_value = FilePlayerPrefs.GetFloat(key, default(float));
                    m_dataInput.text = m_value.ToString();
                    break;
                case ValueType.Int:
                    m_value = FilePlayerPrefs.GetInt(key, default(int));
                    m_dataInput.text = m_value.ToString();
                    break;
                case ValueType.Bool:
                    m_value = FilePlayerPrefs.GetBool(key, default(bool));
                    m_toggle.isOn = Convert.ToBoolean(m_value);
                    break;
                default:
                    break;
            }
        }

        public void UpdateDataString(string data)
        {
            // Text edits stay a string even for Float and Int rows; the parse happens in SaveData.
            if(m_valueType != ValueType.Bool)
            {
                m_value = data;
            }
        }
        public void UpdateDataBool(bool data)
        {
            if(m_valueType == ValueType.Bool)
            {
                m_value = data;
            }
        }
        private void SaveData()
        {
            // Convert accepts both forms of m_value; a string from UpdateDataString is parsed with
            // the current culture, so "12" becomes 12 for an Int row.
            switch (m_valueType)
            {
                case ValueType.String:
                    FilePlayerPrefs.SetString(m_key, Convert.ToString(m_value));
                    break;
                case ValueType.Float:
                    FilePlayerPrefs.SetFloat(m_key, Convert.ToSingle(m_value));
                    break;
                case ValueType.Int:
                    FilePlayerPrefs.SetInt(m_key, Convert.ToInt32(m_value));
                    break;
                case ValueType.Bool:
                    FilePlayerPrefs.SetBool(m_key, Convert.ToBoolean(m_value));
                    break;
                default:
                    break;
            }
        }
    }
}
