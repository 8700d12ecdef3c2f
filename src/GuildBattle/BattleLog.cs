namespace GuildBattle
{
	/// <summary>
	/// One line of the battle log. The server sends each line as one string, its time first and
	/// then the text after a tab; a line without a tab is all text.
	/// </summary>
	public class BattleLog
	{
		public string time = string.Empty;
		public string text = string.Empty;

		public BattleLog(string line)
		{
			int tab = line.IndexOf('\t');
			if (tab < 0)
			{
				text = line;
			}
			else
			{
				time = line.Substring(0, tab);
				text = line.Substring(tab + 1);
			}
		}
	}
}
