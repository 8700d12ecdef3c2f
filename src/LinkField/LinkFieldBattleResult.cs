/*
 * Shows the result of one link field battle. Init picks the win or lose result asset and builds
 * its spine from the loader. Show fills in the attacked grid number, the opponent's info and the
 * point labels, and starts the looping animation. Init must run before Show, which reads
 * resultData and battleData. Replay restarts the same battle through the main view's battle
 * loader; return hides the screen and reloads the main view.
 */
using UnityEngine;
using System;

namespace LinkField
{
    public class LinkFieldBattleResult : MonoBehaviour
    {
        [Serializable]
        class Points
        {
            [SerializeField]private UILabel battlePtLabel;
            [SerializeField]private UILabel winPtLabel;
            [SerializeField]private UILabel repelPtLabel;
            [SerializeField]private UILabel fieldPtLabel;
            [SerializeField]private UILabel totalGetPtLabel;
            [SerializeField]private UILabel myGuildTotalPtLabel;

            internal void Init(LinkFieldButtleResultData data)
            {
                // Point values are wrapped in NGUI colour tags so they show in yellow; the totals
                // use digit grouping, so 12345 becomes 12,345 in a culture that uses commas.
                this.battlePtLabel.text = string.Format("[ffff00]{0}[-]", data.battlePoint);
                this.winPtLabel.text = string.Format("[ffff00]{0}[-]", data.winPoint);
                this.repelPtLabel.text = string.Format("[ffff00]{0}[-]", data.repelPoint);
                this.fieldPtLabel.text = string.Format("[ffff00]{0}[-]", data.fieldPoint);
                this.totalGetPtLabel.text = data.totalGetPoint.ToString("#,0");
                this.myGuildTotalPtLabel.text = data.myGuildTotalPoint.ToString("#,0");
            }

        }

        [SerializeField]private LinkFieldMainView mainView;
        [SerializeField]private ColosseumEntryVSUser vsUserInfo;
        [SerializeField]private Points points;
        [SerializeField]private UILabel attackNumberLabel;
        [SerializeField]private SpineUtility spineEffect;

        private string assetName = string.Empty;
        private string effectAnimName = string.Empty;

        private AssetBundleLoader loader;
        private LinkFieldButtleResultData resultData;
        private BattleData.BattleDirection battleData;

        internal void Init(AssetBundleLoader loader, LinkFieldButtleResultData resultData, BattleData.BattleDirection battleData)
        {
            this.loader = loader;
            this.resultData = resultData;
            this.battleData = battleData;

            // Any non-zero result counts as a win, and the win animation name puts resultType in
            // two digits, so 3 gives win03. A loss always uses lose01.
            if (battleData.result != 0)
            {
                this.assetName = "battle/result/win_2";
                this.effectAnimName = string.Format("win{0:00}", battleData.resultType);
            }
            else
            {
                this.assetName = "battle/result/lose_2";
                this.effectAnimName = "lose01";
            }
            SpineUtility.SpineAssetDirect act = new SpineUtility.SpineAssetDirect(assetName, "skeleton");
            spineEffect.Create(SpineUtility.Load(act, loader), string.Empty, null);
        }

        internal void Show()
        {
            this.gameObject.SetActive(true);

            this.attackNumberLabel.text = resultData.selectedGridNo.ToString();

            this.vsUserInfo.Init(new CharacterIconAsset(this.loader), battleData.enemyInfo);

            this.points.Init(this.resultData);

            // Only the _loop variant of the chosen animation plays, and it repeats.
            this.spineEffect.SetAnimation(this.effectAnimName+"_loop", true);
        }

        internal void Hide()
        {
            this.gameObject.SetActive(false);
        }

        public void OnClickReplay()
        {
            //---------çƒóòâÊè„è¿ÇËèàóù&àÍêlèoåÇïsâ¬çHïv-----
            this.mainView.battleLoader.BattleStart(battleData);
            this.Hide();
        }

        public void OnClickReturn()
        {
            this.Hide();
            this.mainView.OnReload();
        }
    }

}
