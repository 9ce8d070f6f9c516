/*
 * Chooses and persists the current language. The first GetCurrentLanguage call uses the value
 * saved in PlayerPrefs, or else reads the Resources configuration XML. It takes the native
 * application language when BxNativeLanguage has an instance, otherwise Unity's system language,
 * and keeps it only if it is listed as supported, falling back to the configured default. The
 * result is cached for later calls and saved through SetCurrentLanguage.
 */
using Language;
using UnityEngine;
using System.Xml;
using System.IO;
using System.Collections.Generic;
using SystemLanguage = Language.SystemLanguage;

public class LanguageManager : ILanguageManager
{

    private const string m_idLanguage = "currentLanguage";
    private SystemLanguage m_currentLanguage = SystemLanguage.Unknown;
    private bool m_isInitilized = false;

    public LanguageManager()
    {

    }


    public SystemLanguage GetCurrentLanguage()
    {

        if (m_isInitilized)
        {
            return m_currentLanguage;
        }


        // "-" marks that no language has been saved yet; a saved name is parsed ignoring case.
        string language = PlayerPrefs.GetString(m_idLanguage, "-");

        if (!language.Equals("-"))
        {
            m_currentLanguage = (SystemLanguage)System.Enum.Parse(typeof(SystemLanguage), language, true);
        }
        else
        {

            TextAsset configuration = Resources.Load("Language/Configuration", typeof(TextAsset)) as TextAsset;
            XmlDocument xmldoc = new XmlDocument();
            xmldoc.XmlResolver = null;
            // Only IOException is caught here; if one occurs the language stays Unknown, and that
            // value is still saved below.
            try
            {
                xmldoc.LoadXml(configuration.text);
                List<string> languagesSupported = new List<string>(getXMLelementByAttribute(xmldoc, "languagessupported").Split(';'));

                SystemLanguage SystemLanguage_CodigoExterno = SystemLanguage.Unknown; 

                if (BxNativeLanguage.GetInstance() != null)
                {    
                    SystemLanguage_CodigoExterno =  LanguageUtils.GetSystemLanguageFromIso369(  BxNativeLanguage.GetInstance().GetApplicationLanguage(), 
                                                                                                (SystemLanguage)System.Enum.Parse(typeof(SystemLanguage), getXMLelementByAttribute(xmldoc, "defaultlanguage"), true)
                                                                                              ); 
                } else {
                    SystemLanguage_CodigoExterno = LanguageUtils.ConvertSystemLanguageUnityToCustom(Application.systemLanguage);
                }

                // Example: with supported "English;Spanish" and a device language of French, the
                // code falls back to the defaultlanguage entry.
                if (languagesSupported.Contains(SystemLanguage_CodigoExterno.ToString()))
                {
                    m_currentLanguage = SystemLanguage_CodigoExterno; 
                }
                else
                {
                    m_currentLanguage = (SystemLanguage)System.Enum.Parse(typeof(SystemLanguage), getXMLelementByAttribute(xmldoc, "defaultlanguage"), true);
                }
            }
            catch (IOException e)
            {
                Debug.LogError("Error load file Configuration " + configuration + "\n" + e.Message);
            }

            SetCurrentLanguage(m_currentLanguage);

        }
        m_isInitilized = true;
        return m_currentLanguage;
    }

    private string getXMLelementByAttribute(XmlDocument xmlDocument, string id)
    {
        string xmlElement = string.Empty;

        if (xmlDocument != null)
        {
            XmlNodeList m_element = xmlDocument.GetElementsByTagName("string");
            if (m_element != null)
            {
                foreach (XmlNode item in m_element)
                {
                    // Matches on the first attribute of each <string> element; when several match,
                    // the last one wins because the loop does not stop.
                    if (item.Attributes[0].InnerText.Equals(id))
                    {
                        xmlElement = item.InnerText;
                    }
                }
            }
        }
        return xmlElement;
    }

    public void SetCurrentLanguage(SystemLanguage language)
    {
        m_currentLanguage = language;
        PlayerPrefs.SetString(m_idLanguage, language.ToString());
    }

    public SystemLanguage[] GetLanguagesSupported()
    {
        List<SystemLanguage> languages = new List<SystemLanguage>();
        TextAsset configuration = Resources.Load("Language/Configuration", typeof(TextAsset)) as TextAsset;
        XmlDocument xmldoc = new XmlDocument();
        xmldoc.XmlResolver = null;
        try
        {
            xmldoc.LoadXml(configuration.text);
            List<string> languagesSupported = new List<string>(getXMLelementByAttribute(xmldoc, "languagessupported").Split(';'));

            foreach (string item in languagesSupported)
            {
                // Each name is parsed ignoring case; a name that is not a SystemLanguage member
                // throws ArgumentException, which this catch does not handle.
                languages.Add((SystemLanguage)System.Enum.Parse(typeof(SystemLanguage), item, true));
            }
        }
        catch (IOException e)
        {
            Debug.LogError("Error load file Configuration " + configuration + "\n" + e.Message);
        }
        return languages.ToArray();
    }
}
