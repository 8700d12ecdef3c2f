/*
 * Schedules, cancels and configures local notifications through Android Java code. Config updates
 * go to a method on the current activity, while sending and cancelling use an object of a class
 * named after the app's bundle identifier. Send first cancels the pending notification of that
 * type, then schedules nothing when the type's PlayerPrefs setting is 0.
 */
using UnityEngine;

public class PushNotification
{
    public static void UpdatePushConfig(PUSHTYPE id)
    {
        using (var unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        {
            using (var currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity"))
            {
                if (currentActivity != null)
                    currentActivity.Call("updatePushConfig", id.Name());
            }
        }
    }

    public static void Send(PUSHTYPE id, string title, string body, int seconds)
    {
        Cancel(id);
        if (PlayerPrefs.GetInt(id.KeyName(), 1) == 0)
        {
            return;
        }

        // The PUSHTYPE's integer value serves as the notification id, so Cancel clears the one
        // Send scheduled.
        using (var obj = new AndroidJavaObject(Application.bundleIdentifier + ".LocalNotification"))
        {
            if (obj != null)
                obj.Call("sendNotification", seconds, (int)id, title, body);
        }
    }

    public static void Cancel(PUSHTYPE id)
    {
        using (var obj = new AndroidJavaObject(Application.bundleIdentifier + ".LocalNotification"))
        {
            if (obj != null)
                obj.Call("clearNotification", (int)id);
        }
    }
}
