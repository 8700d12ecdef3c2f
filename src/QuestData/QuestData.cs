/*
 * Turns server response dictionaries for quest play, characters, monsters, stamps and event
 * chapters into typed objects. Each constructor takes an IDictionary<string, object>, reads the
 * keys it knows with TryGetValue and converts each value through ToString and a Parse call; an
 * absent key leaves the field at its default. Nested dictionaries and object[] arrays are handed
 * to the matching child constructors, so building one Play also builds its Party, BattalionData,
 * PlayEvent, QuestInfo and Quest objects. Character and monster constructors register master ids
 * with the asset loaders carried in Loaders, so parsing queues assets for loading as a side
 * effect. After construction, the SetMaster methods overwrite display text with values from
 * chapter master data; EventQuestData.SetMaster first loads that master data for each area.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;


namespace QuestData
{
    /// <summary>
    /// Holds the answer to a retry request: quest identifiers, the battle direction, the next
    /// result type and the party number to use next. Any key that is absent leaves its field at the
    /// default, which is 0, null, or an empty string for bossStory.
    /// </summary>
    public class PlayRetry
    {
        public QuestInfo questInfo;
        public EVENTTYPE type;
        public int mid;
        public int chapterId;
        public int chapterNo;
        public int areaId;
        public int questId;
        /// <summary>
        /// Filled from the "party" key, not from a key named after the field.
        /// </summary>
        public int nextPid;
        public string bossStory = string.Empty;
        public BattleData.BattleDirection battleData;
        public RESULTTYPE next;
        public bool isRetire;

        /// <summary>
        /// Every number is read through ToString and then int.Parse, so both a boxed integer and a
        /// numeric string such as "12" are accepted. A non-numeric or out-of-range value throws
        /// FormatException or OverflowException and stops the constructor at that key.
        /// </summary>
        public PlayRetry(IDictionary<string, object> data)
        {
            object obj;
            if (data.TryGetValue("quest_info", out obj))
            {
                // If "quest_info" holds something other than a dictionary, the as-cast yields null
                // and QuestInfo's constructor throws when it calls TryGetValue on it. The same
                // holds for every nested dictionary parsed this way below.
                questInfo = new QuestInfo(obj as IDictionary<string, object>);
            }
            if (data.TryGetValue("type", out obj))
            {
                // The cast to EVENTTYPE does no range check, so an integer with no named member is
                // stored unchanged.
                type = (EVENTTYPE)int.Parse(obj.ToString());
            }
            if (data.TryGetValue("mid", out obj))
            {   // mid:int/mid
                mid = int.Parse(obj.ToString());
            }
            if (data.TryGetValue("qcid", out obj))
            {   // qcid:int
                chapterId = int.Parse(obj.ToString());
            }
            if (data.TryGetValue("qcno", out obj))
            {   // qcno:int
                chapterNo = int.Parse(obj.ToString());
            }
            if (data.TryGetValue("qaid", out obj))
            {   // qaid:int/qaid:int
                areaId = int.Parse(obj.ToString());
            }
            if (data.TryGetValue("qid", out obj))
            {   // qid:int
                questId = int.Parse(obj.ToString());
            }
            if (data.TryGetValue("battle", out obj))
            {
                battleData = new BattleData.BattleDirection(obj as IDictionary<string, object>);
            }
            if (data.TryGetValue("bossstory", out obj))
            {
                bossStory = obj.ToString();
            }
            if (data.TryGetValue("next", out obj))
            {   // next:int
                next = (RESULTTYPE)int.Parse(obj.ToString());
            }
            if (data.TryGetValue("party", out obj))
            {   // party:int
                nextPid = int.Parse(obj.ToString());
            }
        }
    }

    /// <summary>
    /// One drop entry as the server sends it. rare and num stay 0 when their keys are absent, and
    /// QuestInfo.dropRare ignores any entry whose num is 0.
    /// </summary>
    public class DropItem
    {
        public int rare;
        public int num;

        public DropItem(IDictionary<string, object> data)
        {
            object obj;
            if (data.TryGetValue("rare", out obj))
            {   // rare:int
                rare = int.Parse(obj.ToString());
            }
            if (data.TryGetValue("num", out obj))
            {   // num:int
                num = int.Parse(obj.ToString());
            }
        }
    }

    /// <summary>
    /// Outcome data for a quest or battle: HP values, drops, experience, gran, buffs and event
    /// score. hpList and dropList stay null when their keys are absent, and the two drop properties
    /// allow for that.
    /// </summary>
    public class QuestInfo
    {
        public List<int> hpList;
        public List<DropItem> dropList;
        public int exp;
        public int gran;
        public int evno;
        /// <summary>
        /// Starts as an empty list, so callers can enumerate buff even when the response has no
        /// "buff" key; the constructor replaces it only when the key is present.
        /// </summary>
        public List<long> buff = new List<long>();
        public int turn;       //敗北時、ターン数
        public long leaderMid; //敗北時、リーダーのmid
        public EventInfo eventInfo;
        public int lastDropRare;        // 最後のバトルのドロップ情報
        /// <summary>
        /// Adds up num over every drop entry and returns 0 when dropList is null. For example,
        /// entries with num 2, 0 and 3 give 5.
        /// </summary>
        public int dropNum
        {
            get
            {
                return dropList != null ? dropList.Sum(e => e.num) : 0;
            }
        }
        /// <summary>
        /// Highest rarity among the entries that actually dropped something. Entries with num 0 are
        /// skipped, and because the start value is 1, rarities below 1 never lower the result. For
        /// example, {rare 4, num 0} and {rare 2, num 1} give 2, not 4.
        /// </summary>
        public int dropRare
        {
            get
            {
                int rare = 1;       // ドロップがなくても１を返す
                if (dropList != null)
                {
                    foreach (DropItem drop in dropList)
                    {
                        if (drop.num == 0)
                        {
                            continue;
                        }
                        if (rare < drop.rare)
                        {
                            rare = drop.rare;
                        }
                    }
                }
                return rare;
            }
        }

        public QuestInfo(IDictionary<string, object> data)
        {
            object obj;
            if (data.TryGetValue("hp_list", out obj))
            {   // hp_list:array
                // Values keep their order in the array. If "hp_list" is not an object[], the
                // as-cast gives null and Select throws ArgumentNullException.
                hpList = (obj as object[]).Select(e => int.Parse(e.ToString())).ToList();
            }
            if (data.TryGetValue("drop_list", out obj))
            {   // drop_list:array
                // An element that is not a dictionary reaches DropItem as null, and that
                // constructor then throws.
                dropList = (obj as object[]).Select(e => new DropItem(e as IDictionary<string, object>)).ToList();
            }
            if (data.TryGetValue("exp", out obj))
            {   // exp:int
                exp = int.Parse(obj.ToString());
            }
            if (data.TryGetValue("gran", out obj))
            {   // gran:int
                gran = int.Parse(obj.ToString());
            }
            if (data.TryGetValue("buff", out obj))
            {
                // Parsed as long, so buff values beyond the int range are kept.
                buff = (obj as object[]).Select(e => long.Parse(e.ToString())).ToList();
            }
            if (data.TryGetValue("evno", out obj))
            {
                evno = int.Parse(obj.ToString());
            }
            if (data.TryGetValue("leader_mid", out obj))
            {   // leader_mid:long
                // Parsed as long here, whereas Play.leaderMid is parsed as int.
                leaderMid = long.Parse(obj.ToString());
            }
            if (data.TryGetValue("last_drop_rare", out obj))
            {   // last_drop_rare:int
                lastDropRare = int.Parse(obj.ToString());
            }
            if (data.TryGetValue("turn", out obj))
            {   // turn:int
                turn = int.Parse(obj.ToString());
            }
            if (data.TryGetValue("event_info", out obj))
            {
                eventInfo = new EventInfo(obj as IDictionary<string, object>);
            }
        }
    }

    /// <summary>
    /// One event on the quest field: a trigger value, an event type and the monster id whose asset
    /// path MonsterAssetName builds. The dictionary constructor fills only id, trigger, type and
    /// mid; cids, info, nextPid and changedItem keep their defaults until other code sets them.
    /// </summary>
    public class PlayEvent
    {
        public int id;
        public float trigger;
        public EVENTTYPE type;
        public int mid;
        public QuestPlayEventObject evo;
        public List<string> cids;       // ドロップ情報
        public QuestInfo info;          // バトル詳細情報
        public int nextPid;             // 次のパーティ
        public bool changedItem;        // 道具を消費したか

        /// <summary>
        /// Leaves every field at its default, for callers that fill the fields directly.
        /// </summary>
        public PlayEvent()
        {
        }
        public PlayEvent(Loaders loaders, IDictionary<string, object> data, int id)
        {
            // id comes from the caller, not from data. Play passes the event's zero-based position
            // in its "events" array.
            this.id = id;
            object obj;
            if (data.TryGetValue("trigger", out obj))
            {   // trigger:float/単位pt
                // float.Parse uses the current culture's number format to read the text.
                trigger = float.Parse(obj.ToString());
            }
            if (data.TryGetValue("type", out obj))
            {
                type = (EVENTTYPE)int.Parse(obj.ToString());
            }
            if (data.TryGetValue("mid", out obj))
            {   // mid:int/mid
                mid = int.Parse(obj.ToString());
            }
        }

        /// <summary>
        /// Builds the path from mid alone: mid 105 gives "char/105", and an unset mid gives
        /// "char/0".
        /// </summary>
        public string MonsterAssetName()
        {
            return "char/" + mid.ToString();
        }
    }

    /// <summary>
    /// Speed multiplier for one background layer. It defaults to 1, so an entry without "rate"
    /// scrolls at the normal rate.
    /// </summary>
    public class LayerInfo
    {
        public float speedRate = 1f;

        public LayerInfo(IDictionary<string, object> data)
        {
            object obj;
            if (data.TryGetValue("rate", out obj))
            {   // rate:float/レイヤー背景の速度倍率
                speedRate = float.Parse(obj.ToString());
            }
        }
    }
    /// <summary>
    /// An object placed on a background layer, described by a layer index, a kind, an object name
    /// and an x position; any missing key leaves 0, LAYER or null.
    /// </summary>
    public class LayerObject
    {
        public enum TYPE
        {
            LAYER = 0,  // レイヤーオブジェクト
            STATIC = 1, // 静的オブジェクト
        }
        public int layer;
        public TYPE type;
        public string objname;
        public float xpos;

        public LayerObject(IDictionary<string, object> data)
        {
            object obj;
            if (data.TryGetValue("layer", out obj))
            {   // layer:int
                layer = int.Parse(obj.ToString());
            }
            if (data.TryGetValue("type", out obj))
            {   // type:int
                // The cast to TYPE does no range check, so values other than 0 and 1 are stored
                // unchanged.
                type = (TYPE)int.Parse(obj.ToString());
            }
            if (data.TryGetValue("objname", out obj))
            {
                objname = obj.ToString();
            }
            if (data.TryGetValue("xpos", out obj))
            {   // xpos:float/X座標
                xpos = float.Parse(obj.ToString());
            }
        }
    }

    /// <summary>
    /// Pairs an item's master record with the quest quantity entry. Both references are stored
    /// exactly as passed, with no null check.
    /// </summary>
    public class QuestItemMenuData
    {
        public MasterData.Item master;
        public QuestItemData item;
        public QuestItemMenuData(MasterData.Item master, QuestItemData item)
        {
            this.master = master;
            this.item = item;
        }
    }
    /// <summary>
    /// Quantity of one item. It can be built directly from values, or from a dictionary in which a
    /// missing "mid" or "num" leaves 0.
    /// </summary>
    public class QuestItemData
    {
        public long mid;
        public int num;
        public QuestItemData(long mid, int num)
        {
            this.mid = mid;
            this.num = num;
        }
        public QuestItemData(IDictionary<string, object> data)
        {
            object obj;
            if (data.TryGetValue("mid", out obj))
            {
                // mid is parsed as long, so ids beyond the int range are kept.
                mid = long.Parse(obj.ToString());
            }
            if (data.TryGetValue("num", out obj))
            {
                num = int.Parse(obj.ToString());
            }
        }
    }

    /// <summary>
    /// Retry outcome. The two party numbers come from a nested "battalion" dictionary rather than
    /// from the top level, and both stay 0 when that key is missing.
    /// </summary>
    public class RetryInfo
    {
        public RETRYTYPE retrystatus;   // リトライステータス
        public int b_pid;               // リトライ前のパーティ番号
        public int a_pid;               // リトライ後のパーティ番号

        public RetryInfo(IDictionary<string, object> data)
        {
            object obj;
            if (data.TryGetValue("retrystatus", out obj))
            {   // retrystatus:int
                retrystatus = (RETRYTYPE)int.Parse(obj.ToString());
            }
            if (data.TryGetValue("battalion", out obj))
            {   // battalion:dictionary
                // If "battalion" is not a dictionary, btl is null and the next TryGetValue throws
                // NullReferenceException.
                IDictionary<string, object> btl = obj as IDictionary<string, object>;
                // obj is reused as the out variable; this is harmless because the outer value is
                // already held in btl.
                if (btl.TryGetValue("b_pid", out obj))
                {   // b_pid:int
                    b_pid = int.Parse(obj.ToString());
                }
                if (btl.TryGetValue("a_pid", out obj))
                {   // a_pid:int
                    a_pid = int.Parse(obj.ToString());
                }
            }
        }
    }

    /// <summary>
    /// Event score data, built the same way for QuestInfo, Play and EventArea. Missing keys leave 0
    /// and false.
    /// </summary>
    public class EventInfo
    {
        public int point;
        public int ranking;
        public bool enable;
        public EventInfo(IDictionary<string, object> data)
        {
            object obj;
            if (data.TryGetValue("point", out obj))
            {   // point:int
                point = int.Parse(obj.ToString());
            }
            if (data.TryGetValue("rank", out obj))
            {   // rank:int
                ranking = int.Parse(obj.ToString());
            }
            if (data.TryGetValue("enable", out obj))
            {
                // Only the integer 1 counts as enabled: 0, 2 or any other number gives false,
                // unlike Stamp's flags, where any nonzero value counts as true.
                enable = int.Parse(obj.ToString()) == 1;
            }
        }
    }

    // バトル中の戦闘情報参照
    public class Play
    {
        /// <summary>
        /// Every Play field is filled once by the constructor from the quest start response. The
        /// chapter and area text fields (chapterCName through areaName) stay null until SetMaster
        /// runs.
        /// </summary>
        public int chapterId;
        public int chapterNo;
        public int areaId;
        public int areaNo;
        public QUESTTYPE qType;
        public int questId;
        public int partyGid;
        public int partyId;
        /// <summary>
        /// Either the "party" entry, or, when that key is absent, the first party in battalionData
        /// that has characters.
        /// </summary>
        public Party party;
        public SupportUser support;
        public bool flip;
        public int bossflg;
        public RESULTTYPE bossnext;
        /// <summary>
        /// When the response omits "ground" or "bgm", these keep 1 and 11.
        /// </summary>
        public int groundId = 1;
        public int bgmId = 11;
        public List<LayerInfo> layerInfos = new List<LayerInfo>();
        public List<LayerObject> layerObjects = new List<LayerObject>();
        public List<PlayEvent> events = new List<PlayEvent>();
        public List<BattalionData> battalionInfos = new List<BattalionData>();
        public float eventRange;        // 表示範囲
        public int leaderMid;           // リーダーのmid
        public string chapterCName;
        public string chapterCaption;
        public string chapterTitle;
        public string areaCaption;
        public string areaName;
        public string bannerUrl = string.Empty;
        public BattalionData battalionData;
        public List<QuestItemData> items = new List<QuestItemData>();
        /// <summary>
        /// questInfo and retryInfo stay null unless their keys are present, so readers must check
        /// for null.
        /// </summary>
        public QuestInfo questInfo = null;
        public RetryInfo retryInfo = null;
        public EventInfo eventInfo;
        public Quest questDetail;
        public bool isSpecial;
        /// <summary>
        /// Uses chapterNo, areaId and questId from the constructor, so it only gives useful text
        /// after construction. If the area is missing from the master, the area text and
        /// questDetail are left untouched. questDetail is refreshed only when both the quest master
        /// entry and questDetail exist.
        /// </summary>
        public void SetMaster(ChapterMaster master)
        {
            // The format pads to two digits: chapterNo 3 gives "Chapter.03", 12 gives
            // "Chapter.12", and 120 prints in full as "Chapter.120".
            chapterCName = string.Format("Chapter.{0:00}", chapterNo);
            chapterCaption = master.capt;
            chapterTitle = master.name;
            ChapterMasterArea areaInfo = master.GetArea(areaId);
            if (areaInfo != null)
            {
                // The localized format string receives the area's number as argument {0}.
                areaCaption = string.Format(Localization.Get("QST_AREA_FMT"), areaInfo.no);
                areaName = areaInfo.name;
                // This local shadows the questInfo field of the same name; the field is not
                // changed here.
                ChapterMasterQuest questInfo = areaInfo.GetQuest(questId);
                if (questInfo != null && questDetail != null)
                {
                    questDetail.SetMaster(questInfo, chapterId);
                }
            }
        }

        /// <summary>
        /// Keys are read in a fixed order whatever the dictionary order is. This matters because
        /// "party" is read before "battalion", and the battalion branch uses party being null to
        /// decide whether to fall back.
        /// </summary>
        public Play(Loaders loaders, IDictionary<string, object> data)
        {
            object obj;
            if (data.TryGetValue("qcid", out obj))
            {   // qcid:int
                chapterId = int.Parse(obj.ToString());
            }
            if (data.TryGetValue("qcno", out obj))
            {   // qcno:int
                chapterNo = int.Parse(obj.ToString());
            }
            if (data.TryGetValue("qaid", out obj))
            {   // qaid:int/qaid:int
                areaId = int.Parse(obj.ToString());
            }
            if (data.TryGetValue("qano", out obj))
            {   // qano:int/qano:int
                areaNo = int.Parse(obj.ToString());
            }
            if (data.TryGetValue("qatype", out obj))
            {   // qatype:int
                qType = (QUESTTYPE)int.Parse(obj.ToString());
            }
            if (data.TryGetValue("qid", out obj))
            {   // qid:int
                questId = int.Parse(obj.ToString());
            }
            if (data.TryGetValue("pgid", out obj))
            {   // pgid:int/pgid
                partyGid = int.Parse(obj.ToString());
            }
            if (data.TryGetValue("pid", out obj))
            {   // pid:int/pid
                partyId = int.Parse(obj.ToString());
            }
            if (data.TryGetValue("party", out obj))
            {
                party = new Party(loaders, obj as IDictionary<string, object>);
            }
            if (data.TryGetValue("battalion", out obj))
            {   // battalion:Dictionary/battalion
                battalionData = new BattalionData(loaders, obj as IDictionary<string, object>);
                // The fallback applies only when there was no "party" key, and it picks the first
                // party with at least one character. For example, parties holding 0, 3 and 2
                // characters give the second one. If every party is empty, party stays null.
                if (party == null)
                {
                    foreach (Party p in battalionData.parties)
                    {
                        if (p.chars.Count == 0)
                        {
                            continue;
                        }
                        party = p;
                        break;
                    }
                }
            }
            if (data.TryGetValue("battalions", out obj))
            {   // battalion:DictionaryArray/battalions
                // foreach casts each element explicitly to IDictionary, so a non-dictionary
                // element throws InvalidCastException. The "ginfos", "gobjs" and "events" loops
                // below behave the same way.
                foreach (IDictionary<string, object> btl in obj as object[])
                {
                    battalionInfos.Add(new BattalionData(loaders, btl));
                }
            }
            if (data.TryGetValue("user", out obj))
            {
                support = new SupportUser(loaders, obj as IDictionary<string, object>);
            }
            if (data.TryGetValue("ground", out obj))
            {   // ground:int/グラウンドプレハブ名/非0ならclone/ground-001
                groundId = int.Parse(obj.ToString());
            }
            if (data.TryGetValue("bgm", out obj))
            {   // bgm:int/bgmid
                bgmId = int.Parse(obj.ToString());
            }
            if (data.TryGetValue("ginfos", out obj))
            {   // ginfos:Array/layer×5
                foreach (IDictionary<string, object> ginfo in obj as object[])
                {
                    layerInfos.Add(new LayerInfo(ginfo));
                }
            }
            if (data.TryGetValue("gobjs", out obj))
            {   // gobjs:Array/layer×5
                foreach (IDictionary<string, object> gobj in obj as object[])
                {
                    layerObjects.Add(new LayerObject(gobj));
                }
            }
            if (data.TryGetValue("events", out obj))
            {   // events:Array/イベント対象
                foreach (IDictionary<string, object> evt in obj as object[])
                {
                    // events.Count is read before Add, so the ids run 0, 1, 2 and so on in array
                    // order.
                    events.Add(new PlayEvent(loaders, evt, events.Count));
                }
            }
            if (data.TryGetValue("bossflg", out obj))
            {   // bossflg:int/0:normal,1:bosss
                bossflg = int.Parse(obj.ToString());
            }
            if (data.TryGetValue("bossnext", out obj))
            {   // bossnext:int
                bossnext = (RESULTTYPE)int.Parse(obj.ToString());
            }
            if (data.TryGetValue("evrange", out obj))
            {   // evrange:float/発見範囲
                eventRange = float.Parse(obj.ToString());
            }
            if (data.TryGetValue("leader_mid", out obj))
            {   // leader_mid:int
                leaderMid = int.Parse(obj.ToString());
            }
            if (data.TryGetValue("items", out obj))
            {
                // Replaces the initial empty list; without an "items" key, items stays empty
                // rather than null.
                items = (obj as object[]).Select(e => new QuestItemData(e as IDictionary<string, object>)).ToList();
            }
            if (data.TryGetValue("quest_info", out obj))
            {
                questInfo = new QuestInfo(obj as IDictionary<string, object>);
            }
            if (data.TryGetValue("retry_info", out obj))
            {
                retryInfo = new RetryInfo(obj as IDictionary<string, object>);
            }
            if (data.TryGetValue("quest_detail", out obj))
            {
                questDetail = new Quest(loaders, obj as IDictionary<string, object>);
            }
            if (data.TryGetValue("event_info", out obj))
            {
                eventInfo = new EventInfo(obj as IDictionary<string, object>);
            }
            if (data.TryGetValue("is_special", out obj))
            {
                // As with EventInfo.enable, only the integer 1 gives true.
                isSpecial = int.Parse(obj.ToString()) == 1;
            }
        }
    }

    // キャラクターBase情報
    public class CharBase : CharacterIcon.Data
    {
        /// <summary>
        /// Shared character stats. The constructor fills cid, mid, attr, rare and awake, which
        /// belong to CharacterIcon.Data, and fills the stats below itself. acce and acceAwake are
        /// set only by Char.
        /// </summary>
        public int hp;
        public int atk;
        public int def;
        public int agi;
        public int acce;
        public int acceAwake;

        public CharBase(Loaders loaders, IDictionary<string, object> data)
        {
            object obj;
            if (data.TryGetValue("cid", out obj))
            {   // cid:String/cuid
                cid = obj.ToString();
            }
            if (data.TryGetValue("mid", out obj))
            {   // mid:int/mid
                mid = int.Parse(obj.ToString());
            }
            if (data.TryGetValue("attr", out obj))
            {   // attr:int/attr
                attr = int.Parse(obj.ToString());
            }
            if (data.TryGetValue("rare", out obj))
            {   // rare:int/rare
                rare = int.Parse(obj.ToString());
            }
            if (data.TryGetValue("awake", out obj))
            {   // awake:int/awake
                awake = int.Parse(obj.ToString());
            }
            // "awake_cnt" is read after "awake", so when both keys are present awake takes the
            // value of "awake_cnt".
            if (data.TryGetValue("awake_cnt", out obj))
            {   // awake:int/awake
                awake = int.Parse(obj.ToString());
            }
            if (data.TryGetValue("hp", out obj))
            {   // hp:int/hp
                hp = int.Parse(obj.ToString());
            }
            // The server keys offense, defense and agility map to atk, def and agi.
            if (data.TryGetValue("offense", out obj))
            {   // offense:int/offense
                atk = int.Parse(obj.ToString());
            }
            if (data.TryGetValue("defense", out obj))
            {   // defense:int/defense
                def = int.Parse(obj.ToString());
            }
            if (data.TryGetValue("agility", out obj))
            {   // agility:int/agility
                agi = int.Parse(obj.ToString());
            }
            // Registers mid with the icon asset loader during construction so the icon can be
            // loaded later. A character with mid 0 is not registered.
            if (mid != 0)
            {
                loaders.iconAsset.AddLoadMasterId(mid);
            }
        }
    }

    // 戦闘用パーティキャラクター情報
    public class Char : CharBase
    {
        public int level;
        public int levelmax;
        public int skslot;
        public List<MasterData.Skill> pskills = new List<MasterData.Skill>();
        public List<MasterData.Skill> skills = new List<MasterData.Skill>();

        /// <summary>
        /// The base constructor runs first on the same dictionary, so identity fields are parsed
        /// and the icon is registered before the fields below are read.
        /// </summary>
        public Char(Loaders loaders, IDictionary<string, object> data)
            : base(loaders, data)
        {
            object obj;
            if (data.TryGetValue("level", out obj))
            {   // level:int
                level = int.Parse(obj.ToString());
            }
            if (data.TryGetValue("levelmax", out obj))
            {   // levelmax:int
                levelmax = int.Parse(obj.ToString());
            }
            if (data.TryGetValue("skslot", out obj))
            {   // skslot:int
                skslot = int.Parse(obj.ToString());
            }
            if (data.TryGetValue("pskills", out obj))
            {   // pskills:Array/skid(sploader)
                foreach (object v in obj as object[])
                {
                    // Each skill id is resolved through DataManager.instance at parse time, so
                    // that instance must exist when a party is parsed. The list keeps the order of
                    // the id array.
                    MasterData.Skill skill = DataManager.instance.GetSkill(int.Parse(v.ToString()));
                    pskills.Add(skill);
                }
            }
            if (data.TryGetValue("skills", out obj))
            {   // skills:Array/skid(loader)
                foreach (object v in obj as object[])
                {
                    MasterData.Skill skill = DataManager.instance.GetSkill(int.Parse(v.ToString()));
                    skills.Add(skill);
                }
            }
            if (data.TryGetValue("equip_id", out obj))
            {
                acce = int.Parse(obj.ToString());
                // Only positive equipment ids are registered for plate asset loading; 0 or a
                // negative id is stored but queues nothing.
                if (0 < acce)
                {
                    AccessaryPlateAsset.AddLoadMasterId(loaders.loader, acce);
                }
            }
            if (data.TryGetValue("e_awake", out obj))
            {
                acceAwake = int.Parse(obj.ToString());
            }
        }

    }

    // 戦闘用パーティ情報
    public class Party
    {
        /// <summary>
        /// One party: a party number, a name, a point total and its characters in array order.
        /// </summary>
        public int pid;
        public string name;
        public int bpt;
        public List<Char> chars = new List<Char>();

        public Party(Loaders loaders, IDictionary<string, object> data)
        {
            object obj;
            if (data.TryGetValue("pid", out obj))
            {   // pid:int/party no
                pid = int.Parse(obj.ToString());
            }
            if (data.TryGetValue("name", out obj))
            {   // name:String/”Foreach”,”Warm-Up”
                name = obj.ToString();
            }
            if (data.TryGetValue("bpt", out obj))
            {   // bpt:int/team-point
                bpt = int.Parse(obj.ToString());
            }
            if (data.TryGetValue("chars", out obj))
            {   // chars:Array/キャラクターリスト
                foreach (IDictionary<string, object> ch in obj as object[])
                {
                    chars.Add(new Char(loaders, ch));
                }
            }
        }

        /// <summary>
        /// Any index outside the list, negative or at least Count, is caught and turns into null
        /// instead of an exception. For example, with 3 characters, GetChar(3) returns null.
        /// </summary>
        public Char GetChar(int idx)
        {
            try
            {
                return chars[idx];
            }
            catch (System.Exception)
            {
            }
            return null;
        }
    }

    // 戦闘サポートユーザ情報
    public class SupportUser : CharBase
    {
        /// <summary>
        /// The support user's character fields, and its icon registration, come from the base
        /// constructor reading the same dictionary. This class adds the user's profile fields on
        /// top.
        /// </summary>
        public string uid;
        public string name;
        public int rank;
        public int friend;
        public int title1;
        public int title2;
        public int cardlv;

        public SupportUser(Loaders loaders, IDictionary<string, object> data)
            : base(loaders, data)
        {
            object obj;
            if (data.TryGetValue("uid", out obj))
            {   // uid:String/フレンドユーザID
                uid = obj.ToString();
            }
            if (data.TryGetValue("name", out obj))
            {   // name:Stiring/フレンドユーザ名
                name = obj.ToString();
            }
            if (data.TryGetValue("rank", out obj))
            {   // rank:Integer/フレンドユーザのランク
                rank = int.Parse(obj.ToString());
            }
            if (data.TryGetValue("friend", out obj))
            {   // friend:Integer/フレンドユーザのふれんどコード
                friend = int.Parse(obj.ToString());
            }
            if (data.TryGetValue("title1", out obj))
            {   // title1:Integer/称号1
                title1 = int.Parse(obj.ToString());
            }
            if (data.TryGetValue("title2", out obj))
            {   // title2:Integer/称号2
                title2 = int.Parse(obj.ToString());
            }
            if (data.TryGetValue("cardlv", out obj))
            {   // cardlv:Integer/仲間カードLV
                cardlv = int.Parse(obj.ToString());
            }

            // Reads the same "mid" key that the base constructor already read, so mid ends with
            // the same value.
            if (data.TryGetValue("mid", out obj))
            {   // mid:int/mid
                mid = int.Parse(obj.ToString());
            }
        }
    }

    // モンスター情報
    public class Monster
    {
        /// <summary>
        /// An enemy monster, whether the player has acquired it, and the items it can drop. Unlike
        /// CharBase, every instance registers its mid for icon loading.
        /// </summary>
        public long mid;
        public int attr;
        public bool acquired;
        public List<BonusData.Item> drops = new List<BonusData.Item>();

        public Monster(Loaders loaders, IDictionary<string, object> data)
        {
            object obj;
            if (data.TryGetValue("mid", out obj))
            {   // mid:int/mid
                // Parsed with int.Parse and then widened to long, so a value outside the int range
                // throws OverflowException.
                mid = int.Parse(obj.ToString());
            }
            if (data.TryGetValue("attr", out obj))
            {   // attr:int/attr
                attr = int.Parse(obj.ToString());
            }
            if (data.TryGetValue("lick", out obj))
            {   // lick:int/acquired
                // Any nonzero "lick" value sets acquired.
                acquired = 0 != int.Parse(obj.ToString());
            }
            if (data.TryGetValue("drop", out obj))
            {   // drop:Array/Item list
                // loaders is explicitly cast to BonusData.Loaders, which throws
                // InvalidCastException if the object is not of that type.
                drops = (obj as object[]).Select(d => new BonusData.Item((BonusData.Loaders)loaders, d as IDictionary<string, object>)).ToList();
            }
            // Runs even when "mid" was absent, so mid 0 is registered in that case too.
            loaders.monsterIconAsset.AddLoadMasterId(mid);
        }
    }

    // ボス情報
    public class Boss : Monster
    {
        /// <summary>
        /// All parsing is done by Monster; rank is always set to 1 and is not read from data.
        /// </summary>
        public int rank;

        public Boss(Loaders loaders, IDictionary<string, object> data)
            : base(loaders, data)
        {
            rank = 1;
        }
    }

    // スタンプ情報
    public class Stamp
    {
        public enum TYPE
        {
            MONSTER = 1, // 敵MID指定
            NUMALIVE = 2, // キャラクター生存数
            NUMMEMBER = 3, // キャラクター使用数
            ALLRARITY = 4, // すべてのキャラのレアリティ
            NUMCLEAR = 5, // 完走
            ALLATTR = 6, // すべてのキャラの属性（敵全滅orリーダー＋フレのみ）
            NUMTURN = 7, // ターン数<=cond
            MAXDAMAGE = 8, // ｘターン以内 ダメージ量 >= c
        }

        /// <summary>
        /// A stamp goal within a quest: cond holds the threshold for the goal kind named by type,
        /// for example the turn limit for NUMTURN.
        /// </summary>
        public int sno;
        public TYPE type;
        public int cond;
        public bool clear;
        public bool newclear;
        public string name;

        public Stamp(IDictionary<string, object> data)
        {
            object obj;
            if (data.TryGetValue("sno", out obj))
            {   // sno:int/sno
                sno = int.Parse(obj.ToString());
            }
            if (data.TryGetValue("type", out obj))
            {   // type:int/種別
                type = (TYPE)int.Parse(obj.ToString());
            }
            if (data.TryGetValue("cond", out obj))
            {   // cond:int/取得条件
                cond = int.Parse(obj.ToString());
            }
            if (data.TryGetValue("clear", out obj))
            {   // clear:int/取得済み
                // Any nonzero value counts as true, both here and for newclear.
                clear = 0 != int.Parse(obj.ToString());
            }
            if (data.TryGetValue("newclear", out obj))
            {   // newclear:int/取得済み
                newclear = 0 != int.Parse(obj.ToString());
            }
            if (data.TryGetValue("name", out obj))
            {   // name:String/名前
                name = obj.ToString();
            }
        }
    }

    public class Quest
    {
        public enum STATUS
        {
            LOCK = 0,           // 未到達 ... 条件をクリアしていない
            NEW = 1,            // 未チャレンジ ... 条件をクリアしているが未挑戦なためNEW表記、このステータスならクエストを開始できる
            NONE = 2,           // ns... 遺物
            CLEAR = 3,          // クリア済み ... Questを1回でもクリアしている
            SP_DISABLE = 4,     // 挑戦不可...
            SP_DISABLE_CLEAR = 5,   // SPになる前にもクリアしている
        }
        /// <summary>
        /// Quest entry as listed by the server. name and openingStory default to empty strings,
        /// while numberName and caption stay null until "qno" or SetMaster fills them.
        /// </summary>
        public int questId;
        public STATUS status;
        public int questPt;
        public int battlePt;
        public int questNo;
        public string name = string.Empty;
        public string numberName;
        public string caption;
        public string openingStory = string.Empty;
        public List<Stamp> stamp = new List<Stamp>();
        public List<string> terms = new List<string>();

        // アクティブ時にもっていく設定
        public Campaign campaignData;
        public string consume_format;

        public bool isSpecial;              // 全滅できるかどうか
        public int playGroundId = 1;        // グラウンドプレハブ名/非0ならclone
        public Quest(Loaders loaders, IDictionary<string, object> data)
        {
            object obj;
            if (data.TryGetValue("qid", out obj))
            {   // qid:int
                questId = int.Parse(obj.ToString());
            }
            if (data.TryGetValue("qno", out obj))
            {   // qno:int
                questNo = int.Parse(obj.ToString());
                // numberName is the decimal text of questNo, so qno 7 gives "7".
                numberName = questNo.ToString();
            }
			if (data.TryGetValue("name", out obj))
			{	// name:String
				name = obj.ToString();
			}
            if (data.TryGetValue("status", out obj))
            {
                // The cast does no range check, so a status with no named member is stored
                // unchanged.
                status = (STATUS)int.Parse(obj.ToString());
            }
            if (data.TryGetValue("qpt", out obj))
            {
                questPt = int.Parse(obj.ToString());
            }
            if (data.TryGetValue("bpt", out obj))
            {
                battlePt = int.Parse(obj.ToString());
            }
            if (data.TryGetValue("stamp", out obj))
            {
                foreach (object o in obj as object[])
                {
                    stamp.Add(new Stamp(o as IDictionary<string, object>));
                }
            }
            if (data.TryGetValue("lock_info", out obj))
            {
                foreach (object v in obj as object[])
                {
                    // The as-cast turns any non-string element into a null entry in terms rather
                    // than throwing.
                    terms.Add(v as string);
                }
            }
            if (data.TryGetValue("prestory", out obj))
            {   // prestory:String
                openingStory = obj.ToString();
            }
            if (data.TryGetValue("is_special", out obj))
            {
                // Only the integer 1 sets isSpecial.
                isSpecial = int.Parse(obj.ToString()) == 1;
            }
            if (data.TryGetValue("campaign", out obj))
            {   // campaign:Object
                campaignData = new Campaign(obj as IDictionary<string, object>);
            }
            if (data.TryGetValue("consume_format", out obj))
            {   // consume_format:String
                consume_format = obj.ToString();
            }
        }

        /// <summary>
        /// Overwrites name, questNo and caption with master values and rebuilds numberName, so
        /// numberName always matches the new questNo.
        /// </summary>
        public void SetMaster(ChapterMasterQuest master, int chapterId)
        {
            this.name = master.name;
            this.questNo = master.no;
            this.numberName = this.questNo.ToString();
            this.caption = master.capt;
        }
    }


    /// <summary>
    /// Event quest screen data: the chapter areas, the area to feature, support users, parties,
    /// battalions, and the last used party and battalion group. SetMaster must be called after
    /// construction to load chapter master data for every area.
    /// </summary>
    public class EventQuestData
    {
        public string title;
        public List<EventArea> areas = new List<EventArea>();
        public EventArea newest;
        public List<SupportUser> users = new List<SupportUser>();
        public List<Party> parties = new List<Party>();
        public List<PartyBnData.PartyBattalion> battalions = new List<PartyBnData.PartyBattalion>();
        public int lastusepgid;
        public int lastusepid;
        public int unlock_item_num;
        public int unlock_minutes;
        public EventQuestData(Loaders loaders, ImageLoader imageLoader, IDictionary<string, object> data)
        {
            // Read first and passed unchanged to every EventArea; it stays 0 when "serverdate" is
            // absent.
            long serverdate = 0;
            object obj;
            if (data.TryGetValue("serverdate", out obj))
            {
                serverdate = long.Parse(obj.ToString());
            }
            if (data.TryGetValue("areas", out obj))
            {   //  areaInfoArray
                foreach (IDictionary<string, object> areaInfo in obj as object[])
                {
                    EventArea area = new EventArea(loaders, areaInfo, serverdate);
                    // A later area flagged isnew overwrites an earlier one, so newest ends up as
                    // the last flagged area in array order.
                    if (area.isnew)
                    {
                        newest = area;
                    }
                    areas.Add(area);
                }
            }
            // When no area is flagged, the last area becomes newest. For example, with three
            // unflagged areas, the third is chosen; with no areas, newest stays null.
            if (newest == null && areas.Count > 0)
            {
                newest = areas[areas.Count - 1];
            }
            if (data.TryGetValue("users", out obj))
            {   //  supportUserInfoArray
                foreach (IDictionary<string, object> user in obj as object[])
                {
                    users.Add(new SupportUser(loaders, user));
                }
            }
            if (data.TryGetValue("parties", out obj))
            {   // partyInfoArray
                foreach (IDictionary<string, object> party in obj as object[])
                {
                    parties.Add(new Party(loaders, party));
                }
            }
            if (data.TryGetValue("battalions", out obj))
            {   //  partyBattalionInfoArray
                foreach (IDictionary<string, object> battalion in obj as object[])
                {
                    // Unlike the other children, PartyBattalion takes the bare loader and the icon
                    // asset rather than the Loaders object.
                    battalions.Add(new PartyBnData.PartyBattalion(loaders.loader, battalion, loaders.iconAsset));
                }
            }
            if (data.TryGetValue("lastusepid", out obj))
            {   // int party no
                lastusepid = int.Parse(obj.ToString());
            }
            if (data.TryGetValue("lastusepgid", out obj))
            {   // int battalion group no
                lastusepgid = int.Parse(obj.ToString());
            }
            if (data.TryGetValue("unlock_item_num", out obj))
            {   // イベントクリアに必要なアイテム数
                unlock_item_num = int.Parse(obj.ToString());
            }
            if (data.TryGetValue("unlock_minutes", out obj))
            {   // 次のイベントクリアまでの時間
                unlock_minutes = int.Parse(obj.ToString());
            }
        }

        /// <summary>
        /// Loads "chapter&lt;chapterId&gt;.json" from the "data/master/quest" bundle path once for
        /// every area, even when two areas share a chapterId. If the loaded object is not a
        /// TextAsset, the as-cast passes null to ChapterMaster.
        /// </summary>
        public void SetMaster(AssetBundleLoader loader)
        {
            foreach (EventArea area in areas)
            {
                string path = "chapter" + area.chapterId + ".json";
                ChapterMaster chapterMaster = new ChapterMaster(loader.LoadObject("data/master/quest", path) as UnityEngine.TextAsset);
                area.SetMaster(chapterMaster);
            }
        }
    }

    // 戦闘用パーティ情報
    public class BattalionData
    {
        /// <summary>
        /// pgid is kept as the text the server sent, not parsed to a number.
        /// </summary>
        public string pgid;
        public string name;
        public List<Party> parties = new List<Party>();

        public BattalionData(Loaders loaders, IDictionary<string, object> data)
        {
            object obj;
            if (data.TryGetValue("pgid", out obj))
            {   // pgid:stirng(int)/pgid
                pgid = obj.ToString();
            }
            if (data.TryGetValue("name", out obj))
            {   // name:String/”Foreach”,”Warm-Up”
                name = obj.ToString();
            }
            if (data.TryGetValue("parties", out obj))
            {   // parties:Array/partyリスト
                foreach (IDictionary<string, object> ch in obj as object[])
                {
                    // Parties keep their array order, which Play's fallback party choice relies
                    // on.
                    parties.Add(new Party(loaders, ch));
                }
            }
        }
    }

    /// <summary>
    /// Campaign settings for a quest. format and colorcode default to empty strings, while
    /// bannerUrl and announceUrl stay null when their keys are absent.
    /// </summary>
    public class Campaign
    {
        public enum TYPE
        {
            NONE = 0,           // キャンペーン無し
            EXP_UP = 1,     // 経験値UPキャンペーン
            EXP_UP_HALF = 2,// 経験値1.5倍キャンペーン
            GRAN_UP = 3,    // gran UPキャンペーン
            GRAN_UP_HALF = 4,       // gran 1.5倍キャンペーン
            DROP_UP = 5,	// ドロップ＋1キャンペーン
            DROP_UP_HALF = 6,// ドロップ1.5倍キャンペーン
            QP_REDUCE = 7,
        }

        public TYPE type;               // キャンペーンタイプ
        public string bannerUrl;
        public string announceUrl;
        public string format = string.Empty;
        public string colorcode = string.Empty;

        public Campaign(IDictionary<string, object> data)
        {
            object obj;
            if (data.TryGetValue("type", out obj))
            {   // type:Integer/キャンペーン識別子
                type = (TYPE)int.Parse(obj.ToString());
            }
            if (data.TryGetValue("imgurl", out obj))
            {   // img:String/キャンペーンバナー画像URL
                bannerUrl = obj.ToString();
            }
            if (data.TryGetValue("announce", out obj))
            {   // announce:String/キャンペーンお知らせページURL
                announceUrl = obj.ToString();
            }
            if (data.TryGetValue("format", out obj))
            {
                format = obj.ToString();
            }
            if (data.TryGetValue("colorcode", out obj))
            {
                colorcode = obj.ToString();
            }
        }

        /// <summary>
        /// Copies each field into a new object, so later assignments to one object's fields do not
        /// affect the other. The strings themselves are shared, which is harmless because strings
        /// are immutable.
        /// </summary>
        public Campaign(Campaign origin)
        {
            type = origin.type;
            bannerUrl = origin.bannerUrl;
            announceUrl = origin.announceUrl;
            format = origin.format;
            colorcode = origin.colorcode;
        }
    }

    public class EventArea : Area
    {
        public string buttonUrl;    // チャプターボタン
        public BannerData banner;   // チャプタースケジューラ
        public string webviewUrl;   // チャプターWebViewURL
        public long serverdate;     // サーバ現在時刻
        public long enddate;
        public long releasedate;
        public EventInfo eventInfo;
        public string announceUrl;
        public bool isLock;
        public List<string> lockReasons;

        /// <summary>
        /// The base Area constructor runs first on the same dictionary; chapterId is then set from
        /// "qcid" here when present.
        /// </summary>
        public EventArea(Loaders loaders, IDictionary<string, object> data, long serverdate)
              : base(loaders, data)
        {
            // serverdate comes from the caller rather than from this area's dictionary, so every
            // area of one response shares the same value.
            this.serverdate = serverdate;
            object obj;
            if (data.TryGetValue("qcid", out obj))
            {   // qcid:int
                chapterId = int.Parse(obj.ToString());
            }
            if (data.TryGetValue("bottunurl", out obj))
            {   // bottunurl:String/平常時チャプター選択ボタンURLパック
                buttonUrl = obj.ToString();
            }
            if (data.TryGetValue("banner", out obj))
            {   // banner:イベント期間中チャプター選択ボタンURLパック
                // The as-cast targets the concrete Dictionary type, so a value held in any other
                // IDictionary implementation reaches BannerData as null. "event_info" below is
                // cast the same way.
                banner = new BannerData(obj as Dictionary<string, object>);
            }
            if (data.TryGetValue("webviewurl", out obj))
            {   // webviewurl:String/チャプターWebViewURL
                webviewUrl = obj.ToString();
            }
            if (data.TryGetValue("enddate", out obj))
            {   // enddate:Long
                enddate = long.Parse(obj.ToString());
            }
            if (data.TryGetValue("releasedate", out obj))
            {   // releasedate:Long:1408148400000
                releasedate = long.Parse(obj.ToString());
            }
            if (data.TryGetValue("event_info", out obj))
            {   // event_info:Dictionary
                eventInfo = new EventInfo(obj as Dictionary<string, object>);
            }
            if (data.TryGetValue("aurl", out obj))
            {   // aurl:String
                announceUrl = obj.ToString();
            }
            if (data.TryGetValue("lock", out obj))
            {   // lock:int/0:open, 1:lock
                // A plain string comparison: only text exactly equal to "1" locks the area, so
                // "01" or "true" leave it open.
                isLock = (obj.ToString() == "1");
            }
            // lockReasons stays null for an open area and is a list, possibly empty, for a locked
            // one, so readers can tell the two cases apart.
            if (isLock)
            {
                lockReasons = new List<string>();
                if (data.TryGetValue("reasons", out obj))
                {
                    foreach (object reason in obj as object[])
                    {
                        lockReasons.Add(reason.ToString());
                    }
                }
            }
            // Runs after "qcid" has been read, so the banner asset is registered with the
            // chapterId taken from this dictionary.
            EventQuestBannerPrefab.AddAsset(loaders.loader, chapterId, this.id);
        }
        /// <summary>
        /// Declared with new, so a call made through an Area reference runs the base method
        /// directly; this override adds nothing to it.
        /// </summary>
        public new void SetMaster(ChapterMaster master)
        {
            base.SetMaster(master);
        }
    }

}
