/*
 * Schedules and clears local game notifications through static methods of the same Java plugin
 * class the other native wrappers use. Every method forwards its arguments directly. The Java
 * class handle is created on first call, and instance finds the component in the scene on demand.
 */
using UnityEngine;


namespace AlbeTix
{
    public class BxPushNotificationService : MonoBehaviour
    {

        private static BxPushNotificationService m_instance = null;
        private AndroidJavaObject _androidObj = null;


        #region Native methods


        /// <summary>
        /// Static instance
        /// </summary>
        public static BxPushNotificationService instance
        {
            get
            {
                if (m_instance == null)
                {
                    m_instance = FindObjectOfType<BxPushNotificationService>();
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

        public void SetGameNotification(string title, string description, int time, int priority, int repeats, string iconName)
        {
            androidObj.CallStatic("AddGameNotification", title, description, time, priority, repeats, iconName);
        }

        public void SetGameNotification( string title, string description, int time, int priority )
        {
            // Passes 0 for repeats and an empty icon name to the same native method the
            // six-argument overload calls.
            androidObj.CallStatic( "AddGameNotification", title, description, time, priority, 0, string.Empty );
        }

        public void SetGameNotificationActive( bool aActive )
        {
            // This native name starts lowercase, unlike the others; Java method lookup is
            // case-sensitive, so it must match the Java side exactly.
            androidObj.CallStatic( "setGameNotificationActive", aActive );
        }

        public void ClearGameNotifications()
        {
            androidObj.CallStatic("ClearGameNotifications");
        }
    }
}
