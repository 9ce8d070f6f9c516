/*
 * Schedules three kinds of local notifications (inactivity, starter pack end and daily gift)
 * through NotificationsAdapter, using each type's enum name as its key. Start overrides the
 * defaults from remote config, subscribes to the starter pack, daily gift and purchase events,
 * enables the service and schedules the inactivity reminder. The inactivity reminder is set again
 * on every focus and pause change, and the starter pack one is removed when a starter pack is
 * bought. A type is scheduled only if its name appears in the active list.
 */
using System;
using static BusEvent;
using AlbeTix;
using AlbeTix.Store;
using BR.Store;
using Language;
using UI;
using UnityEngine;


public class NotificationScheduler : MonoBehaviour {
    /// <summary>
    /// Counted in milliseconds: HOUR is 3,600,000 and DAY is 86,400,000.
    /// </summary>
    const int HOUR = 60 * 60 * 1000;
    const int DAY = 24 * HOUR;

    enum NotificationTypes {
        Inactivity,
        StarterPack,
        DailyGift
    }

    static NotificationScheduler m_instance;
    bool m_initialized;

    public static NotificationScheduler instance {
        get {
            if (m_instance == null) {
                m_instance = FindObjectOfType<NotificationScheduler>();
            }
            return m_instance;
        }
    }

    int m_inactivityDays = 3;
    [Tooltip("Cuantos días antes de que finalice el starter pack debe mostrarse la notificación")]
    int m_starterPackDays = 1;

    /// <summary>
    /// Comma-separated type names. The checks below test it with string Contains, so a type counts
    /// as active if its name appears anywhere in the string.
    /// </summary>
    string m_activeNotifications = NotificationTypes.Inactivity.ToString() + "," + NotificationTypes.StarterPack.ToString() 
        + "," + NotificationTypes.DailyGift.ToString();

    string m_notificationIcon = "icon_notification";
    string m_notificationSound = "sound_notification";
    int m_notificationColor = 0x607D8B;

    bool m_showStore = true;

    /**********************************************************/
    void Start() {
        // Remote values replace the field defaults, which serve as fallbacks. This must come
        // before CheckInactivityNofification, which reads m_inactivityDays and
        // m_activeNotifications.
        m_inactivityDays = BxRemoteConfig.instance.GetIntProperty("DaysToInactivityNotification", m_inactivityDays);
        m_starterPackDays = BxRemoteConfig.instance.GetIntProperty("DaysToStarterPackEndNotification", m_starterPackDays);
        m_activeNotifications = BxRemoteConfig.instance.GetStringProperty("NotificationsCategoriesActive", m_activeNotifications);


        Messenger.AddListener<int>((uint)NotificationEvents.StarterPack, SetStarterPackNofification);
        Messenger.AddListener((uint)NotificationEvents.DailyGift, SetDailyGiftNotification);
        Messenger.AddListener<Product>((uint)InventoryEvents.ProductPurchased, OnProductPurchased);

        NotificationsAdapter.GetInstance().setNotificationsServicesActive(true);

        CheckInactivityNofification();
    }

    /**********************************************************/
    void OnDestroy() {
        // Unsubscribes the same three handlers that Start added.
        Messenger.RemoveListener<int>((uint)NotificationEvents.StarterPack, SetStarterPackNofification);
        Messenger.RemoveListener((uint)NotificationEvents.DailyGift, SetDailyGiftNotification);

        Messenger.RemoveListener<Product>((uint)InventoryEvents.ProductPurchased, OnProductPurchased);
    }

    /**********************************************************/
    public bool CheckAccessByNotification() {
        // A non-empty result is the key of the notification that opened the game, and it is
        // broadcast to listeners whatever its type.
        var notificationType = NotificationsAdapter.GetInstance().GameOpenedFromNotification();
        if (!string.IsNullOrEmpty(notificationType)) {

            Messenger.Broadcast<string>((uint)NotificationEvents.AccessByNotification, notificationType);

            // The store popup opens at most once per instance, because m_showStore is cleared
            // after the first time; only that case returns true.
            if (notificationType.Equals(NotificationTypes.StarterPack.ToString()) && m_showStore) {
                GUIManager.instance.ShowPopup(ConstGUI.inapStore);
                m_showStore = false;
                return true;
            }
        }

        return false;
    }

