// Stand-in for spine-unity's SpriteAttachmentLoader (outside code): makes the region attachment that shows a Unity Sprite (nothing is drawn).
using Spine;
using UnityEngine;

public class SpriteAttachmentLoader
{
	public SpriteAttachmentLoader(Sprite sprite, Shader shader) { }

	/// <summary>A region attachment named <paramref name="name"/>.</summary>
	public RegionAttachment NewRegionAttachment(Skin skin, string name, string path) { return new RegionAttachment(name); }
}
