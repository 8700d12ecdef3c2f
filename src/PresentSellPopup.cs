/*
 * Shows a confirmation popup that lists the items about to be sold and returns their ids through a
 * callback. Show must run first: it stores the list and callback, sizes the frame by row count,
 * and adds one icon per item to the grid. If any item is rare, the done button stays disabled
 * until the check mark is ticked. OnDone passes the ids to the callback, then OnClose destroys the
 * added icons and hides the popup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class PresentSellPopup : MonoBehaviour
{
	[SerializeField]
	private UIWidget confirmWidget;
	[SerializeField]
	private GameObject caution;
	[SerializeField]
	private UIGrid itemGrid;
	[SerializeField]
	private GameObject itemPrefab;
	[SerializeField]
	private Commons.LongTap doneBtn;
	[SerializeField]
	private GameObject checkMark;

	private List<PresentData.Item> sellItems;

	public delegate void OnDoneCallback(List<int> ids);
	private OnDoneCallback onDone;

	private const int TOP_HEIGHT = 620;
	private const int ROW_HEIGHT = 115;
	private const int ROW_COLUMN = 5;

	public void Show(
		PresentItem.MODE mode,
		List<PresentData.Item> items,
		BonusData.Loaders loaders,
		OnDoneCallback callback
	) {
		// An empty list returns before anything is stored or shown, so sellItems and onDone keep
		// their previous values.
		if (items.Count < 1) return;

		this.onDone = callback;
		this.sellItems = items;

		// Each row after the first adds ROW_HEIGHT, using integer division: 1 to 5 items give 620,
		// and 6 items give 620 + (5 / 5) * 115 = 735.
		this.confirmWidget.height = TOP_HEIGHT + (items.Count - 1) / ROW_COLUMN * ROW_HEIGHT;

		gameObject.SetActive(true);

		bool rareItemExists = false;
		foreach (PresentData.Item item in items) {
			MultiTypeIcon icon = NGUITools.AddChild(this.itemGrid.gameObject, this.itemPrefab).GetComponent<MultiTypeIcon>();
			icon.Init(loaders, item);

			int rare = item.skill_rare;
			if (item.category == BonusData.ITEMCATEGORY.CARD) {
				MasterData.Character character = MonoSingleton<DataManager>.instance.GetCharacter(item.mid);
				// Card and equipment rarity comes from master data, and a missing entry counts as
				// 30, so it is treated as rare. Other categories use skill_rare.
				rare = (character != null) ? character.rare : 30;
			} else if (item.category == BonusData.ITEMCATEGORY.EQUIPMENT) {
				MasterData.Equipment equipment = MonoSingleton<DataManager>.instance.GetEquipment(item.mid);
				rare = (equipment != null) ? equipment.rare : 30;
			}

			if (rare >= 30) {
				rareItemExists = true;
			}
		}
		this.itemGrid.Reposition();

		this.caution.SetActive(rareItemExists);
		// With a rare item present, the done button stays off until OnTapCheck turns the check
		// mark on.
		this.doneBtn.isEnabled = !rareItemExists;
		this.checkMark.SetActive(false);
	}

	public void OnTapCheck() {
		this.checkMark.SetActive(!this.checkMark.activeSelf);
		// The done button follows the check mark, so unticking it disables done even when no item
		// is rare.
		this.doneBtn.isEnabled = this.checkMark.activeSelf;
	}

	public void OnClose() {
		NGUITools.DestroyChildren(this.itemGrid.transform);
		gameObject.SetActive(false);
	}

	public void OnDone() {
		List<int> ids = this.sellItems.Select(i => i.id).ToList();
		if (null != this.onDone) this.onDone(ids);

		OnClose();
	}
}
