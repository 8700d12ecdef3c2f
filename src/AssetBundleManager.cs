using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps the asset host's file list (each bundle's version and size, the atlases and the bundles
/// to preload), the bundles downloaded at their versions, and which scene each loaded bundle
/// belongs to, so removing a scene unloads its bundles.
/// </summary>
public class AssetBundleManager : MonoSingleton<AssetBundleManager>
{
	/// <summary>The file list's name on the asset host.</summary>
	public const string FileListName = "filelist.json";

	public bool enableCatchLoadError = true;
	public bool isLoadError;
	public bool isInitAtlas { get; private set; }
	/// <summary>The file list's version, sent with each request; empty before the list is read.</summary>
	public string fileListVersion { get; private set; } = string.Empty;

	private Dictionary<string, object> files = new Dictionary<string, object>();
	private List<string> atlasNames = new List<string>();
	private List<string> preloadNames = new List<string>();
	private Dictionary<string, string> cachedVersions = new Dictionary<string, string>();
	private Dictionary<string, byte[]> cache = new Dictionary<string, byte[]>();
	private List<KeyValuePair<SceneId, AssetBundle>> sceneBundles = new List<KeyValuePair<SceneId, AssetBundle>>();

	/// <summary>Reads the file list from the asset root.</summary>
	public Coroutine LoadManifest()
	{
		return StartCoroutine(CoLoadManifest());
	}

	private IEnumerator CoLoadManifest()
	{
		WWW www = new WWW(MonoSingleton<ProtocolManager>.instance.assetRootUrl + FileListName);
		yield return www;
		if (www.error != null) {
			isLoadError = true;
			Debug.LogError("file list: " + www.error);
			yield break;
		}
		Dictionary<string, object> list = MiniJSON.Json.Deserialize(www.text) as Dictionary<string, object>;
		object o;
		if (list.TryGetValue("version", out o)) fileListVersion = o.ToString();
		if (list.TryGetValue("files", out o)) files = o as Dictionary<string, object>;
		atlasNames = Names(list, "atlas");
		preloadNames = Names(list, "preload");
	}

	private static List<string> Names(Dictionary<string, object> list, string key)
	{
		List<string> names = new List<string>();
		object o;
		if (list.TryGetValue(key, out o)) {
			foreach (object name in (IList)o) names.Add(name.ToString());
		}
		return names;
	}

	private Dictionary<string, object> FileInfo(string name)
	{
		object o;
		return files.TryGetValue(name, out o) ? o as Dictionary<string, object> : null;
	}

	private string Version(string name)
	{
		Dictionary<string, object> info = FileInfo(name);
		object o;
		return info != null && info.TryGetValue("version", out o) ? o.ToString() : string.Empty;
	}

	/// <summary>The bundle is kept at the version the file list names.</summary>
	public bool IsVersionCached(string name)
	{
		string version;
		return cachedVersions.TryGetValue(name, out version) && version == Version(name) && cache.ContainsKey(name);
	}

	/// <summary>Bytes of the bundle as it stands in the file list, or 0.</summary>
	public long GetAssetBundleLength(string name)
	{
		Dictionary<string, object> info = FileInfo(name);
		object o;
		return info != null && info.TryGetValue("size", out o) ? long.Parse(o.ToString()) : 0L;
	}

	public List<string> GetAtlasNames() { return atlasNames; }
	public List<string> GetPreloadAssetBundles() { return preloadNames; }

	public byte[] GetCache(string name)
	{
		byte[] bytes;
		return IsVersionCached(name) && cache.TryGetValue(name, out bytes) ? bytes : WWWEx.LoadCache(name + "@" + Version(name));
	}

	public void SetCache(string name, byte[] bytes)
	{
		cache[name] = bytes;
		cachedVersions[name] = Version(name);
		WWWEx.SaveCache(name + "@" + Version(name), bytes);
	}

	/// <summary>Loads the atlases once, for the life of the game.</summary>
	public Coroutine LoadAtlas(AssetBundleLoader loader)
	{
		return StartCoroutine(CoLoadAtlas(loader));
	}

	private IEnumerator CoLoadAtlas(AssetBundleLoader loader)
	{
		loader.Clear();
		loader.Add(atlasNames);
		yield return loader.Load(false);
		isInitAtlas = !isLoadError;
	}

	/// <summary>The scene's bundles are unloaded with it.</summary>
	public void Regist(SceneId sceneId, AssetBundle bundle)
	{
		sceneBundles.Add(new KeyValuePair<SceneId, AssetBundle>(sceneId, bundle));
	}

	public AsyncOperation UnloadAssets(List<SceneId> sceneIds)
	{
		foreach (KeyValuePair<SceneId, AssetBundle> pair in sceneBundles.ToArray()) {
			if (sceneIds.Contains(pair.Key)) {
				if (pair.Value != null) pair.Value.Unload(false);
				sceneBundles.Remove(pair);
			}
		}
		return Resources.UnloadUnusedAssets();
	}

	/// <summary>Forgets the file list and the scenes' bundles before a new login.</summary>
	public AsyncOperation Reset()
	{
		foreach (KeyValuePair<SceneId, AssetBundle> pair in sceneBundles) {
			if (pair.Value != null) pair.Value.Unload(false);
		}
		sceneBundles.Clear();
		isInitAtlas = false;
		isLoadError = false;
		fileListVersion = string.Empty;
		return Resources.UnloadUnusedAssets();
	}

	/// <summary>Deletes every downloaded bundle.</summary>
	public void CleanCache()
	{
		cache.Clear();
		cachedVersions.Clear();
		WWWEx.ClearCache();
		Caching.CleanCache();
	}
}
