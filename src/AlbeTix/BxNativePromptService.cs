/*
 * Shows a native Android message dialog and hands the user's answer back to a C# callback. Prompt
 * stores the callback and asks the Java plugin to show the dialog, naming a receiver object and
 * method. The answer later arrives as text in OnPromptResult, which parses it to a bool. Only one
 * callback is held at a time.
 */
using UnityEngine;
using System;


namespace AlbeTix
{
    /* Class that take control for opening and receiving responses from native PromptService */
    public class BxNativePromptService : MonoBehaviour
    {
        private static BxNativePromptService m_instance = null;
        private AndroidJavaObject _androidObj = null;
        Action<bool> m_promptCallback = null;


        #region Native methods


        /// <summary>
        /// Static instance
        /// </summary>
        public static BxNativePromptService instance
        {
            get
            {
                if (m_instance == null)
                {
                    m_instance = FindObjectOfType<BxNativePromptService>();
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
                    _androidObj = new AndroidJavaClass("com.bridadex.BxAds");
                }
                return _androidObj;
            }
        }
        #endregion


        #region Public methods



        /// <summary>
        /// Show a alter message in native android process, controlled by callback response coming from java
        /// </summary>
        public void Prompt(string title, string msg, Action<bool> callback)
        {
            // Only the latest callback is kept: a second prompt started before the first is
            // answered replaces it, so the first answer goes to the newer callback.
            m_promptCallback = callback;

            // The last two arguments are a GameObject name and a method name, the form Unity's
            // native messaging uses to reach a script; the method name matches OnPromptResult.
            androidObj.CallStatic("ShowMsgWithCB", title, msg, "BxAds", "OnPromptResult");
        }
        #endregion

        #region Callback receivers

        /// <summary>
        /// This method is called by java class
        /// </summary>
        /// <param name="param"> String type parameter is used to pass the response </param>
        void OnPromptResult(string param)
        {
            if (m_promptCallback != null)
            {
                // bool.Parse accepts "true" or "false" in any letter case and throws
                // FormatException on anything else; the callback is not cleared, so a later result
                // would call it again.
                m_promptCallback(bool.Parse(param));
            }
        }
        #endregion
    }
}
