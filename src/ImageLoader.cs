using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Downloads images (banners, icons) from the image host. A relative name is taken under the
/// image domain, a full http(s) URL as it is. Add and Load fetch a batch and fire onLoad once all
/// are in; LoadTexture puts an image on a UITexture, fetching it first if it is not held yet.
/// Images are kept by URL until Clear; with sharedKey they are kept for every loader.
/// </summary>
public class ImageLoader : MonoBehaviour
{
	public List<EventDelegate> onLoad = new List<EventDelegate>();

	private static Dictionary<string, Texture2D> sharedTextures = new Dictionary<string, Texture2D>();

	private List<string> urls = new List<string>();
	private Dictionary<string, Texture2D> textures = new Dictionary<string, Texture2D>();

	public void Add(string url)
	{
		if (!urls.Contains(url)) urls.Add(url);
	}

	/// <summary>Drops the queue and the images held.</summary>
	public void Clear()
	{
		urls.Clear();
		textures.Clear();
	}

	public void Load()
	{
		StartCoroutine(CoLoad());
	}

	public void LoadTexture(UITexture texture, string url, bool resize = false, bool sharedKey = false)
	{
		StartCoroutine(CoLoadTexture(texture, url, resize, sharedKey));
	}

	private IEnumerator CoLoad()
	{
		foreach (string url in urls.ToArray()) {
			if (!textures.ContainsKey(url)) {
				yield return StartCoroutine(Download(url, textures));
			}
		}
		EventDelegate.Execute(onLoad);
	}

	private IEnumerator CoLoadTexture(UITexture texture, string url, bool resize, bool sharedKey)
	{
		Dictionary<string, Texture2D> cache = sharedKey ? sharedTextures : textures;
		if (!cache.ContainsKey(url)) {
			yield return StartCoroutine(Download(url, cache));
		}
		Texture2D tex;
		if (cache.TryGetValue(url, out tex) && texture != null) {
			texture.mainTexture = tex;
			if (resize) texture.MakePixelPerfect();
		}
	}

	private IEnumerator Download(string url, Dictionary<string, Texture2D> cache)
	{
		string path = url.StartsWith("http://") || url.StartsWith("https://") ? url : MonoSingleton<SystemSetting>.instance.imgDomain + url;
		using (WWW www = new WWW(CommonURL.Filter(path))) {
			while (!www.isDone && www.error == null) {
				yield return 0;
			}
			if (www.error == null) {
				cache[url] = www.texture;
			} else {
				Debug.LogError("image " + path + ": " + www.error);
			}
		}
	}
}
