using System.Collections.Generic;

namespace QuestData
{
	/// <summary>
	/// One quest of a chapter master area: its number, name and caption.
	/// </summary>
	public class ChapterMasterQuest
	{
		public int id;
		public int no;
		public string name = string.Empty;
		public string capt = string.Empty;

		public ChapterMasterQuest(IDictionary<string, object> data)
		{
			object obj;
			if (data.TryGetValue("id", out obj))
			{	// id:int/qid
				id = int.Parse(obj.ToString());
			}
			if (data.TryGetValue("no", out obj))
			{	// no:int/クエスト番号
				no = int.Parse(obj.ToString());
			}
			if (data.TryGetValue("name", out obj))
			{
				name = obj.ToString();
			}
			if (data.TryGetValue("capt", out obj))
			{
				capt = obj.ToString();
			}
		}
	}
}
