using System.Collections.Generic;

namespace QuestData
{
	/// <summary>
	/// The player's rank before and after a quest: the colosseum's user result (level and
	/// experience, and the caps a rank-up raises) with the experience gained.
	/// </summary>
	public class UserResultInfo : ColosseumData.UserResultInfo
	{
		public int exp;

		public UserResultInfo(IDictionary<string, object> data) : base(data)
		{
			object obj;
			if (data.TryGetValue("exp", out obj))
			{	// exp:int/experience gained
				exp = int.Parse(obj.ToString());
			}
		}
	}
}
