using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// One row of the gacha detail list: a rarity heading (a row without cards) or up to five prize
/// icons of one rarity.
/// </summary>
public class GachaDetailRareItem : MonoBehaviour
{
	[SerializeField]
	private GameObject rareHeader = null;
	[SerializeField]
	private UILabel rareLabel = null;
	[SerializeField]
	private List<GachaDetailIcon> icons = new List<GachaDetailIcon>();

	public Action<BonusData.Item> onTapCallback;
	public Action<BonusData.Item> onLongTapCallback;

	internal void Init(BonusData.Loaders loaders, GachaData.GachaDetailRare data)
	{
		bool isHeader = data.dataList.Count == 0;
		rareHeader.SetActive(isHeader);
		if (isHeader)
		{
			rareLabel.text = CommonAtlasSprite.CharRarityName(data.rare);
		}

		// Slots beyond the row's cards are hidden.
		for (int i = 0; i < icons.Count; i++)
		{
			GachaDetailIcon icon = icons[i];
			if (i < data.dataList.Count)
			{
				icon.Init(loaders, data.dataList[i]);
				icon.icon.onTapIcon = onTapCallback;
				icon.icon.onLongTapIcon = onLongTapCallback;
			}
			else
			{
				icon.data = null;
				icon.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Checks only the icons showing the same prize as the one chosen.
	/// </summary>
	public void ResetAllSelect(BonusData.Item selected)
	{
		foreach (GachaDetailIcon icon in icons)
		{
			if (icon.data != null)
			{
				icon.isSelected = (icon.data.category == selected.category && icon.data.mid == selected.mid);
			}
		}
	}
}
