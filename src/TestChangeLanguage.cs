/*
 * Demo component. At start it fills placeholder arguments on two string components, giving one of
 * them a "{0}" format text first, and its public methods switch the global language to Spanish or
 * English.
 */
using UnityEngine;
using Language.Components;
using Language;
using SystemLanguage = Language.SystemLanguage;

public class TestChangeLanguage : MonoBehaviour
{

    [SerializeField]
    private StringLanguageSettings m_setParameterLanguageSettings;
    [SerializeField]
    private StringLanguageSettings m_setParameterAndTextLanguageSettings;

    // Use this for initialization
    void Start()
    {
        m_setParameterLanguageSettings.SetAttribute(new object[] { " MultiLanguageTools" });
        m_setParameterAndTextLanguageSettings.SetText("Hola soy {0}");
        m_setParameterAndTextLanguageSettings.SetAttribute(new object[] { " MultiLanguageTools" });
    }

    public void ChangeLanguageSpanish()
    {
        LanguageSettings.SetLanguage(SystemLanguage.Spanish);
    }

    public void ChangeLanguageEnglish()
    {
        LanguageSettings.SetLanguage(SystemLanguage.English);
    }
}
