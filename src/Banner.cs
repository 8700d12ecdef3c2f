/*
 * Loads a banner texture from an asset bundle by id and forwards clicks to an optional callback.
 */
using UnityEngine;

public class Banner : MonoBehaviour
{
	public delegate void OnClickCallback (Banner banner);
	public OnClickCallback onClick;
	
	public void Init (AssetBundleLoader loader, string id)
	{
		UITexture tex = this.GetComponent<UITexture>();
		tex.mainTexture = loader.LoadObject(Banner.AssetName(id), "banner.png") as Texture2D;
	}
	
	void OnClick ()
	{
		if (this.onClick != null)
			this.onClick(this);
	}
	
	/// <summary>
	/// For example, id "12" gives the asset name "banner_12".
	/// </summary>
	public static string AssetName (string id)
	{
		return "banner_" + id;
	}
}
