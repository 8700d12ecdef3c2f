using System.Collections.Generic;

namespace GuildBattle
{
	/// <summary>
	/// A guild member in the battle: party characters, name, wins, points, and whether the member
	/// has entered.
	/// </summary>
	public class MemberInfo
	{
		public string name = string.Empty;
		public int wins;
		public long point;
		public bool entry;
		public List<CharacterIconBase.Data> chara = new List<CharacterIconBase.Data>();
	}
}
