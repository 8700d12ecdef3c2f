using System.IO;
using UnityEngine;

/// <summary>
/// Downloads for the asset loaders. With the fast cache on (the player's "extcache" choice), a
/// file once downloaded is kept under the cache folder and read from there afterwards.
/// </summary>
public static class WWWEx
{
	public static bool isUseExtraCache;

	private static string CachePath(string name)
	{
		return Path.Combine(Application.temporaryCachePath, "extcache", name.Replace('/', '_'));
	}

	/// <summary>The bytes cached for name, or null.</summary>
	public static byte[] LoadCache(string name)
	{
		string path = CachePath(name);
		return isUseExtraCache && File.Exists(path) ? File.ReadAllBytes(path) : null;
	}

	public static void SaveCache(string name, byte[] bytes)
	{
		if (!isUseExtraCache) return;
		string path = CachePath(name);
		Directory.CreateDirectory(Path.GetDirectoryName(path));
		File.WriteAllBytes(path, bytes);
	}

	public static void ClearCache()
	{
		string dir = Path.Combine(Application.temporaryCachePath, "extcache");
		if (Directory.Exists(dir)) Directory.Delete(dir, true);
	}
}
