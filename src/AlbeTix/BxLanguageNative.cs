/*
 * Reads and sets language values through a Java plugin class on Android. Each public method
 * forwards to a static method on that class and returns its result unchanged. The component is
 * found in the scene on first access to instance, and the Java class handle is created on first
 * use and reused.
 */
using UnityEngine;


namespace AlbeTix
{
    /* Class that gives access to the native language values */
    public class BxLanguageNative : MonoBehaviour
    {
        private static BxLanguageNative m_instance = null;
        private AndroidJavaObject _androidObj = null;


        #region Native methods


        /// <summary>
        /// Static instance
        /// </summary>
        public static BxLanguageNative instance
        {
            get
            {
                if (m_instance == null)
                {
                    // FindObjectOfType searches the loaded objects, so instance stays null when no
                    // BxLanguageNative exists, and the search then repeats on every access.
                    m_instance = FindObjectOfType<BxLanguageNative>();
                }
                return m_instance;
            }
        }


        /// <summary>
        /// Access to the native methods by using java plugin class
        /// </summary>
        private AndroidJavaObject androidObj
        {
            get
            {
                if (_androidObj == null)
                {
                    // An AndroidJavaClass fits this AndroidJavaObject field because it derives
                    // from it; only static calls are made through it.
                    _androidObj = new AndroidJavaClass("com.bridadex.BxAds");
                }
                return _androidObj;
            }
        }
        #endregion

        void Awake()
        {
        }

        #region Public methods

        /// <summary>
        /// Returns the native value of the requested property
        /// </summary>
        public string GetLanguageValue(string property)
        {
            string resultValue = string.Empty;
            resultValue = androidObj.CallStatic<string>("getBXvalues", property, "-");
            return resultValue;
        }

        /// <summary>
        /// Returns the application language
        /// </summary>
        public string GetApplicationLanguage()
        {
            string language = string.Empty;
            language = androidObj.CallStatic<string>("Getapplicationlanguage");
            return language;
        }

        /// <summary>
        /// Sets the application language
        /// </summary>
        public void SetApplicationLanguage(string aLanguage)
        {
            // The language string is passed to the Java side as is; nothing here checks its
            // format.
            androidObj.CallStatic("Setapplicationlanguage", aLanguage);
        }
        #endregion
    }
}
