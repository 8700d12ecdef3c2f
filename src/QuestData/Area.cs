using System.Collections.Generic;
using UnityEngine;

namespace QuestData
{
	/// <summary>
	/// One area of a chapter as the quest replies send it, with its quests. Name, caption and route
	/// come from the chapter master (SetMaster). The quest and support user chosen on the way to
	/// play are kept here too.
	/// </summary>
	public class Area
	{
		public int id;
		public int chapterId;
		public string name = string.Empty;
		public string caption = string.Empty;
		public int type;                    // 0:通常 1:サブ 2:シークレット
		public bool isclear;
		public bool isnew;
		public List<Quest> quests = new List<Quest>();
		public Campaign campaignData;
		public string campaignText = string.Empty;
		public string routename = string.Empty;
		public Vector3 routeoffset = Vector3.zero;

		// 選択中
		public Quest selectedQuest;
		public SupportUser selectedUser;

		public Area(Loaders loaders, IDictionary<string, object> data)
		{
			object obj;
			if (data.TryGetValue("qaid", out obj))
			{	// qaid:int
				id = int.Parse(obj.ToString());
			}
			if (data.TryGetValue("qcid", out obj))
			{	// qcid:int
				chapterId = int.Parse(obj.ToString());
			}
			if (data.TryGetValue("name", out obj))
			{	// name:String
				name = obj.ToString();
			}
			if (data.TryGetValue("type", out obj))
			{	// type:int/0:normal,1:sub,2:secret
				type = int.Parse(obj.ToString());
			}
			if (data.TryGetValue("clear", out obj))
			{	// clear:int/クリア済み
				isclear = 0 != int.Parse(obj.ToString());
			}
			if (data.TryGetValue("new", out obj))
			{	// new:int/新規
				isnew = 0 != int.Parse(obj.ToString());
			}
			if (data.TryGetValue("quests", out obj))
			{	// quests:Array/クエスト
				foreach (object q in obj as object[])
				{
					quests.Add(new Quest(loaders, q as IDictionary<string, object>));
				}
			}
			if (data.TryGetValue("campaign", out obj))
			{	// campaign:Object
				campaignData = new Campaign(obj as IDictionary<string, object>);
			}
			if (data.TryGetValue("campaign_text", out obj))
			{	// campaign_text:String/イベント表示
				campaignText = obj.ToString();
			}
		}

		/// <summary>
		/// Takes the area's name, caption and route, and its quests' names, from the chapter master.
		/// An area the master does not list keeps the server values.
		/// </summary>
		public void SetMaster(ChapterMaster master)
		{
			ChapterMasterArea areaInfo = master.GetArea(id);
			if (areaInfo == null)
			{
				return;
			}
			caption = string.Format(Localization.Get("QST_AREA_FMT"), areaInfo.no);
			name = areaInfo.name;
			routename = areaInfo.routename;
			routeoffset = areaInfo.routeoffset;
			foreach (Quest quest in quests)
			{
				ChapterMasterQuest questInfo = areaInfo.GetQuest(quest.questId);
				if (questInfo != null)
				{
					quest.SetMaster(questInfo, chapterId);
				}
			}
		}
	}
}
