using System.Collections.Generic;

namespace GuildBattle
{
	/// <summary>
	/// A guild effect (miracle): its id (sent to start it), name, description and MP cost per MP
	/// kind.
	/// </summary>
	public class EffectInfo
	{
		public int efid;
		public string name = string.Empty;
		public string desc = string.Empty;
		public IDictionary<int, long> mps = new Dictionary<int, long>();

		public EffectInfo(IDictionary<string, object> data)
		{
			object obj;
			if (data.TryGetValue("efid", out obj))
			{
				efid = int.Parse(obj.ToString());
			}
			if (data.TryGetValue("name", out obj))
			{
				name = obj.ToString();
			}
			if (data.TryGetValue("desc", out obj))
			{
				desc = obj.ToString();
			}
			if (data.TryGetValue("mps", out obj))
			{
				mps = BattleEntry.ReadMps(obj);
			}
		}
	}
}
