// Stand-in for spine-unity's SpriteAttachmentLoader (outside code): a region attachment that shows a Unity Sprite.
using Spine;
using UnityEngine;

public class SpriteAttachmentLoader : AttachmentLoader
{
	readonly Sprite sprite;
	readonly Shader shader;

	public SpriteAttachmentLoader(Sprite sprite, Shader shader) { this.sprite = sprite; this.shader = shader; }

	/// <summary>A region attachment named <paramref name="name"/> whose renderer object is the sprite.</summary>
	public RegionAttachment NewRegionAttachment(Skin skin, string name, string path)
	{
		return new RegionAttachment(name) { Path = path, RendererObject = sprite };
	}
}
