using System.Collections.Generic;

namespace QuestData
{
	/// <summary>
	/// The boss battle of a quest (quest/play/boss/): the battle to play, the stories before and
	/// after it, what follows it, and what clearing the quest gave (the result's data). The chapter
	/// and area names come from the chapter master.
	/// </summary>
	public class PlayBoss
	{
		public int chapterId;
		public int chapterNo;
		public int areaId;
		public int questId;
		public string chapterCName;
		public string chapterCaption;
		public string chapterTitle;
		public string areaCaption;
		public string areaName;
		public BattleData.BattleDirection battleData;
		public string pre_bossStory = string.Empty;
		public string bossStory = string.Empty;
		public RESULTTYPE next;
		public List<CharExpInfo> charExpList = new List<CharExpInfo>();
		public PlayClear clearData;

		/// <summary>
		/// A boss battle resumed after a lost battle: no battle to play, only the quest it belongs
		/// to.
		/// </summary>
		public PlayBoss(QuestBossBootParam bootParam)
		{
			chapterId = bootParam.chapterId;
			questId = bootParam.questId;
		}

		/// <summary>
		/// Reads the boss reply. The battle loads its own assets; the clear data's icons are queued on
		/// loader.
		/// </summary>
		public PlayBoss(AssetBundleLoader loader, IDictionary<string, object> data)
		{
			object obj;
			if (data.TryGetValue("qcid", out obj))
			{	// qcid:int
				chapterId = int.Parse(obj.ToString());
			}
			if (data.TryGetValue("qcno", out obj))
			{	// qcno:int
				chapterNo = int.Parse(obj.ToString());
			}
			if (data.TryGetValue("qaid", out obj))
			{	// qaid:int
				areaId = int.Parse(obj.ToString());
			}
			if (data.TryGetValue("qid", out obj))
			{	// qid:int
				questId = int.Parse(obj.ToString());
			}
			if (data.TryGetValue("battle", out obj))
			{
				battleData = new BattleData.BattleDirection(obj as IDictionary<string, object>);
			}
			if (data.TryGetValue("pre_bossstory", out obj))
			{	// pre_bossstory:String/ボス戦前のストーリー
				pre_bossStory = obj.ToString();
			}
			if (data.TryGetValue("bossstory", out obj))
			{	// bossstory:String/ボス戦後のストーリー
				bossStory = obj.ToString();
			}
			if (data.TryGetValue("next", out obj))
			{	// next:int
				next = (RESULTTYPE)int.Parse(obj.ToString());
			}
			if (data.TryGetValue("clear_info", out obj))
			{	// clear_info:Dictionary/only when the boss was beaten
				clearData = new PlayClear(new Loaders(loader), obj as IDictionary<string, object>);
			}
		}

		/// <summary>
		/// Same names as Play.SetMaster; the area names stay unset when the master has no entry
		/// for areaId.
		/// </summary>
		public void SetMaster(ChapterMaster master)
		{
			chapterCName = string.Format("Chapter.{0:00}", chapterNo);
			chapterCaption = master.capt;
			chapterTitle = master.name;
			ChapterMasterArea areaInfo = master.GetArea(areaId);
			if (areaInfo != null)
			{
				areaCaption = string.Format(Localization.Get("QST_AREA_FMT"), areaInfo.no);
				areaName = areaInfo.name;
			}
		}

		/// <summary>
		/// Takes the battle and what follows it from a retry.
		/// </summary>
		public void RetryUpdate(PlayRetry retry)
		{
			chapterId = retry.chapterId;
			chapterNo = retry.chapterNo;
			areaId = retry.areaId;
			questId = retry.questId;
			battleData = retry.battleData;
			bossStory = retry.bossStory;
			next = retry.next;
		}
	}
}
