/*
 * Places each drawn card in a fixed icon slot and hides the unused slots.
 */
using System.Collections.Generic;
using UnityEngine;

public class GachaResultMulti : MonoBehaviour
{
	[SerializeField]
	private List<GachaCharIcon> charIcons = new List<GachaCharIcon>();

	public void Init(List<GachaCharIcon.Data> dataList, BonusData.Loaders loaders)
	{
		for (int i = 0; i < charIcons.Count; i++)
		{
			GachaCharIcon gachaCharIcon = charIcons[i];
			// For example, 10 slots and 3 cards fill slots 0–2 and hide slots 3–9.
			if (i < dataList.Count)
			{
				gachaCharIcon.gameObject.SetActive(true);
				gachaCharIcon.Init(dataList[i], loaders);
			}
			else
			{
				gachaCharIcon.gameObject.SetActive(false);
			}
		}
	}
}
