namespace QuestData
{
	/// <summary>
	/// One chapter in the chapter list: its names, how much of it is done and how it was cleared.
	/// </summary>
	public class ChapterSummary
	{
		public int id;
		public string cname = string.Empty;     // "Chapter.01"
		public string caption = string.Empty;
		public string title = string.Empty;
		public float complete;                  // 0..1
		public CLEARTYPE clear;
		public bool isSecretClear;
	}
}
