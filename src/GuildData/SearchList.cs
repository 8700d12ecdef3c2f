using System.Collections.Generic;

namespace GuildData
{
	/// <summary>
	/// One guild of a search result: its id, name, level, the members' average level, its policy,
	/// and its master, whose favourite character is queued on the loaders for the row icon.
	/// </summary>
	public class SearchList
	{
		/// <summary>
		/// The guild master: the favourite character's icon data and the master's name.
		/// </summary>
		public class Master : CharacterIconBase.Data
		{
			public string userName = string.Empty;

			public Master(IDictionary<string, object> data) : base(data)
			{
				object obj;
				if (data.TryGetValue("name", out obj))
				{
					userName = obj.ToString();
				}
			}
		}

		public string guildId = string.Empty;

		public string guildName = string.Empty;

		public string guildLevel = string.Empty;

		public int averageLevel;

		public GuildPolicyData policy = new GuildPolicyData();

		public Master guildMaster;

		public SearchList(BonusData.Loaders loaders, IDictionary<string, object> data)
		{
			object obj;
			if (data.TryGetValue("gid", out obj))
			{
				guildId = obj.ToString();
			}
			if (data.TryGetValue("name", out obj))
			{
				guildName = obj.ToString();
			}
			if (data.TryGetValue("level", out obj))
			{
				guildLevel = obj.ToString();
			}
			if (data.TryGetValue("avglevel", out obj))
			{
				averageLevel = int.Parse(obj.ToString());
			}
			if (data.TryGetValue("policy_param", out obj))
			{
				policy.policyParam = int.Parse(obj.ToString());
			}
			if (data.TryGetValue("policy_battle", out obj))
			{
				policy.policyBattle = int.Parse(obj.ToString());
			}
			if (data.TryGetValue("policy_tension", out obj))
			{
				policy.policyTension = int.Parse(obj.ToString());
			}
			if (data.TryGetValue("policy_chat", out obj))
			{
				policy.policyChat = int.Parse(obj.ToString());
			}
			if (data.TryGetValue("master", out obj))
			{
				guildMaster = new Master(obj as IDictionary<string, object>);
				loaders.iconAsset.AddLoadMasterId(guildMaster.mid);
			}
		}
	}
}
