// Stand-in for NGUI's UITexture and UI2DSprite (NGUI, outside code): only the members the game's scripts call.
using UnityEngine;

public class UITexture : UIBasicSprite
{
	[SerializeField] Texture mTexture;

	public Texture mainTexture { get { return mTexture; } set { mTexture = value; } }

	/// <summary>Takes the texture's pixel size.</summary>
	public override void MakePixelPerfect()
	{
		if (mTexture == null) return;
		width = mTexture.width;
		height = mTexture.height;
	}
}

public class UI2DSprite : UIBasicSprite
{
	[SerializeField] Material mMat;

	public Material material { get { return mMat; } set { mMat = value; } }
}
