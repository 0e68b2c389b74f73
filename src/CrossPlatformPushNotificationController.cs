/*
 * Starts OneSignal push notifications with the Android and GMS IDs on Start, passing a static
 * handler that only logs.
 */
using System.Collections.Generic;
using UnityEngine;

public class CrossPlatformPushNotificationController : MonoBehaviour
{
	public string _IOSOneSignalId;
	public string _androidOneSignalId;
	public string _gmsAppId;

	void Start()
	{
		OneSignal.Init(_androidOneSignalId, _gmsAppId, HandleNotification);
	}

	static void HandleNotification(string message, Dictionary<string, object> additionalData, bool isActive)
	{
		Debug.Log("Handle push notification from One Signal");
	}
}
