/*
 * Shows only the first drawn card; an empty list leaves the icon as it was.
 */
using System.Collections.Generic;
using UnityEngine;

public class GachaResultSingle : MonoBehaviour
{
	[SerializeField]
	private GachaCharIcon charIcon;

	public void Init(List<GachaCharIcon.Data> dataList, BonusData.Loaders loaders)
	{
		if (dataList.Count >= 1)
		{
			charIcon.Init(dataList[0], loaders);
		}
	}
}
