/*
 * Renders one ranking row. Data parses a ranker entry from a server dictionary and queues its
 * character icon on the given icon asset. Init copies those values into the row's badge, icon,
 * title, name, guild and score widgets. Tapping the row hands the ranker's uid to the optional
 * callback, which both views use to open a profile.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

namespace BattleShip
{
    internal class BattleShipRankingPrefab : MonoBehaviour
    {
        [SerializeField]
        private UISprite rankSprite;
        [SerializeField]
        private UILabel rankLabel;
        [SerializeField]
        private CharacterIconBase userIcon;
        [SerializeField]
        private Commons.UserTitlePrefab titlePrefab;
        [SerializeField]
        private UILabel userNameLabel;
        [SerializeField]
        private UILabel guildNameLabel;
        [SerializeField]
        private UILabel scoreLabel;
        [SerializeField]
        private UILabel scoreUnitLabel;

        Data ranker;
        Action<string> onTapCallback;

        internal class Data
        {
            internal string uid;
            internal string name;
            internal int title1;
            internal int title2;
            internal string guildName;
            internal CharacterIconBase.Data iconData;
            internal int rank;
            internal string score;
            internal string unit;

            /// <summary>
            /// Each key is optional, and a missing one leaves its field at the default (null or 0).
            /// Numeric values go through int.Parse on their string form, so a non-numeric value
            /// throws a FormatException.
            /// </summary>
            internal Data(CharacterIconAsset iconAsset, IDictionary<string, object> data)
            {
                object temp;
                if (data.TryGetValue("uid", out temp))
                {
                    uid = temp.ToString();
                }
                if (data.TryGetValue("name", out temp))
                {
                    name = temp.ToString();
                }
                if (data.TryGetValue("title1", out temp))
                {
                    title1 = int.Parse(temp.ToString());
                }
                if (data.TryGetValue("title2", out temp))
                {
                    title2 = int.Parse(temp.ToString());
                }
                if (data.TryGetValue("gname", out temp))
                {
                    guildName = temp.ToString();
                }
                // The icon data exists only when mid is present. Rarity and awake are read only in
                // that case, and the master id is queued on iconAsset for loading.
                if (data.TryGetValue("mid", out temp))
                {
                    iconData = new CharacterIconBase.Data(long.Parse(temp.ToString()));
                    if (data.TryGetValue("rarity", out temp))
                    {
                        iconData.rare = int.Parse(temp.ToString());
                    }
                    if (data.TryGetValue("awake", out temp))
                    {
                        iconData.awake = int.Parse(temp.ToString());
                    }
                    iconAsset.AddLoadMasterId(iconData.mid);
                }
                if (data.TryGetValue("rank", out temp))
                {
                    rank = int.Parse(temp.ToString());
                }
                if (data.TryGetValue("score", out temp))
                {
                    score = temp.ToString();
                }
                if (data.TryGetValue("unit", out temp))
                {
                    unit = temp.ToString();
                }
            }
        }

        internal void Init(CharacterIconAsset iconAsset, Data ranker, Action<string> onTapCallback = null)
        {
            this.ranker = ranker;
            this.onTapCallback = onTapCallback;

            // The number label is shown only for ranks above 3, since ranks 1 to 3 have their own
            // badge sprite. Example: rank 2 gets ranking_batch_b and no number, while rank 7 gets
            // ranking_batch_d with the label 7. A rank of 0 from a missing key also falls to the
            // default badge, but its label stays hidden.
            rankLabel.gameObject.SetActive(3 < ranker.rank);

            switch (ranker.rank)
            {
                case 1:
                    rankSprite.spriteName = "ranking_batch_a";
                    break;
                case 2:
                    rankSprite.spriteName = "ranking_batch_b";
                    break;
                case 3:
                    rankSprite.spriteName = "ranking_batch_c";
                    break;
                default:
                    rankSprite.spriteName = "ranking_batch_d";
                    rankLabel.text = ranker.rank.ToString();
                    break;
            }
            userIcon.Init(ranker.iconData, iconAsset);
            titlePrefab.Init(ranker.title1, ranker.title2);
            userNameLabel.text = ranker.name;
            guildNameLabel.text = ranker.guildName;
            scoreLabel.text = ranker.score;
            scoreUnitLabel.text = ranker.unit;
        }

        public void OnTapThis()
        {

            // Without a callback, a tap does nothing.
            if (onTapCallback != null)
            {
                onTapCallback(ranker.uid);
            }
        }
    }
}
