/*
 * Fills one bag-content row: an icon that shows details on tap, and a localized name-and-count
 * label.
 */
using UnityEngine;

public class MysteryBagItem : MonoBehaviour
{
    [SerializeField] private MultiTypeIcon itemIcon = default;
    [SerializeField] private UILabel itemLabel = default;

    public void Init(BonusData.Loaders loaders, MysteryBag.BagItem item)
    {
        itemIcon.Init(loaders, item, false);
        itemIcon.AddOnTapToShowDetail(false);
        itemLabel.text = Localization.Format("CMN_ITEMS_UNIT_FORMAT", item.name, item.num);
    }
}
