using System;
using System.Collections.Generic;
using AlbeTix;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// Local notifications by type, over BxPushNotificationService. The service keeps a single list that it
/// can only clear whole, so the adapter keeps one notification per type and schedules the list anew on
/// every change, each for the time it is due. The list is kept in the save file, so a reminder set in an
/// earlier launch stays scheduled until it is due, replaced or removed. Extended text, the flag, the
/// repeat interval, sound, image and color have no counterpart in the service and are not passed on.
/// </summary>
public class NotificationsAdapter
{
	private class Notification
	{
		public string title;
		public string text;
		public string icon;
		public long dueTicks;
		public int priority;
		public int repeats;
	}

	private const string kSavedKey = "scheduled_notifications";

	private static NotificationsAdapter s_instance;
	private readonly Dictionary<string, Notification> m_notifications =
		JsonConvert.DeserializeObject<Dictionary<string, Notification>>(FilePlayerPrefs.GetString(kSavedKey, "{}"));

	public static NotificationsAdapter GetInstance()
	{
		if (s_instance == null)
		{
			s_instance = new NotificationsAdapter();
		}
		return s_instance;
	}

	private static BxPushNotificationService service
	{
		get
		{
			if (BxPushNotificationService.instance == null)
			{
				new GameObject("BxPushNotificationService").AddComponent<BxPushNotificationService>();
			}
			return BxPushNotificationService.instance;
		}
	}

	public void setNotificationsServicesActive(bool active)
	{
		service.SetGameNotificationActive(active);
	}

	/// <summary>
	/// The type of the notification that launched the game (the launch intent's "notification_type"
	/// extra), or null when it was not launched from one.
	/// </summary>
	public string GameOpenedFromNotification()
	{
		AndroidJavaObject activity = new AndroidJavaClass("com.unity3d.player.UnityPlayer").GetStatic<AndroidJavaObject>("currentActivity");
		AndroidJavaObject intent = activity != null ? activity.Call<AndroidJavaObject>("getIntent") : null;
		return intent != null ? intent.Call<string>("getStringExtra", "notification_type") : null;
	}

	/// <summary>
	/// Schedules the notification of this type, replacing the one scheduled before; delay in milliseconds.
	/// </summary>
	public void updateNotification(string type, string title, string text, string extendedText, bool flag, int delay,
		int priority, int repeats, int repeatInterval, string icon, string sound, string image, int color)
	{
		DateTime now = DateTime.Now;
		m_notifications[type] = new Notification { title = title, text = text, icon = icon, dueTicks = now.AddMilliseconds(delay).Ticks, priority = priority, repeats = repeats };
		Reschedule(now);
	}

	public void removeNotification(string type)
	{
		if (m_notifications.Remove(type))
		{
			Reschedule(DateTime.Now);
		}
	}

	/// <summary>
	/// Schedules every kept notification for the time left until it is due; those whose time has come
	/// (shown already) are dropped. Saves the list.
	/// </summary>
	private void Reschedule(DateTime now)
	{
		service.ClearGameNotifications();
		foreach (KeyValuePair<string, Notification> pair in new List<KeyValuePair<string, Notification>>(m_notifications))
		{
			Notification notification = pair.Value;
			if (notification.dueTicks <= now.Ticks)
			{
				m_notifications.Remove(pair.Key);
				continue;
			}
			int delay = (int)((notification.dueTicks - now.Ticks) / TimeSpan.TicksPerMillisecond);
			service.SetGameNotification(notification.title, notification.text, delay, notification.priority, notification.repeats, notification.icon);
		}
		FilePlayerPrefs.SetString(kSavedKey, JsonConvert.SerializeObject(m_notifications));
		FilePlayerPrefs.Save();
	}
}
