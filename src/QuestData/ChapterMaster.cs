using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace QuestData
{
	/// <summary>
	/// A chapter's master ("data/master/quest", chapterN.json): its name and caption, and the names
	/// of its areas and quests. A missing or empty asset gives an empty master, in which no area is
	/// found.
	/// </summary>
	public class ChapterMaster
	{
		public string name = string.Empty;
		public string capt = string.Empty;
		public List<ChapterMasterArea> areas = new List<ChapterMasterArea>();

		public ChapterMaster(TextAsset asset)
		{
			if (asset == null || string.IsNullOrEmpty(asset.text))
			{
				return;
			}
			IDictionary<string, object> data = Spine.Json.Deserialize(new StringReader(asset.text)) as IDictionary<string, object>;
			if (data == null)
			{
				return;
			}
			object obj;
			if (data.TryGetValue("name", out obj))
			{	// name:String/章タイトル
				name = obj.ToString();
			}
			if (data.TryGetValue("capt", out obj))
			{	// capt:String/章キャプション
				capt = obj.ToString();
			}
			if (data.TryGetValue("areas", out obj))
			{	// areas:Array/エリア
				foreach (object area in obj as IEnumerable)
				{
					areas.Add(new ChapterMasterArea(area as IDictionary<string, object>));
				}
			}
		}

		/// <summary>
		/// The area with that id, or null.
		/// </summary>
		public ChapterMasterArea GetArea(int areaId)
		{
			return areas.Find(a => a.id == areaId);
		}
	}
}
