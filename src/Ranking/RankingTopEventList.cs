/*
 * Fills a fixed set of event ranking rows from RankingData: personal entries first, then guild
 * entries, each group labelled by one of two headers. Rows beyond the data are hidden. Tapping a
 * shown row opens the common ranking scene for that row's type and sub_type. The first header goes
 * to whichever group shows rows first, so with no personal rows the guild group takes it; the
 * second header is used only when both groups show. The work is done once, and the inited flag
 * makes later calls only activate the object.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

namespace Ranking
{
    public class RankingTopEventList : MonoBehaviour
    {
        [SerializeField]
        private UITable table;
        [SerializeField]
        private List<EventRankItem> personalList = new List<EventRankItem>();
        [SerializeField]
        private List<EventRankItem> guildList = new List<EventRankItem>();
        [SerializeField]
        private RankingTopEventHeader firstHeader;
        [SerializeField]
        private RankingTopEventHeader secondHeader;
        
        /// <summary>
        /// Set at the end of the first Init; later calls return right after activating the object,
        /// so rows and headers keep the data from the first call.
        /// </summary>
        private bool inited = false;


        public void Init(AssetBundleLoader loader, ImageLoader imageLoader,  RankingData data)
        {
            gameObject.SetActive(true);

            if (inited)
            {
                return;
            }
            // Both headers start hidden; the second keeps its bar sprite on while the first has it
            // off.
            firstHeader.root.SetActive(false);
            firstHeader.barSprite.SetActive(false);
            secondHeader.root.SetActive(false);
            secondHeader.barSprite.SetActive(true);

            // Row i takes eventList[i]; for example, 5 rows and 3 entries show rows 0 to 2 and
            // hide rows 3 and 4.
            for (int i = 0; i < personalList.Count; i++)
            {
                if (i < data.eventList.Count)
                {
                    personalList[i].loader = loader;
                    personalList[i].imageLoader = imageLoader;
                    personalList[i].data = data.eventList [i];
                    personalList [i].gameObject.SetActive (true);
                    // The handler reads item.data when the tap happens, so it opens the ranking
                    // for whatever data the row holds at that moment.
                    personalList[i].onTap = (item) =>
                    {
                        MonoSingleton<SceneManager>.instance.AddScene(SceneId.RankingCommon, new CommonRanking.Param(AddSceneParam.EVENT_PERSONAL, item.data.type, item.data.sub_type, null));
                    };
                }
                else
                {
                    personalList[i].gameObject.SetActive(false);
                }
            }
            if (personalList.Any(i => { return i.gameObject.activeSelf; }))
            {
                firstHeader.root.SetActive(true);
                firstHeader.title.text = Localization.Get("RKG_PERSON_RANKING");
            }

            for (int i = 0; i < guildList.Count; i++)
            {
                if (i < data.eventGuildList.Count)
                {
                    guildList[i].loader = loader;
                    guildList[i].imageLoader = imageLoader;
                    guildList[i].data = data.eventGuildList[i];
                    guildList[i].gameObject.SetActive(true);
                    guildList[i].onTap = (item) =>
                    {
                        MonoSingleton<SceneManager>.instance.AddScene(SceneId.RankingCommon, new CommonRanking.Param(AddSceneParam.EVENT_GUILD, item.data.type, item.data.sub_type, null));
                    };
                }
                else
                {
                    guildList[i].gameObject.SetActive(false);
                }
            }

            if (guildList.Any(i => { return i.gameObject.activeSelf; }))
            {
                // If the personal header is already shown, the guild group takes the second
                // header; otherwise it takes the first.
                RankingTopEventHeader header = firstHeader;
                if (firstHeader.root.activeSelf)
                {
                    header = secondHeader;
                }

                header.root.SetActive(true);
                header.title.text = Localization.Get("RKG_GUILD_RANKING");
            }

            // The first header is shown whenever either group has a visible row, so it is hidden
            // here only when both lists produced nothing, and then the whole list is turned off.
            if (firstHeader.root.activeSelf)
            {
                table.Reposition();
            }
            else
            {
                gameObject.SetActive(false);
            }
            inited = true;
        }
        [System.Serializable]
        private class RankingTopEventHeader
        {
            public GameObject root;
            public GameObject barSprite;
            public UILabel title;
        }
    }
}
