namespace QuestData
{
	/// <summary>
	/// Experience one character gained in a quest, for the result screen.
	/// </summary>
	public class CharExpInfo
	{
		public int mid;
		public int attr;
		public int rare;
		public int cawake;
		public int cbreak;
		public string name = string.Empty;
		public int prevLv;
		public int aftrLv;
		public int lvMax;
		public int prevExp;
		public int aftrExp;
		public int plusValue;
		public bool fmax;       // レベル最大
	}
}
