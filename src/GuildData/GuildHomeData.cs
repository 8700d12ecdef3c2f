using System.Collections.Generic;
using System.Linq;

namespace GuildData
{
	/// <summary>
	/// The player's guild as the guild home shows it: its id, its members and the members who have
	/// left (the chat still names them), and the chat popup's stamp settings. Each member's icon is
	/// queued on the loaders as it is read.
	/// </summary>
	public class GuildHomeData
	{
		public string gid = string.Empty;

		public List<GuildMember> guildMembers = new List<GuildMember>();

		public List<GuildMember> leavedMembers = new List<GuildMember>();

		internal Commons.ChatRoomPopupPrefab.BootParam chatBootParam;

		public GuildHomeData(BonusData.Loaders loaders, IDictionary<string, object> data)
		{
			object obj;
			if (data.TryGetValue("gid", out obj))
			{
				gid = obj.ToString();
			}
			SetGuildMemberInfo(loaders, data);
			chatBootParam = new Commons.ChatRoomPopupPrefab.BootParam(data);
		}

		/// <summary>
		/// Replaces the member lists with those of a guild/member/ reply (or of the guild info); a
		/// list whose key is absent is kept.
		/// </summary>
		public void SetGuildMemberInfo(BonusData.Loaders loaders, IDictionary<string, object> data)
		{
			object obj;
			if (data.TryGetValue("members", out obj))
			{
				guildMembers = ReadMembers(loaders, obj);
			}
			if (data.TryGetValue("leaved", out obj))
			{
				leavedMembers = ReadMembers(loaders, obj);
			}
		}

		private static List<GuildMember> ReadMembers(BonusData.Loaders loaders, object list)
		{
			return (list as object[]).Select(o =>
			{
				GuildMember member = new GuildMember(o as IDictionary<string, object>);
				loaders.iconAsset.AddLoadMasterId(member.mid);
				return member;
			}).ToList();
		}
	}
}
