/*
 * Reads localized strings from XML text assets under Resources, at paths of the form
 * pathstrings/Language/namefile taken from the configuration. SetCurrentLanguage loads one whole
 * language file into a dictionary, and the one-argument GetString reads only from that dictionary,
 * so SetCurrentLanguage must run first. The two-argument GetString loads and scans the given
 * language's file on each call.
 */
using System.Collections.Generic;
using System.Xml;
using System.IO;
using UnityEngine;
using Language;
using SystemLanguage = Language.SystemLanguage;

public class LocalLanguageDAO : ILanguageDAO
{

    private string m_pathLanguage = string.Empty;
    private string m_nameFile = string.Empty;

    // [Performance] Dictionary that store the string of the current language
    private Dictionary<string, string> m_languageCurrentChached = new Dictionary<string, string>();

    public LocalLanguageDAO()
    {
        TextAsset configuration = Resources.Load("Language/Configuration", typeof(TextAsset)) as TextAsset;
        XmlDocument xmldoc = new XmlDocument();
        xmldoc.XmlResolver = null;
        try
        {
            xmldoc.LoadXml(configuration.text);
            m_nameFile = getXMLelementByAttribute(xmldoc, "namefile");
            m_pathLanguage = getXMLelementByAttribute(xmldoc, "pathstrings");
        }
        catch (IOException e)
        {
            Debug.LogError("Error load file Configuration " + configuration + "\n" + e.Message);
        }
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
                    if (item.Attributes[0].InnerText.Equals(id))
                    {
                        xmlElement = item.InnerText;
                    }
                }
            }
        }
        return xmlElement;
    }


    public string GetString(string id)
    {
        // An empty id returns empty. An id missing from the cache, including every id before any
        // SetCurrentLanguage call, returns the literal "KEY NOT FOUND".
        if (id.Equals(string.Empty))
        {
            return string.Empty;
        }

        // [Performance] Always get stinrg from chached
        if (m_languageCurrentChached.ContainsKey(id))
        {
            return m_languageCurrentChached[id];
        }

        return "KEY NOT FOUND";
    }

    public string GetString(string id, SystemLanguage language)
    {
        if (id.Equals(string.Empty))
        {
            return string.Empty;
        }

        // Returns the first <string> whose first attribute equals id. A missing id or any failure
        // returns empty, because each exception is caught and logged. A missing asset makes
        // configuration null, and that error ends up in the general catch.
        TextAsset configuration = Resources.Load(m_pathLanguage + "/" + language.ToString() + "/" + m_nameFile, typeof(TextAsset)) as TextAsset;
        XmlDocument xmldoc = new XmlDocument();
        xmldoc.XmlResolver = null;
        try
        {
            xmldoc.LoadXml(configuration.text);
            XmlNodeList nodes = xmldoc.GetElementsByTagName("string");
            if (nodes != null)
            {
                foreach (XmlNode item in nodes)
                {
                    if (item.Attributes[0].InnerText == id)
                    {
                        return item.InnerText;
                    }
                }
            }
        }
        catch (IOException e)
        {
            Debug.LogErrorFormat("Error: language {0} not support", language.ToString() + "\n\n" + e.Message);
        }
        catch (XmlException e)
        {
            Debug.LogError(e.Message);
        }
        catch (System.Exception e)
        {
            Debug.LogError("Error Fatal.\n " + e.Message);
        }
        return string.Empty;
    }

    public void SetCurrentLanguage(SystemLanguage language)
    {
        // The cache is cleared before loading. A repeated key makes Add throw, and the general
        // catch logs it, leaving only the entries added before that point. Later lookups of any
        // other key return "KEY NOT FOUND".
        m_languageCurrentChached.Clear();
        TextAsset configuration = Resources.Load(m_pathLanguage + "/" + language.ToString() + "/" + m_nameFile, typeof(TextAsset)) as TextAsset;
        XmlDocument xmldoc = new XmlDocument();
        xmldoc.XmlResolver = null;
        try
        {
            xmldoc.LoadXml(configuration.text);
            XmlNodeList nodes = xmldoc.GetElementsByTagName("string");

            if (nodes != null)
            {
                foreach (XmlNode item in nodes)
                {
                    m_languageCurrentChached.Add(item.Attributes[0].InnerText,item.InnerText); 
                }
            }
        }
        catch (IOException e)
        {
            Debug.LogErrorFormat("Error: language {0} not support", language.ToString() + "\n\n" + e.Message);
        }
        catch (XmlException e)
        {
            Debug.LogError(e.Message);
        }
        catch (System.Exception e)
        {
            Debug.LogError("Error Fatal.\n " + e.Message);
        }
    }


}
