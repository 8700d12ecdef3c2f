/*
 * Write-only properties fill one ranking entry's labels and character icon, and each label setter
 * except buttonTitle does nothing when its label is unassigned. The icon is initialised only once
 * both data and asset have been set, in either order, and again each time either one is set
 * afterwards. Awake builds the button caption from the TYPE value only when the label has no text
 * yet.
 */
using UnityEngine;

namespace Ranking
{
    public class TopItem : MonoBehaviour
    {
        /// <summary>
        /// Each value carries a LocalizeText key; Awake passes the value to EnumExtention.ToText
        /// for the caption.
        /// </summary>
        public enum TYPE
        {
            [LocalizeText("CMN_EMPTY")]
            NONE,
            [LocalizeText("CMN_COLOSSEUM")]
            COLOSSEUM,
            [LocalizeText("CMN_ROOKIE")]
            ROOKIE,
            [LocalizeText("CMN_RAID")]
            RAID,
            [LocalizeText("CMN_GUILD_S")]
            GUILD,
            [LocalizeText("CMN_POPULAR_CHARACTER")]
            FAVORITE
        }

        [SerializeField]
        public TYPE type;
        [SerializeField]
        private CharacterIconBase icon;
        [SerializeField]
        private UILabel buttonLabel;
        [SerializeField]
        private UILabel titleLabel;
        [SerializeField]
        private UILabel nameLabel;
        [SerializeField]
        private UILabel pointLabel;
        [SerializeField]
        private UILabel rankLabel;

        private CharacterIconBase.Data _data = null;
        private CharacterIconAsset _asset = null;

        // Use this for initialization
        private void Awake()
        {
            if (buttonLabel != null && string.IsNullOrEmpty(buttonLabel.text))
            {
                // For example, RAID gives its ToText result followed by the MYPG_RANKING text.
                buttonLabel.text = EnumExtention.ToText(type) + Localization.Get("MYPG_RANKING");
            }
        }

        private void IconInit()
        {
            // Either setter may run first; the icon waits until both fields are non-null.
            if(_data != null && _asset != null)
            {
                icon.Init(_data, _asset);
            }
        }

        public CharacterIconBase.Data data
        {
            set
            {
                _data = value;
                IconInit();
            }
        }

        public CharacterIconAsset asset
        {
            set
            {
                _asset = value;
                IconInit();
            }
        }

        public string Title
        {
            set
            {
                if (titleLabel != null)
                {
                    titleLabel.text = value;
                }
            }
        }

        public string Name
        {
            set
            {
                if (nameLabel != null)
                {
                    nameLabel.text = value;
                }
            }
        }

        public int Point
        {
            set
            {
                if (pointLabel != null)
                {
                    // For example, 1500 shows as "1500pt".
                    pointLabel.text = string.Format("{0}pt", value);
                }
            }
        }

        public int Rank
        {
            set
            {
                if (rankLabel != null)
                {
                    rankLabel.text = Localization.Format("RKG_NOW_RANK_FORMAT", value);
                }
            }
        }

        public string buttonTitle
        {
            set
            {
                // Unlike the other setters, this one has no null check, so buttonLabel must be
                // assigned.
                buttonLabel.text = value;
            }
        }
    }
}
