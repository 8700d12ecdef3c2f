using System.Collections.Generic;

namespace GuildData
{
	/// <summary>
	/// The "guildlock" part of a guild reply: while the guild is locked, the popups show the
	/// server's message instead of their own result text.
	/// </summary>
	public class LockStatus
	{
		public bool locked;

		public string message = string.Empty;

		public LockStatus(IDictionary<string, object> data)
		{
			object obj;
			if (data.TryGetValue("locked", out obj))
			{
				locked = int.Parse(obj.ToString()) == 1;
			}
			if (data.TryGetValue("message", out obj))
			{
				message = obj.ToString();
			}
		}
	}
}
