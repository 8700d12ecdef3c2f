/*
 * Drives a three-step item popup: a detail view, a confirm view that previews the quest-point
 * change, and a result view. Init resets all views and opens the detail view. OnClickConfirm swaps
 * it for the confirm view. OnClickUse hands the item to the owner's onClickUseItem callback, and
 * ShowResult replaces the confirm view with the result view. The three nested views share one
 * BaseView that toggles a root GameObject. Loaders and data are cached by Init and reused by the
 * later steps.
 */
using UnityEngine;
using System;

public class ItemListDetailPopup : MonoBehaviour
{
	public delegate void OnClickUseItem(ItemListData.Item data);

	/// <summary>
	/// Invoked by OnClickUse with the displayed item, but only when both the callback and the
	/// cached item are non-null.
	/// </summary>
	public ItemListDetailPopup.OnClickUseItem onClickUseItem;

	[SerializeField]
	private ItemListDetailPopup.DetailView detailView;

	[SerializeField]
	private ItemListDetailPopup.ConfirmView confirmView;

	[SerializeField]
	private ItemListDetailPopup.ResultView resultView;

	private ItemListData.Loaders loaders;

	private ItemListData.Item data;

	/// <summary>
	/// Quest points read just after onClickUseItem returns, so it holds whatever value the callback
	/// left in player data.
	/// </summary>
	private int beforeQpt;

	public void Init(ItemListData.Loaders loaders, ItemListData.Item data)
	{
		// Hiding all three views first keeps a reused popup from showing a leftover confirm or
		// result view next to the fresh detail view.
		this.detailView.Hide();
		this.confirmView.Hide();
		this.resultView.Hide();
		this.loaders = loaders;
		this.data = data;
		base.gameObject.SetActive(true);
		this.detailView.Show(loaders, data);
	}

	public void OnTapCancel()
	{
		base.gameObject.SetActive(false);
	}

	public void OnClickConfirm()
	{
		this.detailView.Hide();
		this.resultView.Hide();
		// Relies on Init having cached loaders and data; the detail and result views are hidden so
		// that only the confirm view is visible.
		this.confirmView.Show(this.loaders, this.data);
	}

	public void OnClickUse()
	{
		if (this.onClickUseItem != null && this.data != null)
		{
			this.onClickUseItem(this.data);
			this.beforeQpt = MonoSingleton<DataManager>.instance.playerData.qpt;
		}
	}

	public void ShowResult(bool is_enable, int remains)
	{
		this.confirmView.Hide();
		this.resultView.Show(this.data, is_enable, remains);
	}

	private class BaseView
	{
		[SerializeField]
		private GameObject baseGroup;

		public virtual void Show()
		{
			this.baseGroup.SetActive(true);
		}

		public void Hide()
		{
			this.baseGroup.SetActive(false);
		}
	}

	[Serializable]
	private class DetailView : ItemListDetailPopup.BaseView
	{
		[SerializeField]
		private UITexture itemIllust;

		[SerializeField]
		private UILabel _name;

		[SerializeField]
		private UILabel _desc;

		[SerializeField]
		private GameObject UseItemButton;

		public void Show(ItemListData.Loaders loaders, ItemListData.Item data)
		{
			this._name.text = data.name;
			this._desc.text = data.desc;
			// The illustration comes from the bundle "item_illust/" plus the item's mid, asset
			// "N.png"; a failed load or a non-texture asset leaves mainTexture null.
			this.itemIllust.mainTexture = (loaders.loader.LoadObject("item_illust/" + data.mid, "N.png") as Texture2D);
			// The use button is offered only for items flagged is_enable, so disabled items can be
			// viewed but not used.
			this.UseItemButton.SetActive(data.is_enable);
			base.Show();
		}
	}

	[Serializable]
	private class ConfirmView : ItemListDetailPopup.BaseView
	{
		[SerializeField]
		private ItemIcon itemIcon;

		[SerializeField]
		private UILabel label1;

		[SerializeField]
		private UILabel label2;

		public void Show(ItemListData.Loaders loaders, ItemListData.Item item)
		{
			// One item is consumed per use. For example, num 5, qpt 40 and ef_val 20 show "5 → 4"
			// and "40 → 60".
			int num = 1;
			int qpt = MonoSingleton<DataManager>.instance.playerData.qpt;
			this.itemIcon.Init(loaders.itemAsset, (!item.is_coin) ? BonusData.ITEMCATEGORY.ITEM : BonusData.ITEMCATEGORY.COIN, 0, (int)item.mid);
			this.label1.text = Localization.Format("ITEM_RECOVER_QUESTPT_FORMAT", new object[]
			{
				item.name,
				Environment.NewLine,
				item.ef_val
			});
			this.label2.text = Localization.Format("ITEM_RECOVER_QUESTPT_CHANGE_FORMAT", new object[]
			{
				item.num,
				item.num - num,
				Environment.NewLine,
				qpt,
				qpt + item.ef_val
			});
			base.Show();
		}
	}

	[Serializable]
	private class ResultView : ItemListDetailPopup.BaseView
	{
		[SerializeField]
		private UILabel label;

		[SerializeField]
		private GameObject remain;

		[SerializeField]
		private GameObject noRemain;

		public void Show(ItemListData.Item item, bool is_enable, int afterNum)
		{
			// The current qpt is treated as the after value and the before value is derived by
			// subtracting ef_val; qpt 60 with ef_val 20 shows 40 → 60.
			int qpt = MonoSingleton<DataManager>.instance.playerData.qpt;
			this.label.text = Localization.Format("ITEM_RECOVER_QUESTPT_CHANGE_FORMAT", new object[]
			{
				item.num,
				afterNum,
				Environment.NewLine,
				qpt - item.ef_val,
				qpt
			});
			// remain and noRemain are always set to opposite states, so exactly one of them is
			// visible.
			this.remain.SetActive(is_enable);
			this.noRemain.SetActive(!is_enable);
			base.Show();
		}
	}
}
