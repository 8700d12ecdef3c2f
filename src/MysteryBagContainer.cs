/*
 * Lays out one bag entry inside MysteryBag's table. It sets the bag's icon and shows either the
 * info text or a grid of MysteryBagItem rows. It then sizes its widget to that content, masks the
 * entry when its limit is used up, and writes the title with the remaining count.
 */
using UnityEngine;

using static MysteryBag;

public class MysteryBagContainer : MonoBehaviour
{
    [SerializeField] private UIGrid grid = default;
    [SerializeField] private UILabel infoText = default;
    [SerializeField] private UIWidget container = default;
    [SerializeField] private GameObject itemPrefab = default;
    [SerializeField] private UILabel titleLabel = default;
    [SerializeField] private ItemIcon itemIcon = default;
    [SerializeField] private GameObject maskPanel = default;
    [SerializeField] private UISprite maskSprite = default;

    public void Init(BonusData.Loaders loaders, BagInfo bagInfo)
    {
        itemIcon.Init(loaders.itemAsset, BonusData.ITEMCATEGORY.ITEM, 0, (int)bagInfo.mid);

        // Height is the content's depth below the container's origin plus 20. For example, a label
        // at y -40 with height 60 gives 40 + 60 + 20 = 120.
        int height = 0;

        if (!string.IsNullOrEmpty(bagInfo.info))
        {
            grid.gameObject.SetActive(false);
            infoText.gameObject.SetActive(true);
            infoText.text = bagInfo.info;
            height = (int)(-infoText.transform.localPosition.y + infoText.height + 20f);
        }
        else
        {
            grid.gameObject.SetActive(true);
            infoText.gameObject.SetActive(false);
            foreach (var item in bagInfo.items)
            {
                var itemContainer = NGUITools.AddChild(grid.gameObject, itemPrefab).GetComponent<MysteryBagItem>();
                itemContainer.Init(loaders, item);
            }
            grid.Reposition();
            // Each grid child adds one cellHeight. For example, a grid at y -50 holding 4 rows of
            // cellHeight 100 gives 50 + 400 + 20 = 470.
            height = (int)(-grid.transform.localPosition.y + grid.transform.childCount * grid.cellHeight + 20f);
        }

        container.height = height;

        // Masked only for limited bags with nothing left; the mask matches the computed height.
        if (bagInfo.max > 0 && bagInfo.num <= 0)
        {
            maskPanel.gameObject.SetActive(true);
            maskSprite.height = height;
        }
        else { maskPanel.gameObject.SetActive(false); }

        // For example, title "Box" with num 2 and max 5 reads "Box (2/5)"; with max 0 only the
        // title shows.
        if (bagInfo.max > 0) { titleLabel.text = string.Format("{0} ({1}/{2})", bagInfo.title, bagInfo.num, bagInfo.max); }
        else { titleLabel.text = bagInfo.title; }
    }
}
