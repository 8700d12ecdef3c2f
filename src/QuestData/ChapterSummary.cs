using System.Collections.Generic;

namespace QuestData
{
	/// <summary>
	/// One chapter in the chapter list: its names, how much of it is done and how it was cleared.
	/// The names come from the chapter master (SetMaster), as for Play.
	/// </summary>
	public class ChapterSummary
	{
		public int id;
		public int no;
		public string cname = string.Empty;     // "Chapter.01"
		public string caption = string.Empty;
		public string title = string.Empty;
		public float complete;                  // 0..1
		public CLEARTYPE clear;
		public bool isSecretClear;

		public ChapterSummary(IDictionary<string, object> data)
		{
			object obj;
			if (data.TryGetValue("qcid", out obj))
			{	// qcid:int
				id = int.Parse(obj.ToString());
			}
			if (data.TryGetValue("qcno", out obj))
			{	// qcno:int
				no = int.Parse(obj.ToString());
			}
			if (data.TryGetValue("complete", out obj))
			{	// complete:float/0..1
				complete = float.Parse(obj.ToString(), System.Globalization.CultureInfo.InvariantCulture);
			}
			if (data.TryGetValue("clear", out obj))
			{	// clear:int/0:none,1:normal,2:true
				clear = (CLEARTYPE)int.Parse(obj.ToString());
			}
			if (data.TryGetValue("secret_clear", out obj))
			{	// secret_clear:int
				isSecretClear = 0 != int.Parse(obj.ToString());
			}
		}

		/// <summary>
		/// Same names as Play.SetMaster: chapter no 3 gives "Chapter.03".
		/// </summary>
		public void SetMaster(ChapterMaster master)
		{
			cname = string.Format("Chapter.{0:00}", no);
			caption = master.capt;
			title = master.name;
		}
	}
}
