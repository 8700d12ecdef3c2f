/*
 * Fills the next-reward panel for the colosseum. With no reward data it shows the congratulation
 * panel instead. Otherwise it shows the reward icon and a name and count whose format depends on
 * the item category.
 */
using UnityEngine;

using Commons;

public class ColosseumItemInfo : MonoBehaviour
{
    [SerializeField]
    private GameObject nextReward;

    [SerializeField]
    private UILabel rewardNameLabel;

    [SerializeField]
    private UILabel rewardNumLabel;

    [SerializeField]
    private MultiTypeIcon rewardIcon;

    [SerializeField]
    private GameObject congratulation;

    public void Init(BonusData.Loaders loaders, BonusData.Item data)
    {
		// Null data means there is no next reward, so only the congratulation panel is shown.
		if (data == null)
		{
			nextReward.SetActive(false);
            congratulation.SetActive(true);
		}
		else
		{
            nextReward.SetActive(true);
            congratulation.SetActive(false);

            rewardIcon.Init(loaders, data, false);
            rewardIcon.AddOnTapToShowDetail(false);

            if (data.category == BonusData.ITEMCATEGORY.GRAN)
            {
                // GRAN puts the amount into the name text, so the count label is left empty.
                rewardNameLabel.text = Localization.Format("CMN_GRAN_UNIT_FORMAT", data.num.ToString());
                rewardNumLabel.text = string.Empty;
            }
            else if (data.category == BonusData.ITEMCATEGORY.TITLE)
            {
                rewardNameLabel.text = data.name;
                rewardNumLabel.text = string.Empty;
			}
			else
			{
				// Any category other than GRAN and TITLE shows "x" with the amount and a unit: the
				// card unit for CARD and SKILL, the item unit for everything else, so 3 of an item
				// reads "x3" plus the item unit.
				var unit = Localization.Get("CMN_ITEM_UNIT");
				switch(data.category)
				{
				case BonusData.ITEMCATEGORY.CARD:
				case BonusData.ITEMCATEGORY.SKILL:
					unit = Localization.Get("CMN_CARD_UNIT");
					break;
				default:
					unit = Localization.Get("CMN_ITEM_UNIT");
					break;
				}

                rewardNameLabel.text = data.name;
                rewardNumLabel.text = string.Format("x{0}{1}", data.num.ToString(), unit);
            }
        }
    }
}
