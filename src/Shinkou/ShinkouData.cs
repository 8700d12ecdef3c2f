/*
 * Turns server reply dictionaries for the Shinkou screens into plain objects. Each constructor
 * returns early on a null dictionary, leaving defaults, and reads only the keys that are present.
 * Numbers are parsed with int.Parse or long.Parse on ToString, so a non-numeric value throws.
 * MikoInfo and PresentDetailInfo also look up the character master through DataManager for names
 * and rarity, and list keys build nested MikoInfo, MissionInfo, PresentInfo and NaviAction
 * objects.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Shinkou
{
    /// <summary>
    /// One character as sent by the server, with its unlock state, missions, master texts and the
    /// navigation actions that SelectChara plays.
    /// </summary>
    public class MikoInfo : CharacterIconBase.Data
    {
        public int rate;
        public int rank;
        /// <summary>
        /// Non-zero means released; SelectChara treats 0 as locked.
        /// </summary>
        public int release_flg;
        public string byword = string.Empty;
        public string name = string.Empty;
        public string info = string.Empty;
        public string condition = string.Empty;
        public List<MissionInfo> mission_list = new List<MissionInfo>();
        /// <summary>
        /// True only when a heartact entry was read; SelectChara clears it after playing the heart
        /// action.
        /// </summary>
        public bool isHeartAction;
        public bool selected;

        public MasterData.MikoProfile profile;
        public List<ColosseumData.NaviAction> naviActions = new List<ColosseumData.NaviAction>();
        public ColosseumData.NaviAction selAction;
        public ColosseumData.NaviAction profAction;
        public ColosseumData.NaviAction heartAction;

        public MikoInfo(IDictionary<string, object> data)
        {
            if (data == null)
            {
                return;
            }

            // -1 stays when the reply has no awake key; a null dictionary returns before this line
            // and leaves awake at its default.
            awake = -1;
            object obj;
            if (data.TryGetValue("mid", out obj))
            {
                mid = int.Parse(obj.ToString());
            }
            if (data.TryGetValue("attr", out obj))
            {
                attr = int.Parse(obj.ToString());
            }
            if (data.TryGetValue("rate", out obj))
            {
                rate = int.Parse(obj.ToString());
            }
            if (data.TryGetValue("rank", out obj))
            {
                rank = int.Parse(obj.ToString());
            }
            if (data.TryGetValue("awake", out obj))
            {
                awake = int.Parse(obj.ToString());
            }
            if (data.TryGetValue("release_flg", out obj))
            {
                release_flg = int.Parse(obj.ToString());
            }
            if (data.TryGetValue("condition", out obj))
            {
                condition = obj.ToString();
            }
            if (data.TryGetValue("mission_list", out obj))
            {
                // List values are read as object[]. Each element is cast to a dictionary, and an
                // element that is not a dictionary becomes a MissionInfo built from null, which
                // keeps its defaults.
                object[] objects = obj as object[];
                for (int i = 0; i < objects.Length; i++)
                {
                    mission_list.Add(new MissionInfo(objects[i] as IDictionary<string, object>));
                }
            }
            // Master texts replace the empty defaults only when the master has this mid; a missing
            // mid key leaves mid at its default for the lookup.
            MasterData.Character mst = MonoSingleton<DataManager>.instance.GetCharacter(mid);
            if (mst != null)
            {
                byword = mst.byword;
                name = mst.name;
                info = mst.info;
                rare = mst.rare;
            }
            // The profile is fetched from the miko master whether or not the character master was
            // found.
            profile = MonoSingleton<DataManager>.instance.GetMikoMaster((int)mid);

            if (data.TryGetValue("naviact", out obj))
            {
                object[] objects = obj as object[];
                for (int i = 0; i < objects.Length; i++)
                {
                    naviActions.Add(new ColosseumData.NaviAction(objects[i] as IDictionary<string, object>));
                }
            }
            if (data.TryGetValue("selact", out obj))
            {
                selAction = new ColosseumData.NaviAction(obj as IDictionary<string, object>);
            }
            if (data.TryGetValue("profact", out obj))
            {
                profAction = new ColosseumData.NaviAction(obj as IDictionary<string, object>);
            }
            if (data.TryGetValue("heartact", out obj))
            {
                // Reading heartact also sets isHeartAction, so the heart action can play once.
                heartAction = new ColosseumData.NaviAction(obj as IDictionary<string, object>);
                isHeartAction = true;
            }
        }
    }

    /// <summary>
    /// A bonus item with an extra sndtime text and disable flag; the base constructor reads the
    /// shared bonus fields first.
    /// </summary>
    public class BonusInfo : BonusData.Item
    {
        public string sndtime = string.Empty;
        public int disable;

        public BonusInfo(BonusData.Loaders loaders, IDictionary<string, object> data) :
            base(loaders, data)
        {
            if (data == null)
            {
                return;
            }

            object obj;
            if (data.TryGetValue("sndtime", out obj))
            {
                sndtime = obj.ToString();
            }
            if (data.TryGetValue("disable", out obj))
            {
                disable = int.Parse(obj.ToString());
            }
        }
    }

    /// <summary>
    /// One present: its id, the character it relates to and its bonus.
    /// </summary>
    public class PresentInfo
    {
        public long id;
        public MikoInfo miko;
        public BonusInfo bonus;

        public PresentInfo(BonusData.Loaders loaders, IDictionary<string, object> data)
        {
            if (data == null)
            {
                return;
            }

            object obj;
            if (data.TryGetValue("id", out obj))
            {
                id = long.Parse(obj.ToString());
            }
            if (data.TryGetValue("miko", out obj))
            {
                miko = new MikoInfo(obj as IDictionary<string, object>);
            }
            if (data.TryGetValue("bonus", out obj))
            {
                bonus = new BonusInfo(loaders, obj as IDictionary<string, object>);
            }
        }
    }

    /// <summary>
    /// One mission entry; rate, no and get_flg are parsed as numbers, and the rest is kept as text.
    /// </summary>
    public class MissionInfo
    {
        public int rate;
        public string condition = string.Empty;
        public string progress = string.Empty;
        public string bonus = string.Empty;
        public int no;
        public int get_flg;
        public string typeName = string.Empty;
        public bool enable_max;

        public MissionInfo(IDictionary<string, object> data)
        {
            if (data == null)
            {
                return;
            }

            object obj;
            if (data.TryGetValue("rate", out obj))
            {
                rate = int.Parse(obj.ToString());
            }
            if (data.TryGetValue("condition", out obj))
            {
                condition = obj.ToString();
            }
            if (data.TryGetValue("progress", out obj))
            {
                progress = obj.ToString();
            }
            if (data.TryGetValue("bonus", out obj))
            {
                bonus = obj.ToString();
            }
            if (data.TryGetValue("no", out obj))
            {
                no = int.Parse(obj.ToString());
            }
            if (data.TryGetValue("get_flg", out obj))
            {
                get_flg = int.Parse(obj.ToString());
            }
            if (data.TryGetValue("typename", out obj))
            {
                typeName = obj.ToString();
            }
            if (data.TryGetValue("enable_max", out obj))
            {
                // Only the exact string "1" counts as true; for example, "0" or "true" gives
                // false.
                this.enable_max = (obj.ToString() == "1");
            }
        }
    }

    public class ShinkouPresentData
    {
        public List<PresentInfo> presents = new List<PresentInfo>();

        public ShinkouPresentData(BonusData.Loaders loaders, IDictionary<string, object> data)
        {
            if (data == null)
            {
                return;
            }

            object obj;
            if (data.TryGetValue("presents", out obj))
            {
                object[] objects = obj as object[];
                for (int i = 0; i < objects.Length; i++)
                {
                    presents.Add(new PresentInfo(loaders, objects[i] as IDictionary<string, object>));
                }
            }
        }
    }

    /// <summary>
    /// Reads only the mid selected after a change, from select_mid.
    /// </summary>
    public class ShinkouNaviChangeData
    {
        public ShinkouNaviChangeData(IDictionary<string, object> data)
        {
            if (data == null)
            {
                return;
            }

            object obj;
            if (data.TryGetValue("select_mid", out obj))
            {
                mid = long.Parse(obj.ToString());
            }
        }
        public long mid;
    }

    /// <summary>
    /// A mission result. ShinkouBonusPopup shows the bonus when one is present and only the message
    /// otherwise.
    /// </summary>
    public class ShinkouMissionData
    {
        public int release_flg;
        public BonusInfo bonus;
        public string message = string.Empty;

        public ShinkouMissionData(BonusData.Loaders loaders, IDictionary<string, object> data)
        {
            if (data == null)
            {
                return;
            }

            object obj;
            if (data.TryGetValue("release_flg", out obj))
            {
                release_flg = int.Parse(obj.ToString());
            }
            if (data.TryGetValue("message", out obj))
            {
                message = obj.ToString();
            }
            if (data.TryGetValue("bonus", out obj))
            {
                bonus = new BonusInfo(loaders, obj as IDictionary<string, object>);
            }
        }
    }
    /// <summary>
    /// ナビ情報
    /// </summary>
    public class ShinkouNaviData
    {
        /// <summary>
        /// The selected character's mid from select_mid; 0 when the key is absent.
        /// </summary>
        public long mid;
        public List<MikoInfo> miko_list = new List<MikoInfo>();

        public ShinkouNaviData(IDictionary<string, object> data)
        {
            if (data == null)
            {
                return;
            }

            object obj;
            if (data.TryGetValue("select_mid", out obj))
            {
                mid = long.Parse(obj.ToString());
            }
            if (data.TryGetValue("miko_list", out obj))
            {
                object[] objects = obj as object[];
                for (int i = 0; i < objects.Length; i++)
                {
                    miko_list.Add(new MikoInfo(objects[i] as IDictionary<string, object>));
                }
            }
        }
    }
    /// <summary>
    /// ランキング情報
    /// </summary>
    public class ShinkouRankingData
    {
        /// <summary>
        /// Characters in the order the reply lists them.
        /// </summary>
        public List<MikoInfo> miko_list = new List<MikoInfo>();

        public ShinkouRankingData(IDictionary<string, object> data)
        {
            if (data == null)
            {
                return;
            }

            object obj;
            if (data.TryGetValue("miko_list", out obj))
            {
                object[] objects = obj as object[];
                for (int i = 0; i < objects.Length; i++)
                {
                    miko_list.Add(new MikoInfo(objects[i] as IDictionary<string, object>));
                }
            }
        }
    }
    /// <summary>
    /// One present history line: a character and its time text. A character found in the master
    /// also queues its icon on iconAsset, so iconAsset must be non-null whenever the mid exists in
    /// the master.
    /// </summary>
    public class PresentDetailInfo : CharacterIconBase.Data
    {
        public string name = string.Empty;
        /// <summary>
        /// Stays null when tmstr is missing, unlike name, which starts empty.
        /// </summary>
        public string timeText;

        public PresentDetailInfo(CharacterIconAsset iconAsset,IDictionary<string, object> data)
        {
            if (data == null)
            {
                return;
            }

            object obj;
            if (data.TryGetValue("mid", out obj))
            {
                mid = int.Parse(obj.ToString());
            }
            if (data.TryGetValue("tmstr", out obj))
            {
                timeText  = obj.ToString();
            }

            MasterData.Character mst = MonoSingleton<DataManager>.instance.GetCharacter(mid);
            if (mst != null)
            {
                name = mst.name;
                attr = mst.attr;
                rare = mst.rare;

                iconAsset.AddLoadMasterId(mid);
            }
        }
    }
    /// <summary>
    /// The shinkou/ reply as the top screen reads it: the companions, the selected one's mid, the
    /// number of presents waiting and the opening action.
    /// </summary>
    public class ShinkouData : ShinkouNaviData
    {
        /// <summary>
        /// 0 when the reply has no present_num.
        /// </summary>
        public int present_num;
        public ColosseumData.NaviAction openingAction;

        /// <summary>
        /// The companions and the selected mid are read by ShinkouNaviData.
        /// </summary>
        public ShinkouData(IDictionary<string, object> data) : base(data)
        {
            if (data == null)
            {
                return;
            }

            object obj;
            if (data.TryGetValue("present_num", out obj))
            {
                present_num = int.Parse(obj.ToString());
            }
            // Without an opening action the top screen opens without the opening voice.
            if (data.TryGetValue("openact", out obj) && obj != null)
            {
                openingAction = new ColosseumData.NaviAction(obj as IDictionary<string, object>);
            }
        }
    }
}
