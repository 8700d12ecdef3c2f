/*
 * Puts an event banner on this object's UITexture, either from an asset bundle keyed by chapter
 * and area id or from a URL through ImageLoader.
 */
using UnityEngine;

[RequireComponent(typeof(UITexture))]
public class EventQuestBannerPrefab : MonoBehaviour {
	[HideInInspector]
	UITexture texture;

	public static void AddAsset(AssetBundleLoader loader, int qcid, int qaid)
	{
		// Must be queued and loaded before Show. For example, qcid 3 and qaid 12 give the bundle
		// "quest/evbanner/3_12".
		loader.Add (string.Format ("quest/evbanner/{0}_{1}", qcid, qaid));
	}

	public void Show(AssetBundleLoader loader, int qcid, int qaid)
	{
		if (texture == null) {
			texture = GetComponent<UITexture> ();
		}

		// The asset inside the bundle is named by the ids alone, for example "3_12".
		// MakePixelPerfect sizes the widget to the texture.
		texture.mainTexture = loader.LoadObject (string.Format ("quest/evbanner/{0}_{1}", qcid, qaid), string.Format ("{0}_{1}", qcid, qaid)) as Texture2D;
		texture.MakePixelPerfect ();
	}

	public void Show(ImageLoader imgLoader, string banner_url, bool resize = true)
	{
		if (texture == null) {
			texture = GetComponent<UITexture> ();
		}

		imgLoader.LoadTexture (texture, banner_url, resize);
	}

	public void ClearImage()
	{
		texture.mainTexture = null;
	}
}
