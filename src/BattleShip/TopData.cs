/*
 * Parses the top-screen response into the state that all battle ship views share: event state,
 * session deadline, the player's data and parties, navigator, top rankers and entry areas. Reload
 * refills the same object from a later response and queues the background bundle and character
 * icons on the given loader, so the loader has to run afterwards before those assets are used.
 * UserData turns the player part into party selector data that remembers the last used party, and
 * AreaData holds one selectable area.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;

namespace BattleShip
{
    internal class TopData
    {
        internal BattleShipState state;
        internal string bgAssetBundleName = string.Empty;
        /// <summary>
        /// An absolute UTC time computed on load from the server's remaining seconds, so views can
        /// count down from it each frame without further requests.
        /// </summary>
        internal DateTime timeLimit;
        internal UserData userData;
        internal int naviId;
        internal List<ColosseumData.NaviAction> naviActions = new List<ColosseumData.NaviAction>();
        internal List<BattleShipRankingPrefab.Data> rankingList = new List<BattleShipRankingPrefab.Data>();
        internal List<AreaData> areaList = new List<AreaData>();

        internal TopData(AssetBundleLoader loader, IDictionary<string, object> data)
        {
            Reload(loader, data);

        }

        internal void Reload(AssetBundleLoader loader, IDictionary<string, object> data)
        {
            object temp;

            // bgid and collabo default to 13 and 0 when missing. The bundle name derived from them
            // is kept so the background can be fetched from the loader once it has loaded.
            int bgId = 13;
            int collabo = 0;
            if (data.TryGetValue("bgid", out temp))
            {
                bgId = int.Parse(temp.ToString());
            }
            if (data.TryGetValue("collabo", out temp))
            {
                collabo = int.Parse(temp.ToString());
            }
            loader.Add(bgAssetBundleName = Commons.AssetBundleNameUtility.GetBackGroundTexture(bgId, collabo));

            // Missing keys leave earlier values in place, so on Reload the state, timeLimit,
            // userData and naviId keep what the earlier response gave unless the new one replaces
            // them.
            if (data.TryGetValue("state", out temp))
            {
                state = (BattleShipState)(int.Parse(temp.ToString()));
            }
            if (data.TryGetValue("remain", out temp))
            {
                timeLimit = DateTime.UtcNow.AddSeconds(int.Parse(temp.ToString()));
            }
            if (data.TryGetValue("userdata", out temp))
            {
                userData = new UserData(loader, temp as IDictionary<string, object>);
            }

            // naviActions and rankingList are cleared on every Reload, whether or not the new
            // response has these keys, unlike areaList.
            naviActions.Clear();
            if (data.TryGetValue("naviid", out temp))
            {
                naviId = int.Parse(temp.ToString());
            }

            if (data.TryGetValue("naviact", out temp))
            {
                naviActions.AddRange((temp as object[]).Select(
                    (act) => new ColosseumData.NaviAction(act as IDictionary<string, object>)));
            }
            rankingList.Clear();
            if (data.TryGetValue("rankers", out temp))
            {
                CharacterIconAsset iconAsset = new CharacterIconAsset(loader);

                rankingList.AddRange(
                    (temp as object[])
                    .Select((p) => new BattleShipRankingPrefab.Data(iconAsset, p as IDictionary<string, object>))
                    .OrderBy((ranker) => ranker.rank));
            }
            if (data.TryGetValue("area", out temp))
            {
                // areaList is cleared first, so each Reload replaces the areas with the new ones.
                areaList.Clear();
                areaList.AddRange((temp as object[]).Select((p) => new AreaData(p as IDictionary<string, object>)));
            }
        }
    }

    // MyScore
    internal class UserData
    {
        internal int remain;
        internal int rank;
        internal string score = string.Empty;
        internal string unit = string.Empty;
        internal int lastPartyIndex;

        internal Commons.PartySelector.Data partyData;
        internal UserData(AssetBundleLoader loader, IDictionary<string, object> data)
        {
            object temp;
            if (data.TryGetValue("remain", out temp))
            {
                remain = int.Parse(temp.ToString());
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
            // lastPartyIndex is the position of the party whose pid matches pid. Example: parties
            // with pids 10, 12 and 15 and a pid of 12 give 1. With no match it stays 0, and with
            // duplicate pids the last match wins.
            int pid = 0;
            if (data.TryGetValue("pid", out temp))
            {
                pid = int.Parse(temp.ToString());
            }

            List<ColosseumData.Party> partyList = new List<ColosseumData.Party>();
            if (data.TryGetValue("parties", out temp))
            {
                foreach (object p in temp as object[])
                {
                    // Each party gets its own CharacterIconAsset built on the same loader.
                    ColosseumData.Party party = new ColosseumData.Party(new CharacterIconAsset(loader), p as IDictionary<string, object>);
                    if (party.pid == pid)
                    {
                        lastPartyIndex = partyList.Count;
                    }
                    partyList.Add(party);
                }
            }
            partyData = ColosseumData.PartySelectorData.Create(partyList);
        }
    }

    internal class AreaData
    {
        internal int aid;
        internal string name = string.Empty;

        internal AreaData(IDictionary<string, object> data)
        {
            object temp;
            if (data.TryGetValue("aid", out temp))
            {
                aid = int.Parse(temp.ToString());
            }
            if (data.TryGetValue("name", out temp))
            {
                name = temp.ToString();
            }
        }
    }
}
