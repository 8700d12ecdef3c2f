using System.Collections.Generic;

namespace GuildBattle
{
	/// <summary>
	/// A guild effect (miracle): its name, description and MP cost per MP kind.
	/// </summary>
	public class EffectInfo
	{
		public string name = string.Empty;
		public string desc = string.Empty;
		public IDictionary<int, long> mps = new Dictionary<int, long>();
	}
}
