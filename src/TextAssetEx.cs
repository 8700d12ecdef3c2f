using UnityEngine;

/// <summary>
/// Text file downloaded outside an asset bundle (see TextLoader). Unlike TextAsset its bytes and
/// text are set by the loader.
/// </summary>
public class TextAssetEx : ScriptableObject
{
	public byte[] bytes;
	public string text;

	public static TextAssetEx Create(string name)
	{
		TextAssetEx asset = new TextAssetEx();
		asset.name = name;
		return asset;
	}
}
