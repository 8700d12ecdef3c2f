/*
 * Fills one gift row with the bonus item's icon, its name and its count as text.
 */
using UnityEngine;

public class GuildGiftListItem : MonoBehaviour
{
	[SerializeField]
	private MultiTypeIcon giftIcon;

	[SerializeField]
	private UILabel giftName;

	[SerializeField]
	private UILabel giftNum;

	public void Init(BonusData.Loaders loaders, BonusData.Item data)
	{
		giftIcon.Init(loaders, data, false);
		giftName.text = data.name;
		giftNum.text = data.num.ToString();
	}
}
