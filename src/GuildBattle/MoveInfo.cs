using System.Collections.Generic;

namespace GuildBattle
{
	/// <summary>
	/// Points that went from one guild to another since the last status.
	/// </summary>
	public class MoveInfo
	{
		public long from;
		public long to;

		public MoveInfo(IDictionary<string, object> data)
		{
			object obj;
			if (data.TryGetValue("from", out obj))
			{
				from = long.Parse(obj.ToString());
			}
			if (data.TryGetValue("to", out obj))
			{
				to = long.Parse(obj.ToString());
			}
		}
	}
}
