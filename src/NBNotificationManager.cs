using UnityEngine;
using System;
using Device;

/// <summary>
/// Local notifications through the device's notification centre. While notifications are disabled
/// (a setting kept in PlayerPrefs) nothing is scheduled.
/// </summary>
public class NBNotificationManager {
	static string _disabledKey = "notesDisabled";
	static string _registeredKey = "notesRegistered";
	
	public static bool notesDisabled {
		get { return PlayerPrefs.GetInt(_disabledKey) == 1; }
		set {
			PlayerPrefs.SetInt(_disabledKey, value ? 1 : 0);
			if(value)
				CancelAllNotifications();
		}
	}
	
	// Registers again on each start once the player has registered before.
	public static void Init() {
		if(PlayerPrefs.GetInt(_registeredKey) == 1)
			Register();
	}
	
	public static void Register() {
		if(notesDisabled)
			return;
		PlayerPrefs.SetInt(_registeredKey, 1);
		NotificationCenter.Register();
	}
	
	public static void CancelAllNotifications() {
		NotificationCenter.CancelAll();
	}
	
	public static void ScheduleNotification(DateTime fireDate, string title, string body, string appName, int badge) {
		if(notesDisabled)
			return;
		NotificationCenter.Schedule(fireDate, title, body, appName, badge);
	}
}