    /**********************************************************/
    public void SetDailyGiftNotification() {
        var type = NotificationTypes.DailyGift.ToString();
        if (m_activeNotifications.Contains(type)) {
            // Passes the fixed DAY value where the other types pass a computed multiple of DAY.
            NotificationsAdapter.GetInstance().updateNotification(
                type,
                LanguageSettings.GetString("notification_title"),
                LanguageSettings.GetString("notification_daily_gift"),
                string.Empty,
                true,
                DAY,
                2,
                0,
                0,
                m_notificationIcon,
                m_notificationSound,
                null,
                m_notificationColor
            );
        }
    }
    

    /**********************************************************/
    public void SetStarterPackNofification(int starterPackDuration) {
        var type = NotificationTypes.StarterPack.ToString();
        if (m_activeNotifications.Contains(type)) {

            // ya termino la oferta
            if (starterPackDuration <= 1) {
                // A duration of one day or less schedules nothing.
                return;
            }

            Debug.Log("*** STARTER PACK NOTIFICATION *** " + starterPackDuration);

            // Caps the lead time below the duration and stores the capped value, so it persists
            // for later calls. For example, duration 5 with 1 lead day gives DAY * 4, while
            // duration 2 with 3 lead days caps to 1 and gives DAY * 1.
            m_starterPackDays = (m_starterPackDays >= starterPackDuration ? (starterPackDuration - 1) : m_starterPackDays);

            NotificationsAdapter.GetInstance().updateNotification(
                type,
                LanguageSettings.GetString("notification_title"),
                LanguageSettings.GetString("notification_starter_pack"),
                string.Empty,
                true,
                DAY * (starterPackDuration - m_starterPackDays),
                2,
                0,
                0,
                m_notificationIcon,
                m_notificationSound,
                null,
                m_notificationColor
            );
        }
    }

    /**********************************************************/
    void CheckInactivityNofification() {
        var type = NotificationTypes.Inactivity.ToString();
        // tambien hay que chequear si esta activada esta notificacion remotamente
        if (m_activeNotifications.Contains(type)) {
            // With the default of 3 days, the value passed is DAY * 3, which is 259,200,000.
            NotificationsAdapter.GetInstance().updateNotification(
                type,
                LanguageSettings.GetString("notification_title"),
                LanguageSettings.GetString("notification_inactivity"),
                string.Empty, // texto extendido
                false,
                DAY * m_inactivityDays,
                2,
                0,
                0,
                m_notificationIcon,
                m_notificationSound,
                null,
                m_notificationColor
                );
        }
    }

    /**********************************************************/
    void OnProductPurchased(Product product) {
        // Any product whose id contains "starterpack" removes the pending starter pack
        // notification.
        if (product.id.Contains("starterpack")) {
            RemoveStarterPackNotification();
        }
    }

    /**********************************************************/
    public void RemoveStarterPackNotification() {
        NotificationsAdapter.GetInstance().removeNotification(NotificationTypes.StarterPack.ToString());
    }

    /**********************************************************/
    public void RemoveInactivityNotification() {
        NotificationsAdapter.GetInstance().removeNotification(NotificationTypes.Inactivity.ToString());
    }


    /**********************************************************/
    void OnApplicationFocus(bool focus) {
        // Runs both when focus is gained and when it is lost; the flag is ignored.
        CheckInactivityNofification();
    }

    /**********************************************************/
    void OnApplicationPause(bool pause) {
        // Likewise ignores whether the app is pausing or resuming.
        CheckInactivityNofification();
    }
}
