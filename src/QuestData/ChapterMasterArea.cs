using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace QuestData
{
	/// <summary>
	/// One area of a chapter master: its number, name, the route drawn to it on the chapter map,
	/// and its quests.
	/// </summary>
	public class ChapterMasterArea
	{
		public int id;
		public int no;
		public string name = string.Empty;
		public string routename = string.Empty;
		public Vector3 routeoffset = Vector3.zero;
		public List<ChapterMasterQuest> quests = new List<ChapterMasterQuest>();

		public ChapterMasterArea(IDictionary<string, object> data)
		{
			object obj;
			if (data.TryGetValue("id", out obj))
			{	// id:int/qaid
				id = int.Parse(obj.ToString());
			}
			if (data.TryGetValue("no", out obj))
			{	// no:int/エリア番号
				no = int.Parse(obj.ToString());
			}
			if (data.TryGetValue("name", out obj))
			{
				name = obj.ToString();
			}
			if (data.TryGetValue("routename", out obj))
			{	// routename:String/ルートのスプライト名
				routename = obj.ToString();
			}
			if (data.TryGetValue("routex", out obj))
			{	// routex:float/ルートの位置
				routeoffset.x = float.Parse(obj.ToString());
			}
			if (data.TryGetValue("routey", out obj))
			{
				routeoffset.y = float.Parse(obj.ToString());
			}
			if (data.TryGetValue("quests", out obj))
			{	// quests:Array/クエスト
				foreach (object quest in obj as IEnumerable)
				{
					quests.Add(new ChapterMasterQuest(quest as IDictionary<string, object>));
				}
			}
		}

		/// <summary>
		/// The quest with that id, or null.
		/// </summary>
		public ChapterMasterQuest GetQuest(int questId)
		{
			return quests.Find(q => q.id == questId);
		}
	}
}
