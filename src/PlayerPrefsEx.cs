/*
 * Saves any serializable object to PlayerPrefs as Base64 text of its BinaryFormatter bytes and
 * reads it back. Both directions are skipped while the tutorial flag is set: saves are dropped and
 * loads return default(T).
 */
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;

public static class PlayerPrefsEx
{
    /// <summary>
    /// serializableなobjectをPlayerPrefsで保存できるようにする
    /// </summary>

    public static void SaveObject<T>(string key, T obj)
    {
        // チュートリアルの状態を保存しない
        if (MonoSingleton<ProtocolManager>.instance.isTutorial)
            return;

        MemoryStream stream = new MemoryStream();
        BinaryFormatter formatter = new BinaryFormatter();
        formatter.Serialize(stream, obj);

        // PlayerPrefs stores strings, so the binary payload is Base64-encoded.
        string data = System.Convert.ToBase64String(stream.ToArray());
        PlayerPrefs.SetString(key, data);
    }

    public static T LoadObject<T>(string key)
    {
        // チュートリアルの状態をロードしない
        if (MonoSingleton<ProtocolManager>.instance.isTutorial)
            return default(T);

        string data = PlayerPrefs.GetString(key, string.Empty);
        // A missing key comes back as the empty string and gives default(T).
        if (data == string.Empty)
        {
            return default(T);
        }

        byte[] b = System.Convert.FromBase64String(data);
        MemoryStream stream = new MemoryStream(b);
        BinaryFormatter formatter = new BinaryFormatter();
        // T must match the saved object's type, or the cast throws InvalidCastException.
        return (T)formatter.Deserialize(stream);
    }
}
