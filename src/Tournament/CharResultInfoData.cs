namespace Tournament
{
	/// <summary>
	/// A party character's level and experience before and after a tournament battle.
	/// </summary>
	public class CharResultInfoData
	{
		public int max_level;
		public int prev_level;
		public long prev_exp;
		public long prev_exp_max;
		public int next_level;
		public long next_exp;
		public long next_exp_max;
	}
}
