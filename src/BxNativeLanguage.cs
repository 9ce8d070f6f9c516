/*
 * Persistent singleton that gives localized strings on Android through a separate Java language
 * class. Awake keeps the first instance across scene loads and destroys later duplicates.
 * Initialize then hands the current Unity activity to the Java class. Lookups and the language
 * setting are forwarded to static Java methods through the handle Initialize creates.
 */
using UnityEngine;
using System.Xml;

using Debug = UnityEngine.Debug;


/* Language provider class */
public class BxNativeLanguage : MonoBehaviour
{
    private const string XML_RESOURCES_PATH = "/Plugins/Android/res/";
    private const string XML_FILENAME = "string.xml";

    private string _xmlFolder = string.Empty;
    private string _defaultLanguage = "en";
    private string _data = string.Empty;
    private XmlDocument _xmlDocument = null;
    private static BxNativeLanguage s_instance = null;


    private AndroidJavaObject languages;
    private string languagesClass = "com.bridadex.BxLanguage";
    private string openedNotificationId;

    /*
     * Returns singleton instance
     */
    public static BxNativeLanguage GetInstance()
    {
        // Returns null until the first BxNativeLanguage has run Awake.
        return s_instance;
    }

    void Awake()
    {
        if (s_instance == null)
        {
            s_instance = this;
            DontDestroyOnLoad(gameObject);
            Initialize();
        }
        else
        {
            // The whole GameObject is destroyed, not just the component, so duplicates placed in
            // later scenes leave nothing behind.
            Destroy(gameObject);
        }
    }

    /*
     * Main initialize function
     */
    private void Initialize()
    {
        // Moves the object to the scene root.
        this.gameObject.transform.parent = null;
        _defaultLanguage = string.Empty;
        _xmlFolder = string.Empty;
        _data = string.Empty;
        _xmlDocument = null;

        // Every getter and the setter call through languages; on an instance that skipped
        // Initialize, this field stays null.
        languages = new AndroidJavaClass(languagesClass);

        AndroidJavaClass obj = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        // currentActivity is the static field through which Unity exposes its running Android
        // activity; the Java Initialize receives it as its only argument.
        AndroidJavaObject currentActivity = obj.GetStatic<AndroidJavaObject>("currentActivity");
        languages.CallStatic("Initialize", currentActivity);
        AndroidJavaObject intent = currentActivity.Call<AndroidJavaObject>("getIntent");
    }
    /*
     * Native unity start function
     */
    private void Start()
    {
    }

    /*
    * Returns language xml node value of requested property
    */
    public string GetLanguageValue(string property)
    {
        string resultValue = string.Empty;
        // Returns whatever string the Java getter gives for the property; no caching happens on
        // the C# side.
        resultValue = languages.CallStatic<string>("getStringLanguage", property, "-");
        return resultValue;
    }

    /*
    * Country code language code returns
    */
    public string GetApplicationLanguage()
    {
        string language = string.Empty;
        language = languages.CallStatic<string>("getDefaultLanguage");
        return language;
    }

    /*
    * Sets the application language code
    */
    public void SetApplicationLanguage(string aLanguage)
    {
        languages.CallStatic("setDefaultLanguage", aLanguage);
    }
}
