// Stand-in for NGUI's UISprite (NGUI, outside code): only the members the game's scripts call.
using UnityEngine;

public class UISprite : UIBasicSprite
{
	[SerializeField] UIAtlas mAtlas;
	[SerializeField] string mSpriteName = "";

	public UIAtlas atlas { get { return mAtlas; } set { mAtlas = value; } }
	public string spriteName { get { return mSpriteName; } set { mSpriteName = value ?? ""; } }

	/// <summary>The atlas's data for the sprite's name, or null.</summary>
	public UISpriteData GetAtlasSprite() { return mAtlas != null ? mAtlas.GetSprite(mSpriteName) : null; }

	/// <summary>Takes its sprite's pixel size.</summary>
	public override void MakePixelPerfect()
	{
		var sp = GetAtlasSprite();
		if (sp == null) return;
		width = sp.width;
		height = sp.height;
	}
}
