// Stand-in for UnityEngine.PlayerPrefs (Unity engine): kept in a file under
// Application.persistentDataPath, written on every change.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		static Dictionary<string, string> values;

		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "playerprefs.json"); } }
		internal static void Load()
		{
			values = File.Exists(FilePath)
				? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath))
				: new Dictionary<string, string>();
		}
		static Dictionary<string, string> Values { get { if (values == null) Load(); return values; } }

		public static void Save()
		{
			Directory.CreateDirectory(Application.persistentDataPath);
			File.WriteAllText(FilePath, JsonSerializer.Serialize(Values));
		}
		/// <summary>
		/// Each set writes the file at once; Unity keeps changes in memory until Save or quit.
		/// </summary>
		static void Set(string key, string value) { Values[key] = value; Save(); }
		static string Get(string key) { return Values.TryGetValue(key, out var v) ? v : null; }

		public static void SetString(string key, string value) { Set(key, value); }
		public static string GetString(string key, string defaultValue = "") { return Get(key) ?? defaultValue; }
		public static void SetInt(string key, int value) { Set(key, value.ToString(CultureInfo.InvariantCulture)); }
		/// <summary>
		/// Any stored text that parses is read back, even one set by SetString; Unity gives the
		/// default for a key of another type.
		/// </summary>
		public static int GetInt(string key, int defaultValue = 0) { return int.TryParse(Get(key), NumberStyles.Integer, CultureInfo.InvariantCulture, out var v) ? v : defaultValue; }
		public static void SetFloat(string key, float value) { Set(key, value.ToString("R", CultureInfo.InvariantCulture)); }
		public static float GetFloat(string key, float defaultValue = 0f) { return float.TryParse(Get(key), NumberStyles.Float, CultureInfo.InvariantCulture, out var v) ? v : defaultValue; }
		public static void DeleteAll() { Values.Clear(); Save(); }
	}
}
