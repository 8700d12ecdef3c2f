/*
 * Drives the result screen's presentation in a fixed order. Init places the header and footer at
 * their start positions, raises the input mask and stores the battle direction and enemy data.
 * AddAssets queues the win or lose effect, the enemy leader icon, the navi assets and the
 * background on the shared loader. After loading, OnLoadAssets fills the labels and buttons and
 * plays the Spine intro. When the intro completes, the effect loops, the navi pops up, the header
 * and footer slide in, and OnAnimationFinished unlocks the buttons unless onFinishedHook takes
 * over.
 */
using System;
using System.Collections.Generic;
using Commons;
using ProtocolService;
using Spine;
using UnityEngine;

namespace BattleShip {
    /// <summary>
    /// Result main part view.
    /// </summary>
    class BattleShipResultMainView : MonoBehaviour {
        public delegate void OnDoneCallback();

        [Serializable]
        class ScoreLabels {
            [SerializeField]
            UILabel totalScoreLabel;
            [SerializeField]
            UILabel perfectWinLabel;
            [SerializeField]
            UILabel survivorLabel;
            [SerializeField]
            UILabel remainHpLabel;
            [SerializeField]
            UILabel progressTurnLabel;
            [SerializeField]
            UILabel currentScoreLabel;
            [SerializeField]
            UILabel currentRankLabel;

            [SerializeField]
            List<UILabel> unitLabels = new List<UILabel>();
            internal void Init(BattleShipResult.BootParam data) {
                this.unitLabels.ForEach((UILabel label) => {
                    // Every extra unit label shows the same unit string from the server.
                    label.text = data.scoreUnit;
                });

                // Appends the unit directly to the total. For example, totalScore "1200" with unit
                // "pt" shows "1200pt"; a null field formats as empty text.
                this.totalScoreLabel.text = String.Format("{0}{1}", data.totalScore, data.scoreUnit);

                // The breakdown values get a leading plus sign, so "300" shows as "+300".
                this.perfectWinLabel.text = String.Format("+{0}", data.resultScore);
                this.survivorLabel.text = String.Format("+{0}", data.liveScore);
                this.remainHpLabel.text = String.Format("+{0}", data.hpScore);
                this.progressTurnLabel.text = String.Format("+{0}", data.turnScore);
                this.currentScoreLabel.text = data.currentScore;
                this.currentRankLabel.text = data.currentRank.ToString();
            }
        }

        [SerializeField]
        TweenPosition header;
        [SerializeField]
        TweenPosition footer;
        [SerializeField]
        ColosseumNavi naviChar;
        [SerializeField]
        BattleLoader battleLoader;
        [SerializeField]
        UITexture bgTexture;
        [SerializeField]
        ColosseumEntryVSUser enemyInfo;
        [SerializeField]
        SpineUtility spineEffect;
        [SerializeField]
        GameObject uiMask;
        [SerializeField]
        ScoreLabels scoreLabels;
        [SerializeField]
        UILabel continueLabel;
        [SerializeField]
        Commons.LongTap doneButton;
        [SerializeField]
        Commons.LongTap continueButton;
        [SerializeField]
        UITable buttonTable;
        [SerializeField]
        UILabel battleRemainLabel;

        /// <summary>
        /// Raised by OnClickDone and OnClickContinue after the voice stops; BattleShipResult sets
        /// both in Awake.
        /// </summary>
        public OnDoneCallback onDone;
        public OnDoneCallback onContinue;
        /// <summary>
        /// When set, it replaces the default step that enables the buttons and removes the mask
        /// after the intro.
        /// </summary>
        public OnDoneCallback onFinishedHook;

        BattleData.BattleDirection direction;
        BattleData.UserInfo enemyData;

        string bgAssetName;

        AssetBundleLoader loader;
        CharacterIconAsset charAsset;

        public BattleShipResult.BootParam Init(BattleShipResult.BootParam param) {
            // These start positions are overwritten by the tweens in OnLoadAssets. The tween's
            // finished handler then pins them at y 568 and y 0.
            this.header.transform.localPosition = new Vector3(0f, 1188f);
            this.footer.transform.localPosition = new Vector3(0f, -620f);
            // Blocks input until OnAnimationFinished clears it.
            this.uiMask.SetActive(true);

            BattleShipResult.BootParam resultParam = null;
            // A null param leaves direction and enemyData unchanged and returns null.
            if (param != null) {
                resultParam = param;
                this.direction = resultParam.direction;
                this.enemyData = this.direction.enemyInfo;
            }

            return resultParam;
        }
        public void AddAssets(AssetBundleLoader loader, BattleShipResult.BootParam bootParam) {
            this.loader = loader;
            // Created once and reused on later calls, always wrapping the first loader passed in.
            if (this.charAsset == null) {
                this.charAsset = new CharacterIconAsset(loader);
            }

            // Must match the effect path chosen in OnLoadAssets, or SpineUtility.Load would not
            // find the bundle.
            loader.Add(bootParam.isWin ? "battle/result/win_2" : "battle/result/lose_2");

            // The enemy leader's icon is queued only when enemy data exists and its mid is
            // non-zero.
            if (this.enemyData != null && this.enemyData.leader_data.mid != 0L) {
                this.charAsset.AddLoadMasterId(this.enemyData.leader_data.mid);
            }

            this.naviChar.AddAssets(loader, bootParam.naviId, bootParam.naviActions);
            // The background bundle name depends on both the background id and the collaboration
            // id; OnLoadAssets reads "bg.png" from it.
            this.bgAssetName = AssetBundleNameUtility.GetBackGroundTexture(bootParam.bgid, bootParam.collaboId);
            loader.Add(this.bgAssetName);
        }

