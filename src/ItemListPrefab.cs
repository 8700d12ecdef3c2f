/*
 * Fills one item-list row with the item's name, count, info text and icon. It keeps the item so
 * that EqualMid can match rows by master id and OnTap can pass the item to onClick.
 */
using UnityEngine;

public class ItemListPrefab : MonoBehaviour
{
	public delegate void OnClickCallback(ItemListData.Item data);

	public ItemListPrefab.OnClickCallback onClick;

	public UILabel _name;

	public UILabel _num;

	public UILabel _desc;

	public ItemIcon itemIcon;

	private ItemListData.Item _data;

	public void Init(ItemListData.Loaders loaders, ItemListData.Item data)
	{
		this._data = data;
		this._name.text = data.name;
		this._num.text = data.num.ToString();
		this._desc.text = data.info;
		// Coins and ordinary items use different icon categories. The mid is narrowed to int for
		// the icon.
		this.itemIcon.Init(loaders.itemAsset, (!this._data.is_coin) ? BonusData.ITEMCATEGORY.ITEM : BonusData.ITEMCATEGORY.COIN, 0, (int)data.mid);
	}

	public bool EqualMid(long mid)
	{
		// Compares against the item stored by Init, so Init must run before this is called.
		return this._data.mid == mid;
	}

	public void OnTap()
	{
		if (this.onClick != null)
		{
			this.onClick(this._data);
		}
	}
}
