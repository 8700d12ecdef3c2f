using System.Collections.Generic;

namespace GuildBattle
{
	/// <summary>
	/// The guildbattle/status/ reply: rcode 0 while the battle goes on, and the status.
	/// </summary>
	public class BattleStatus
	{
		public int rcode;
		public GuildStatus status;

		public BattleStatus(IDictionary<string, object> data)
		{
			object obj;
			if (data.TryGetValue("rcode", out obj))
			{
				rcode = int.Parse(obj.ToString());
			}
			if (data.TryGetValue("status", out obj))
			{
				status = new GuildStatus(obj as IDictionary<string, object>);
			}
		}
	}
}
