namespace Tournament
{
	/// <summary>
	/// What the player got from a tournament battle (gran and experience) and their level before
	/// and after.
	/// </summary>
	public class UserResultInfoData
	{
		public int money;
		public int exp;
		public int prev_level;
		public long prev_exp;
		public long prev_exp_max;
		public int next_level;
		public long next_exp;
		public long next_exp_max;
	}
}
