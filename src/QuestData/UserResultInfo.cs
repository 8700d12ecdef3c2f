namespace QuestData
{
	/// <summary>
	/// The player's rank before and after a quest: experience gained, level and experience, and
	/// the caps a rank-up raises.
	/// </summary>
	public class UserResultInfo
	{
		public int exp;
		public int prev_level;
		public long prev_exp;
		public long prev_exp_max;
		public int next_level;
		public long next_exp;
		public long next_exp_max;
		public int before_qptmax;
		public int after_qptmax;
		public int before_friendmax;
		public int after_friendmax;
		public int before_charamax;
		public int after_charamax;
	}
}
