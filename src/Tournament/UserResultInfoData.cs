using System.Collections.Generic;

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

		public UserResultInfoData(IDictionary<string, object> data)
		{
			if (data == null) return;

			object wk;
			if (data.TryGetValue("gran", out wk)) money = int.Parse(wk.ToString());
			if (data.TryGetValue("exp", out wk)) exp = int.Parse(wk.ToString());
			if (data.TryGetValue("before_lv", out wk)) prev_level = int.Parse(wk.ToString());
			if (data.TryGetValue("before_exp", out wk)) prev_exp = long.Parse(wk.ToString());
			if (data.TryGetValue("before_exp_max", out wk)) prev_exp_max = long.Parse(wk.ToString());
			if (data.TryGetValue("after_lv", out wk)) next_level = int.Parse(wk.ToString());
			if (data.TryGetValue("after_exp", out wk)) next_exp = long.Parse(wk.ToString());
			if (data.TryGetValue("after_exp_max", out wk)) next_exp_max = long.Parse(wk.ToString());
		}
	}
}