        public void OnLoadAssets(AssetBundleLoader loader, BattleShipResult.BootParam bootParam) {
            string effectAnimName;

            this.bgTexture.mainTexture = loader.LoadObject(this.bgAssetName, "bg.png") as Texture2D;
            this.continueLabel.text = Localization.Get("CLSM_RANDOM_MATCH");

            enemyInfo.Init(this.charAsset, this.enemyData);

            this.scoreLabels.Init(bootParam);

            // The continue button and the remaining-battles label appear only when remain is
            // positive. With remain 0, both are hidden.
            this.continueButton.gameObject.SetActive(bootParam.remain > 0);

            if (bootParam.remain > 0) {
                this.battleRemainLabel.text = Localization.Format("CMN_MORE_TIMES_FORMAT", bootParam.remain);
            } else {
                this.battleRemainLabel.gameObject.SetActive(false);
            }

            this.doneButton.gameObject.SetActive(true);
            // Re-lays out the button table after the visibility changes above.
            this.buttonTable.Reposition();

            string effectAssetPath;

            if (bootParam.isWin) {
                naviChar.LoadAssets(loader, "001");
                effectAssetPath = "battle/result/win_2";
                // Builds the animation base name from the result type in two-digit form. A numeric
                // type of 2 gives "win02", then "win02_in" and "win02_loop".
                effectAnimName  = string.Format("win{0:00}", bootParam.direction.resultType);
            } else {
                naviChar.LoadAssets(loader, "003");
                effectAssetPath = "battle/result/lose_2";
                effectAnimName  = "lose01";
            }

            SpineUtility.SpineAssetDirect direct = new SpineUtility.SpineAssetDirect(effectAssetPath);
            spineEffect.Create(SpineUtility.Load(direct, loader));
            // The intro plays once. Its Complete handler starts the loop, pops up the navi and
            // slides the header and footer in.
            TrackEntry trackEntry = spineEffect.SetAnimation(effectAnimName + "_in", false);
            // If no track entry is returned, no completion handler is attached, so nothing in this
            // class later enables the buttons or hides the mask.
            if (trackEntry != null) {
                trackEntry.Complete += (state, trackIndex, loopCount) => {
                    spineEffect.SetAnimation(effectAnimName + "_loop", true);
                    OnCharaPopup();

                    this.header.enabled = this.footer.enabled = true;
                    this.header.ResetToBeginning();
                    this.footer.ResetToBeginning();
                    this.header.PlayForward();
                    this.footer.PlayForward();
                    this.header.onFinished.Add(new EventDelegate(() => {
                        this.header.transform.localPosition = new Vector3(0f, 568f);
                        this.footer.transform.localPosition = new Vector3(0f, 0f);
                    }));
                };
            }

            // Disabled here, after the handler is attached, so the buttons stay locked until
            // OnAnimationFinished runs.
            doneButton.isEnabled = false;
            continueButton.isEnabled = false;
        }

        public void OnCharaPopup() {
            this.naviChar.gameObject.SetActive(true);
            this.naviChar.PlayPopup(() => {
                this.naviChar.PlayAction();
            });
            // Runs right after the navi popup starts, without waiting for it to finish.
            OnAnimationFinished();
        }

        public void OnAnimationFinished() {
            if (this.onFinishedHook != null) {
                this.onFinishedHook();
            } else {
                this.doneButton.isEnabled = true;
                this.continueButton.isEnabled = true;
                uiMask.SetActive(false);
            }
        }

        public void OnClickReplay(){
            // Replays the stored battle direction through the battle loader with fixed zero and
            // false arguments.
            this.battleLoader.BattleStart(
                this.direction,
                0f, 0f,
                false,
                false,
                false);
        }

        public void OnBattleFinished() {
        }

        public void OnClickDone() {
            // Stops any navi voice before handing control to the owner's callback.
            MonoSingleton<SoundManager>.instance.StopVoice();

            if (this.onDone != null) {
                this.onDone();
            }
        }
        public void OnClickContinue() {
            MonoSingleton<SoundManager>.instance.StopVoice();

            if (this.onContinue != null) {
                this.onContinue();
            }
        }
    }
}
