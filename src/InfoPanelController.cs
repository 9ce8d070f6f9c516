/*
 * Fills a text field with the entry matching the device system language, falling back to the
 * English entry, and destroys the panel on the Cancel input or when Close is called.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


public class InfoPanelController : MonoBehaviour
{
    [SerializeField]
    Text m_BridadexText;
    [SerializeField]
    List<TextLanguage> m_TextLanguages;

    // Use this for initialization
    void Start()
    {


        SystemLanguage languageApp = Application.systemLanguage;
        TextLanguage textLanguage = m_TextLanguages.Find(x => x.systemLanguage == languageApp);
        if (textLanguage != null)
        {
            m_BridadexText.text = textLanguage.text;
        }
        else
        {
            // The fallback requires an entry for SystemLanguage.English in m_TextLanguages.
            m_BridadexText.text = m_TextLanguages.Find(x => x.systemLanguage == SystemLanguage.English).text;

        }
    }

    // Update is called once per frame
    void Update()
    {
        // The Cancel input closes the panel. DoubleView checks this panel's existence before
        // treating Cancel as continue.
        if (Input.GetButtonDown("Cancel"))
            Close();
    }

    public void Close()
    {
        Destroy(gameObject);
    }

    [Serializable]
    public class TextLanguage
    {
        public SystemLanguage systemLanguage;
        public string text;
    }
}
