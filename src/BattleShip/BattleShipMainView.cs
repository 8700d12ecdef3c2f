/*
 * Shows the player's standing on the main screen. Init takes the shared loader and TopData, queues
 * navigator assets, and fills the remaining-battle, rank and score labels. The first Show loads
 * the navigator and builds one row per top ranker; tapping a row opens that player's profile.
 */
using UnityEngine;

namespace BattleShip
{
    class BattleShipMainView : MonoBehaviour
    {
        [SerializeField]
        private UIGrid topRankerGrid;

        [SerializeField]
        private GameObject prefab;

        [SerializeField]
        private UILabel battleRemainLabel;

        [SerializeField]
        private GameObject battleButtonMask;

        [SerializeField]
        private ColosseumNavi naviChar = null;

        [SerializeField]
        private UILabel myRankLabel;

        [SerializeField]
        private UILabel myScoreLabel;

        [SerializeField]
        private UILabel scoreUnitLabel;

        AssetBundleLoader loader;
        CharacterIconAsset iconAsset;
        TopData data;
        bool isInited;
        /// <summary>
        /// Reads userData, so it is called only once the player has entered. iconAsset is created
        /// on the first call and reused after that.
        /// </summary>
        internal void Init(AssetBundleLoader loader, TopData data)
        {
            this.loader = loader;
            this.data = data;

            if (iconAsset == null)
            {
                iconAsset = new CharacterIconAsset(loader);
            }

            naviChar.AddAssets(loader, data.naviId, data.naviActions);

            // The count is shown and the battle button unmasked only when battles remain during
            // the session; for example, remain 0 or an entry-only state masks the button.
            if (0 < data.userData.remain && data.state == BattleShipState.IN_SESSION)
            {
                this.battleRemainLabel.text = Localization.Format("CMN_MORE_TIMES_FORMAT", data.userData.remain);

                this.battleButtonMask.SetActive(false);
            }
            else
            {
                this.battleRemainLabel.gameObject.SetActive(false);
                this.battleButtonMask.SetActive(true);
            }

            this.myRankLabel.text = data.userData.rank.ToString();
            this.myScoreLabel.text = data.userData.score;
            this.scoreUnitLabel.text = data.userData.unit;
        }

        internal void Show()
        {
            gameObject.SetActive(true);

            // Rows are built only on the first Show, so returning from the party view does not add
            // duplicate rows.
            if (!isInited)
            {
                // Navi
                naviChar.LoadAssets(loader, "001");

                foreach (BattleShipRankingPrefab.Data ranker in this.data.rankingList)
                {
                    GameObject ins = NGUITools.AddChild(topRankerGrid.gameObject, prefab);
                    ins.GetComponent<BattleShipRankingPrefab>().Init(
                        this.iconAsset,
                        ranker,
                        (uid) =>
                        {
                            SceneManager.instance.AddScene(SceneId.CharacterProfile, uid);
                        });
                }

                this.topRankerGrid.Reposition();

                isInited = true;
            }
        }

        internal void Hide()
        {
            gameObject.SetActive(false);
        }
    }
}
