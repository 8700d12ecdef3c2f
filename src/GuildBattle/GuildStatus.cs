using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace GuildBattle
{
	/// <summary>
	/// The running state of the battle: the guilds, the point moves and log lines since the last
	/// status, this player's party with each member's cool time, and the time left.
	/// </summary>
	public class GuildStatus
	{
		/// <summary>
		/// One party member: pid is sent when it is chosen to fight; cooltime runs from 0 up to 1,
		/// when the member is ready again.
		/// </summary>
		public class PartyInfo
		{
			public long pid;
			public float cooltime;

			public PartyInfo(IDictionary<string, object> data)
			{
				object obj;
				if (data.TryGetValue("pid", out obj))
				{
					pid = long.Parse(obj.ToString());
				}
				if (data.TryGetValue("cooltime", out obj))
				{
					cooltime = float.Parse(obj.ToString());
				}
			}
		}

		public List<GuildInfo> guild = new List<GuildInfo>();
		public List<MoveInfo> move = new List<MoveInfo>();
		public List<BattleLog> log = new List<BattleLog>();
		public List<PartyInfo> party = new List<PartyInfo>();

		/// <summary>
		/// Seconds left when the reply was read, and the time it was read at.
		/// </summary>
		private float remain;
		private float receivedTime;

		public GuildStatus(IDictionary<string, object> data)
		{
			object obj;
			if (data.TryGetValue("guild", out obj))
			{
				guild = (obj as object[]).Select(o => new GuildInfo(o as IDictionary<string, object>)).ToList();
			}
			if (data.TryGetValue("move", out obj))
			{
				move = (obj as object[]).Select(o => new MoveInfo(o as IDictionary<string, object>)).ToList();
			}
			if (data.TryGetValue("log", out obj))
			{
				log = (obj as object[]).Select(o => new BattleLog(o.ToString())).ToList();
			}
			if (data.TryGetValue("party", out obj))
			{
				party = (obj as object[]).Select(o => new PartyInfo(o as IDictionary<string, object>)).ToList();
			}
			if (data.TryGetValue("remain", out obj))
			{
				remain = float.Parse(obj.ToString());
			}
			receivedTime = Time.time;
		}

		/// <summary>
		/// Seconds left now; below 0 once the battle time is over.
		/// </summary>
		public float GetRemain()
		{
			return remain - (Time.time - receivedTime);
		}
	}
}
