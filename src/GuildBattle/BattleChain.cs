using System.Collections.Generic;

namespace GuildBattle
{
	/// <summary>
	/// The guildbattle/chain/ reply: rcode 0 when the chain attack was made.
	/// </summary>
	public class BattleChain
	{
		public int rcode;

		public BattleChain(IDictionary<string, object> data)
		{
			object obj;
			if (data.TryGetValue("rcode", out obj))
			{
				rcode = int.Parse(obj.ToString());
			}
		}
	}
}
