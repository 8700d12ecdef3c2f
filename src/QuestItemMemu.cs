using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The item menu of the quest field: the items the quest lets the party carry, with how many are
/// left. The heal and power-up buttons open it under their own title.
/// </summary>
public class QuestItemMemu : MonoBehaviour
{
	[SerializeField] private GameObject healTitle;
	[SerializeField] private GameObject buildTitle;
	[SerializeField] private UIGrid grid;
	[SerializeField] private GameObject itemPrefab;     // MultiTypeIcon

	private QuestData.Loaders loaders;
	private List<QuestData.QuestItemMenuData> items = new List<QuestData.QuestItemMenuData>();

	/// <summary>
	/// Queues the icons of the quest's items; items missing from the item master are left out.
	/// </summary>
	public void AddAssets(QuestData.Loaders loaders, QuestData.Play playData)
	{
		items.Clear();
		foreach (QuestData.QuestItemData item in playData.items)
		{
			MasterData.Item master = MonoSingleton<DataManager>.instance.getItemData(item.mid);
			if (master == null)
			{
				continue;
			}
			items.Add(new QuestData.QuestItemMenuData(master, item));
			loaders.itemAsset.AddLoadMasterId(BonusData.ITEMCATEGORY.ITEM, master.type, (int)item.mid);
		}
	}

	public void OnLoadAssets(QuestData.Loaders loaders, QuestData.Play playData)
	{
		this.loaders = loaders;
		Refresh();
		gameObject.SetActive(false);
	}

	public void HealShow()
	{
		Show(true);
	}

	public void BuildShow()
	{
		Show(false);
	}

	/// <summary>
	/// After each stop the list is drawn again.
	/// </summary>
	public void UpdateQuestInfo(QuestData.QuestInfo info)
	{
		Refresh();
	}

	private void Show(bool heal)
	{
		healTitle.SetActive(heal);
		buildTitle.SetActive(!heal);
		gameObject.SetActive(true);
	}

	private void Refresh()
	{
		if (loaders == null)
		{
			return;
		}
		NGUITools.DestroyChildren(grid.transform);
		foreach (QuestData.QuestItemMenuData data in items)
		{
			MultiTypeIcon icon = NGUITools.AddChild(grid.gameObject, itemPrefab).GetComponent<MultiTypeIcon>();
			icon.Init(loaders, BonusData.ITEMCATEGORY.ITEM, data.master.type, (int)data.item.mid, data.item.num);
		}
		grid.Reposition();
	}
}
