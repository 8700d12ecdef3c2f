/*
 * Sets up an icon sprite from an ItemIconAsset atlas and sprite name, and shows an empty
 * placeholder when that sprite is not found in the atlas.
 */
using UnityEngine;

public class ItemIcon : MonoBehaviour
{
	[SerializeField]
	private UISprite sprite;

	[SerializeField]
	private GameObject empty;

	public bool isValid
	{
		get
		{
			return null != sprite.GetAtlasSprite();
		}
	}

	public void Init(ItemIconAsset itemAsset, BonusData.ITEMCATEGORY category, int type, int id)
	{
		sprite.atlas = itemAsset.LoadAtlas(category, type, id);
		sprite.spriteName = itemAsset.GetSpriteName(category, type, id);
		empty.SetActive(!isValid);
		base.gameObject.SetActive(true);
	}
}
