/*
 * Runs the party confirmation step before a link field battle and plays the boss effect around it.
 * Init reads the last used party id and the party list, and queues party assets, the boss spine
 * and the sound effects on the shared loader. Show fills the screen and, on its first call, takes
 * the party assets and sound clips from the loader. Starting a battle hands the chosen party id
 * and PlayBossEffect to onExecuteBattle, which decides when to call PlayBossEffect. The effect
 * plays the boss animation, plays the sounds its events name, and then runs the action it was
 * given.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;

namespace LinkField
{
    public class LinkFieldBattleConfirm : MonoBehaviour
    {
        /// <summary>
        /// Receives the party id and a function that plays the boss effect and then runs the action
        /// passed to it.
        /// </summary>
        internal Action<int, Action<Action>> onExecuteBattle;
        [SerializeField]private LinkFieldBgSprites bgSprites;
        [SerializeField]private LinkFieldGridChildPrefab target;    //  ópà”Ç≥ÇÍÇƒÇ¢ÇÈÉäÉ\Å[ÉXÇÃprefabÇämî F
        [SerializeField]private Commons.PartySelector partySelector;    //  ópà”Ç≥ÇÍÇƒÇ¢ÇÈÉRÉÇÉìÇÃprefabÇämî F

        [SerializeField]private SpineUtility spineBossEffect;
        [SerializeField]private GameObject spineClickMask;

        private AssetBundleLoader loader;
        private Commons.PartySelector.Data psData;
        int lastusepid;
        private bool isLoadedAsset = false;
        /// <summary>
        /// Sound effect ids queued in Init and loaded in Show; the clips are stored by id in seList
        /// for the spine event handler.
        /// </summary>
        private string[] seNoArray = new string[] { "43", "130" };
        private Dictionary<string, AudioClip> seList = new Dictionary<string, AudioClip>();

        internal delegate void OnTapDelegate();

        void Awake()
        {
            spineBossEffect.gameObject.SetActive(true);
        }

        internal void Init(AssetBundleLoader loader, IDictionary<string, object> data)
        {
            this.loader = loader;

            object lastusepidObj;
            int lastIndex = 0;
            // lastIndex is the position of the party whose pid equals the last used pid, or 0 when
            // none match; with duplicate pids the last match wins.
            if(data.TryGetValue("pid", out lastusepidObj))lastusepid = int.Parse(lastusepidObj.ToString());
            List<ColosseumData.Party> parties = new List<ColosseumData.Party>();
            if (data.TryGetValue("parties", out lastusepidObj))
            {
                foreach (object obj in lastusepidObj as object[])
                {
                    ColosseumData.Party party = new ColosseumData.Party(new CharacterIconAsset(loader), obj as IDictionary<string, object>);
                    if(party.pid == lastusepid)
                        lastIndex = parties.Count;
                    parties.Add(party);
                }
            }
            this.psData = ColosseumData.PartySelectorData.Create(parties);

            this.partySelector.activeOnly = true;

            this.partySelector.AddAssets(this.loader, this.psData, lastIndex);

            //----------------------ÇªÇÃëºèàóù------------

            this.loader.Add("linkfield/spine/boss");
            foreach (var tmpSeNo in this.seNoArray)
            {
                this.loader.Add(string.Format("se/{0}", tmpSeNo));
            }
        }

        internal void Show(LinkFieldData data, LinkFieldGridChildPrefab gridItem)
        {
            // When bonusSparkData exists, the screen is not shown: the battle starts at once with
            // the last used party, and the click mask is left on for the effect.
            if (data.status.bonusSparkData != null)
            {   //  É{ÉXçêí≤êÆ
                this.gameObject.SetActive(false);
                this.spineClickMask.SetActive(true);

                if (this.onExecuteBattle != null)
                {
                    this.onExecuteBattle(this.lastusepid, PlayBossEffect);
                }
                return;
            }

            this.gameObject.SetActive(true);

            bgSprites.Reload(this.loader, data);

            target.Init(gridItem.no, this.loader, gridItem.data, null, null);

            // Party assets and sound clips are taken from the loader only on the first Show; later
            // calls reuse them.
            if (!isLoadedAsset)
            {
                this.partySelector.OnLoadAssets(this.loader, this.psData);

                //--------------á@spine------------------
                foreach (var tmpSeNo in this.seNoArray)
                {
                    this.seList[tmpSeNo] = this.loader.LoadObject(string.Format("se/{0}", tmpSeNo), tmpSeNo) as AudioClip;
                }
                //--------------------------------

                isLoadedAsset = true;
            }

            // A normal Show hides the boss effect and the click mask so the player can pick a
            // party.
            this.spineBossEffect.gameObject.SetActive(false);
            this.spineClickMask.SetActive(false);
        }

        internal void Hide()
        {
            this.gameObject.SetActive(false);
        }


        public void OnClickDone()
        {
            spineClickMask.SetActive(true);
            if (this.onExecuteBattle != null)
            {
                // The pid is stored so that a later Show with bonusSparkData starts with the same
                // party.
                this.lastusepid = this.partySelector.GetCurrentPartyData().pid;
                this.onExecuteBattle(this.lastusepid, PlayBossEffect);
            }
        }

        public void OnTapReturnButton()
        {
            this.Hide();
        }

        private void PlayBossEffect(Action spineFinishCallback)
        {
            //-------Bossççêí≤êÆspine------------
            spineBossEffect.gameObject.SetActive(true);
            spineBossEffect.Create(SpineUtility.Load(new SpineUtility.SpineAssetDirect("linkfield/spine/boss", "motion"), this.loader), string.Empty, null);
            Spine.TrackEntry entry = spineBossEffect.SetAnimation("linkfboss", false);
            // A null track entry means no animation was set; the effect and mask are hidden and
            // the callback still runs at once.
            if (entry != null)
            {
                entry.Event += (state, trackIndex, e) =>
                {   //  SE
                    // An event whose text contains se_ plays the id after it; for example,
                    // "play_se_43" plays "43". A preloaded clip is used when seList holds that id;
                    // otherwise the id is passed to SoundManager as a string.
                    if (e.ToString().IndexOf("se_") != -1)
                    {
                        var _se = e.ToString().Substring(e.ToString().IndexOf("se_") + "se_".Length);
                        if (this.seList.ContainsKey(_se))
                        {
                            MonoSingleton<SoundManager>.instance.PlaySE(this.seList[_se]);
                        }else{
                            MonoSingleton<SoundManager>.instance.PlaySE(_se);
                        }
                    }
                };
                entry.Complete += (state, trackIndex, loopCount) =>
                {
                    spineBossEffect.gameObject.SetActive(false);
                    spineClickMask.SetActive(false);

                    if (spineFinishCallback != null)
                    {   //  çêí≤êÆÇÃ spine_end Ç≈çsÇ§èàóù 
                        spineFinishCallback();
                    }
                };
            }
            else
            {
                spineBossEffect.gameObject.SetActive(false);
                spineClickMask.SetActive(false);

                if (spineFinishCallback != null)
                {
                    spineFinishCallback();
                }
                
            }
        }
    }

}
