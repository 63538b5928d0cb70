// Stand-in for Prime31 Etcetera (Android) and Prime31.Utils: notifications are only recorded.
// TEST HOOK: EtceteraAndroid.ScheduledNotifications lists what is scheduled (cancel removes, cancelAll clears).
using System.Collections.Generic;
using UnityEngine;

public static class EtceteraAndroid
{
	public record Notification(int id, long secondsFromNow, string title, string subtitle, string tickerText, string extraData, string smallIcon, string largeIcon, int requestCode);
	public static readonly List<Notification> ScheduledNotifications = new List<Notification>();
	static int lastId;

	public static int scheduleNotification(long secondsFromNow, string title, string subtitle, string tickerText, string extraData, string smallIcon, string largeIcon, int requestCode)
	{
		ScheduledNotifications.Add(new Notification(++lastId, secondsFromNow, title, subtitle, tickerText, extraData, smallIcon, largeIcon, requestCode));
		return lastId;
	}

	public static void cancelNotification(int id) { ScheduledNotifications.RemoveAll(n => n.id == id); }
	public static void cancelAllNotifications() { ScheduledNotifications.Clear(); }
	public static void openReviewPageInPlayStore(bool openInBrowser) { }
	public static void showWebView(string url) { }
}

namespace Prime31
{
	public static class Utils
	{
		public static void logObject(object obj) { Debug.Log(obj is System.Collections.IEnumerable e && !(obj is string) ? string.Join(", ", System.Linq.Enumerable.Cast<object>(e)) : obj); }
	}
}
