using System.Collections.Generic;

namespace GuildBattle
{
	/// <summary>
	/// The guildbattle/battle/ reply: rcode 0 when the battle was fought, and its direction for
	/// the battle player.
	/// </summary>
	public class BattleExecute
	{
		public int rcode;
		public BattleData.BattleDirection direct;

		public BattleExecute(IDictionary<string, object> data)
		{
			object obj;
			if (data.TryGetValue("rcode", out obj))
			{
				rcode = int.Parse(obj.ToString());
			}
			if (data.TryGetValue("battle", out obj))
			{
				direct = new BattleData.BattleDirection(obj as IDictionary<string, object>);
			}
		}
	}
}
