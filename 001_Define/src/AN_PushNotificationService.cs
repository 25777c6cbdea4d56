/*
 * Names the three push notification services a setting can choose between.
 */
using UnityEngine;

public enum AN_PushNotificationService  {
	Google, 
	OneSignal, 
	Parse
}
