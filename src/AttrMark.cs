/*
 * Sets the attribute and rarity sprites from the given codes and resizes the rarity sprite to its
 * atlas frame size.
 */
using UnityEngine;

public class AttrMark : MonoBehaviour
{	
	[SerializeField] private UISprite attrMark;
	[SerializeField] private UISprite rareMark;
	
	public void Init (int attr, int rare)
	{
		attrMark.spriteName = CommonAtlasSprite.AttrSpriteName(attr);
		// SetRect below is given 0,0 as its position, so the local position is saved here and
		// restored at the end.
		Vector3 tmpV3 = this.rareMark.gameObject.transform.localPosition;

		rareMark.spriteName = CommonAtlasSprite.RareSpriteName(rare);
		UISpriteData spriteData = rareMark.GetAtlasSprite();
		if (spriteData != null)
		{
			UIRect	rect = rareMark.GetComponent<UIRect>();
			rect.SetRect(0, 0, spriteData.width, spriteData.height);
		}
		
		this.rareMark.gameObject.transform.localPosition = tmpV3;
	}
}
