// Stand-in for NGUI's UIAtlas and UISpriteData (NGUI, outside code): only the members the game's scripts call.
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIAtlas : MonoBehaviour
{
	[SerializeField] List<UISpriteData> mSprites = new List<UISpriteData>();

	public List<UISpriteData> spriteList { get { return mSprites; } }

	/// <summary>The sprite of that name, or null.</summary>
	public UISpriteData GetSprite(string name)
	{
		if (string.IsNullOrEmpty(name)) return null;
		foreach (var s in mSprites) if (s != null && s.name == name) return s;
		return null;
	}
}

[Serializable]
public class UISpriteData
{
	public string name = "Sprite";
	public int x, y, width, height;
}
