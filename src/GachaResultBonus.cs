/*
 * Fills fixed bonus slots from an AddBonus: each slot gets an icon, a count label and a tap
 * handler, and the two message labels are set. Init fills the slots while the panel is hidden, and
 * OnActivate re-lays out the table once the panel is shown. One category switch does two jobs:
 * with exec false it only tells whether a tap would open a detail scene, and with exec true it
 * opens that scene.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GachaResultBonus : MonoBehaviour
{
	[Serializable]
	public class BonusIconUI
	{
		public MultiTypeIcon icon;

		public UILabel numLabel;
	}

	[SerializeField]
	private UITable table;

	[SerializeField]
	private UILabel msgMain;

	[SerializeField]
	private UILabel msgSub;

	[SerializeField]
	private List<BonusIconUI> icons = new List<BonusIconUI>();

	public void Init(GachaData.AddBonus addBonus, BonusData.Loaders loaders)
	{
		for (int i = 0; i < icons.Count; i++)
		{
			MultiTypeIcon icon = icons[i].icon;
			// Slots past the item count are hidden. For example, 4 slots and 2 items show slots 0
			// and 1 only.
			if (i < addBonus.items.Count)
			{
				icon.gameObject.SetActive(true);
				// This is a dry run with exec false: the icon is made interactable only when its
				// category has a detail scene.
				bool interactable = IconTapHandler(addBonus.items[i], false);
				icon.Init(loaders, addBonus.items[i], interactable);
				icon.onTapIcon = OnTapIcon;
				icons[i].numLabel.text = addBonus.items[i].comment;
			}
			else
			{
				icon.gameObject.SetActive(false);
			}
		}
		msgMain.text = addBonus.msgMain;
		msgSub.text = addBonus.msgSub;
	}

	public void OnActivate()
	{
		// The table is laid out again so the spacing matches the slots that Init switched on or
		// off.
		table.Reposition();
	}

	private void OnTapIcon(BonusData.Item data)
	{
		IconTapHandler(data, true);
	}

	private bool IconTapHandler(BonusData.Item item, bool exec)
	{
		bool result = true;
		switch (item.category)
		{
		case BonusData.ITEMCATEGORY.ITEM:
			if (exec)
			{
				MonoSingleton<SceneManager>.instance.AddScene(SceneId.ItemDetail, new ItemDetail.BootParam((int)item.mid, false));
			}
			break;
		case BonusData.ITEMCATEGORY.CARD:
			// A CARD with type 1 opens the skill book detail by skillid, not the character detail.
			if (item.type == 1)
			{
				if (exec)
				{
					MonoSingleton<SceneManager>.instance.AddScene(SceneId.SkillBookDetail, new SkillBookDetail.Param(item.skillid, null, false, false));
				}
				break;
			}
			if (exec)
			{
				CharacterDetailData.BootParam bootParam = new CharacterDetailData.BootParam();
				bootParam.mid = item.mid;
				bootParam.isMaster = true;
				MonoSingleton<SceneManager>.instance.AddScene(SceneId.CharacterDetail, bootParam);
			}
			break;
		case BonusData.ITEMCATEGORY.EQUIPMENT:
			if (exec)
			{
				AcceDetail.BootParam acceBootParam = new AcceDetail.BootParam();
				acceBootParam.mid = item.mid;
				acceBootParam.isMaster = true;
				MonoSingleton<SceneManager>.instance.AddScene(SceneId.AcceDetail, acceBootParam);
			}
			break;
		case BonusData.ITEMCATEGORY.SKILL:
			if (exec)
			{
				MonoSingleton<SceneManager>.instance.AddScene(SceneId.SkillBookDetail, new SkillBookDetail.Param(item.skillid, null, false, false));
			}
			break;
		case BonusData.ITEMCATEGORY.CHATSTAMP:
			if (exec)
			{
				MonoSingleton<SceneManager>.instance.AddScene(SceneId.ChatStampDetail, new ChatStampDetail.BootParam(item.mid));
			}
			break;
		// An unlisted category returns false, which marks its icon as not interactable, and a tap
		// on it does nothing.
		default:
			result = false;
			break;
		}
		return result;
	}
}
