/*
 * Reads remote configuration values by calling getter methods on the Unity player's current
 * Android activity, with one method per value type. Each call fetches a fresh activity reference
 * and disposes it on return. What a missing key yields is decided by the Java side, not here.
 */
using UnityEngine;

public class RemoteConfig
{
    public static string GetStringRemoteConfig(string key)
    {
        using (AndroidJavaObject currentActivityObject = new AndroidJavaClass("com.unity3d.player.UnityPlayer").GetStatic<AndroidJavaObject>("currentActivity"))
        {
            return currentActivityObject.Call<string>("getStringRemoteConfig", key);
        }
    }

    public static long GetLongRemoteConfig(string key)
    {
        using (AndroidJavaObject currentActivityObject = new AndroidJavaClass("com.unity3d.player.UnityPlayer").GetStatic<AndroidJavaObject>("currentActivity"))
        {
            return currentActivityObject.Call<long>("getLongRemoteConfig", key);
        }
    }

    public static bool GetBoolRemoteConfig(string key)
    {
        using (AndroidJavaObject currentActivityObject = new AndroidJavaClass("com.unity3d.player.UnityPlayer").GetStatic<AndroidJavaObject>("currentActivity"))
        {
            return currentActivityObject.Call<bool>("getBoolRemoteConfig", key);
        }
    }
}
