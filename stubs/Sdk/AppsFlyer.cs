// Stand-in for the AppsFlyer SDK (outside code, analytics): calls are logged.
using UnityEngine;

public class AppsFlyer : MonoBehaviour
{
	public static void setAppsFlyerKey(string key) { Debug.Log("AppsFlyer setAppsFlyerKey " + key); }
	public static void setAppID(string appleAppId) { Debug.Log("AppsFlyer setAppID " + appleAppId); }
	public static void init(string devKey, string callbackObject) { Debug.Log("AppsFlyer init " + devKey + " " + callbackObject); }
	public static void trackEvent(string eventName, string eventValue) { Debug.Log("AppsFlyer trackEvent " + eventName + " " + eventValue); }
}
