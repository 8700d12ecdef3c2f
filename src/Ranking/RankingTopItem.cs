/*
 * Shows one ranking category's winner: the category's ribbon and title art, the winner's favorite
 * character icon, name, score, titles and guild. Init fills everything from a WinnerData. isEnable
 * ties the tap button's enabled state to whether the icon is visible. A tap reaches OnPressButton,
 * which hands this item to onTap if a handler is set.
 */
using UnityEngine;

namespace Ranking
{
    public class RankingTopItem : MonoBehaviour
    {
        public delegate void OnTapButton(RankingTopItem item);
        public OnTapButton onTap;

        [SerializeField]
        public RANKCATEGORY category;
        [SerializeField]
        public CharacterIconBase icon;
        [SerializeField]
        private UISprite flagSprite;
        [SerializeField]
        private UISprite titleSprite;
        [SerializeField]
        private UILabel titleLabel;
        [SerializeField]
        private UILabel nameLabel;
        [SerializeField]
        private Commons.UserTitlePrefab titlePrefab;
        [SerializeField]
        private UILabel pointLabel;
        [SerializeField]
        private UILabel guildLabel;
        [SerializeField]
        private Commons.LongTap button;

        public void Init(WinnerData data, CharacterIconAsset iconAsset)
        {
            category = data.category;
            // The category info supplies the ribbon and title sprite name parts and the title
            // label's bottom gradient colour.
            CategoryInfo categoryInfo = RankingUtil.GetCategoryInfo(category);
            if (flagSprite != null)
            {
                flagSprite.spriteName = string.Format("ranking_title_ribbon_{0}_s", categoryInfo.flagName);
            }
            if (titleSprite != null)
            {
                titleSprite.spriteName = string.Format("ranking_text_{0}", categoryInfo.titleName);
                // Resizes the sprite to the native size of the newly chosen art.
                titleSprite.MakePixelPerfect();
            }
            titleLabel.gradientBottom = categoryInfo.bottomColor;
            titleLabel.text = RankingUtil.ToEnumString(category, data.type);

            // The icon starts with no profile and no collider; it becomes tappable only when the
            // rank data carries a uid.
            icon.profile = CharacterIconBase.PROFILE.NONE;
            icon.enbableCollider = false;


            // Without rankdata, the name, point and guild labels keep their earlier text and
            // isEnable is not set, so the button and icon stay as they were.
            if (data.rankdata != null)
            {
                // A favorite mid of 0 leaves the icon uninitialised.
                if (data.rankdata.favorite.mid != 0)
                {
                    icon.Init(data.rankdata.favorite,iconAsset);
                    
                }

                // A null or empty name shows the no-aggregate text instead.
                nameLabel.text = string.IsNullOrEmpty(data.rankdata.uname) ? Localization.Get("RKG_RANKING_NO_AGGREGATE") : data.rankdata.uname;
                pointLabel.text = data.rankdata.score;

                // uid 0 leaves the icon without a profile link; otherwise the icon gets the TAP
                // profile, the uid as a string and its collider.
                if (data.rankdata.uid != 0)
                {
                    icon.profile = CharacterIconBase.PROFILE.TAP;
                    icon.userID = data.rankdata.uid.ToString();
                    icon.enbableCollider = true;
                }
                if (titlePrefab != null)
                {
                    titlePrefab.Init(data.rankdata.title1, data.rankdata.title2);
                }
                if (guildLabel != null)
                {
                    guildLabel.text = data.rankdata.gname;
                }
                isEnable = true;
            }
        }

        public bool isEnable
        {
            get
            {
                // With no button assigned, the item reports disabled even after isEnable was set
                // to true.
                return button != null ? button.isEnabled : false;
            }
            set
            {
                if (button != null)
                {
                    button.isEnabled = value;
                }
                // The icon is shown or hidden together with the button state, even when there is
                // no button.
                icon.gameObject.SetActive(value);
            }
        }

        public void OnPressButton()
        {
            if(onTap != null)
            {
                onTap(this);
            }
        }
    }
}
