// Stand-in for the OneSignal push SDK (1.x API): Init records that push started and keeps the
// handler (and says so on stderr); no device registration, no notifications arrive unless the host delivers one.
using System.Collections.Generic;

public class OneSignal
{
	public delegate void NotificationReceived(string message, Dictionary<string, object> additionalData, bool isActive);

	public static bool started;
	public static string appId;
	public static string googleProjectNumber;
	public static NotificationReceived notificationDelegate;

	public static void Init(string appId, string googleProjectNumber, NotificationReceived inNotificationDelegate)
	{
		OneSignal.appId = appId;
		OneSignal.googleProjectNumber = googleProjectNumber;
		notificationDelegate = inNotificationDelegate;
		started = true;
		UnityEngine.Debug.Log("OneSignal: started");
	}
}
