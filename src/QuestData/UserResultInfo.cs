using System.Collections.Generic;

namespace QuestData
{
	/// <summary>
	/// The player's rank before and after a quest: experience gained, level and experience, and
	/// the caps a rank-up raises. Read with the keys of the colosseum's user result.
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

		public UserResultInfo(IDictionary<string, object> data)
		{
			object obj;
			if (data.TryGetValue("exp", out obj))
			{	// exp:int/experience gained
				exp = int.Parse(obj.ToString());
			}
			if (data.TryGetValue("before_lv", out obj))
			{
				prev_level = int.Parse(obj.ToString());
			}
			if (data.TryGetValue("before_exp", out obj))
			{
				prev_exp = long.Parse(obj.ToString());
			}
			if (data.TryGetValue("before_exp_max", out obj))
			{
				prev_exp_max = long.Parse(obj.ToString());
			}
			if (data.TryGetValue("after_lv", out obj))
			{
				next_level = int.Parse(obj.ToString());
			}
			if (data.TryGetValue("after_exp", out obj))
			{
				next_exp = long.Parse(obj.ToString());
			}
			if (data.TryGetValue("after_exp_max", out obj))
			{
				next_exp_max = long.Parse(obj.ToString());
			}
			if (data.TryGetValue("before_qptmax", out obj))
			{
				before_qptmax = int.Parse(obj.ToString());
			}
			if (data.TryGetValue("after_qptmax", out obj))
			{
				after_qptmax = int.Parse(obj.ToString());
			}
			if (data.TryGetValue("before_friendmax", out obj))
			{
				before_friendmax = int.Parse(obj.ToString());
			}
			if (data.TryGetValue("after_friendmax", out obj))
			{
				after_friendmax = int.Parse(obj.ToString());
			}
			if (data.TryGetValue("before_charamax", out obj))
			{
				before_charamax = int.Parse(obj.ToString());
			}
			if (data.TryGetValue("after_charamax", out obj))
			{
				after_charamax = int.Parse(obj.ToString());
			}
		}
	}
}
