using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Loads the named asset bundles from the asset host (or the manager's cache) and hands out their
/// assets. Load(true) ties the bundles to the loader's scene, so removing the scene unloads them;
/// Load(false) keeps them. onLoad fires once all are loaded.
/// </summary>
public class AssetBundleLoader : MonoBehaviour
{
	public delegate void ProgressCallback(string name, float progress);

	public List<EventDelegate> onLoad = new List<EventDelegate>();
	public ProgressCallback Progress;

	private List<string> names = new List<string>();
	private Dictionary<string, AssetBundle> bundles = new Dictionary<string, AssetBundle>();

	/// <summary>The bundles asked for since the last Clear.</summary>
	public List<string> assetNames { get { return names; } }

	public void Add(string name)
	{
		if (!names.Contains(name)) names.Add(name);
	}

	public void Add(List<string> list)
	{
		foreach (string name in list) Add(name);
	}

	/// <summary>True when the bundle is loaded already; else it is added.</summary>
	public bool CheckLoadedAndAdd(string name)
	{
		if (bundles.ContainsKey(name)) return true;
		Add(name);
		return false;
	}

	public void Clear()
	{
		names.Clear();
	}

	public Coroutine Load(bool isRequiredLoad = true)
	{
		return StartCoroutine(CoLoad(isRequiredLoad));
	}

	private IEnumerator CoLoad(bool isRequiredLoad)
	{
		// Loading takes at least a frame, as in Unity: onLoad never fires inside Load.
		yield return null;
		AssetBundleManager manager = MonoSingleton<AssetBundleManager>.instance;
		Dictionary<string, WWW> downloads = new Dictionary<string, WWW>();
		foreach (string name in names.ToArray()) {
			if (!bundles.ContainsKey(name) && manager.GetCache(name) == null && !downloads.ContainsKey(name)) {
				downloads[name] = new WWW(MonoSingleton<ProtocolManager>.instance.assetRootUrl + name);
			}
		}
		foreach (WWW www in downloads.Values) {
			if (!www.isDone) yield return www;
		}

		SceneRoot scene = GetComponentInParent<SceneRoot>();
		bool failed = false;
		foreach (string name in names.ToArray()) {
			if (bundles.ContainsKey(name)) continue;
			WWW www;
			if (downloads.TryGetValue(name, out www)) {
				if (www.error != null) {
					Debug.LogError("asset bundle " + name + ": " + www.error);
					failed = true;
					continue;
				}
				manager.SetCache(name, www.bytes);
			}
			AssetBundle bundle = AssetBundle.LoadFromMemory(manager.GetCache(name) ?? www.bytes);
			bundle.name = name;
			bundles[name] = bundle;
			if (isRequiredLoad && scene != null) manager.Regist(scene.sceneId, bundle);
			if (Progress != null) Progress(name, 1f);
		}
		foreach (WWW www in downloads.Values) www.Dispose();

		if (failed) {
			manager.isLoadError = true;
			if (manager.enableCatchLoadError) {
				ProtocolService.DefaultService service = new ProtocolService.DefaultService();
				service.resultCode = ProtocolResultCode.FailedLoadAssetBundle;
				MonoSingleton<ApplicationManager>.instance.OnRecieveResponseError(service);
			}
		}
		EventDelegate.Execute(onLoad);
	}

	/// <summary>The asset of a loaded bundle, or null.</summary>
	public Object LoadObject(string bundleName, string assetName)
	{
		AssetBundle bundle;
		return bundles.TryGetValue(bundleName, out bundle) && bundle != null ? bundle.LoadAsset(assetName) : null;
	}

	public void Unload()
	{
		foreach (AssetBundle bundle in bundles.Values) {
			if (bundle != null) bundle.Unload(false);
		}
		bundles.Clear();
	}

	public void Unload(string name)
	{
		AssetBundle bundle;
		if (bundles.TryGetValue(name, out bundle)) {
			if (bundle != null) bundle.Unload(false);
			bundles.Remove(name);
		}
	}
}
