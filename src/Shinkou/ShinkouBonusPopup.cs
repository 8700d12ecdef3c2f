/*
 * Shows what a Shinkou mission gives. With a bonus, it shows the bonus name, count, art and an
 * optional note; without one, it shows only the message. For item bonuses, Setup must run before
 * Show, because it queues the illustration bundle on the loader and keeps the asset name that Show
 * loads from. ITEM, GRAN and COIN show a texture, while the other categories, TITLE included, use
 * the multi-type icon.
 */
using UnityEngine;

namespace Shinkou
{
    public class ShinkouBonusPopup : MonoBehaviour
    {
        [SerializeField]
        private GameObject itemInfo;
        [SerializeField]
        private GameObject funcInfo;
        [SerializeField]
        private MultiTypeIcon presenticon;    
        [SerializeField]
        private UITexture itemTexture;
        [SerializeField]
        private UILabel itemName;
        [SerializeField]
        private UILabel funcMessage;
        [SerializeField]
        private UILabel sendPlaceDescLabel;

        /// <summary>
        /// Set by Setup only for ITEM, GRAN, COIN and TITLE bonuses; Show reads it only for the
        /// first three.
        /// </summary>
        private string assetName;

        public void Setup(AssetBundleLoader loader, ShinkouMissionData data)
        {
            // IndexOf returns -1 for categories outside these four, so those queue no
            // illustration.
            if (data.bonus != null && System.Array.IndexOf(new BonusData.ITEMCATEGORY[]
            {
                BonusData.ITEMCATEGORY.ITEM,
                BonusData.ITEMCATEGORY.GRAN,
                BonusData.ITEMCATEGORY.COIN,
                BonusData.ITEMCATEGORY.TITLE,
            }, data.bonus.category) != -1)
            {
                assetName = ItemIconAsset.GetItemIllustAssetName(data.bonus.category, data.bonus.type, (int)data.bonus.mid);
                loader.Add(assetName);
            }
        }

        public void Show(AssetBundleLoader loader, ShinkouMissionData data)
        {
            if (data.bonus != null)
            {
                itemInfo.gameObject.SetActive(true);
                funcInfo.gameObject.SetActive(false);

                // Fills the localized get-items format with the bonus name, its number and the
                // item unit text.
                itemName.text = Localization.Format("CMN_GET_ITEMS_FORMAT", data.bonus.name, data.bonus.num, Localization.Get("CMN_ITEM_UNIT"));

                bool isItem = System.Array.IndexOf(new BonusData.ITEMCATEGORY[]
                {
                    BonusData.ITEMCATEGORY.ITEM,
                    BonusData.ITEMCATEGORY.GRAN,
                    BonusData.ITEMCATEGORY.COIN,
                }, data.bonus.category) != -1;
               
                itemTexture.gameObject.SetActive(isItem);
                presenticon.gameObject.SetActive(!isItem);
                if (isItem)
                {
                    // The texture is the N.png entry of the bundle queued in Setup.
                    itemTexture.mainTexture = loader.LoadObject(assetName, "N.png") as Texture2D;
                }
                else
                {
                    presenticon.Init(new BonusData.Loaders(loader), data.bonus, false);
                }

                // The note label shows only when the mission has a message.
                if(string.IsNullOrEmpty(data.message))
                {
                    sendPlaceDescLabel.gameObject.SetActive(false);
                }
                else
                {
                    sendPlaceDescLabel.gameObject.SetActive(true);
                    sendPlaceDescLabel.text = Localization.Format("CMN_NOTE_FORMAT",data.message);
                }
            }
            else
            {
                // With no bonus, only the function message is shown.
                itemInfo.gameObject.SetActive(false);
                funcInfo.gameObject.SetActive(true);
                funcMessage.text = data.message;
            }
            gameObject.SetActive(true);
        }
        public void Hide()
        {
            gameObject.SetActive(false);
        }
    }
}
