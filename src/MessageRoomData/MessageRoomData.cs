/*
 * Data classes for the message list and the chat room, each parsed from a server dictionary. A
 * missing key leaves a field at its default. Present values are converted through ToString and
 * Parse, so malformed numbers throw. SendUser fills its own fields and the inherited
 * character-icon fields, then queues its mid on the icon asset. The list and unread classes build
 * nested SendUser objects from their own dictionaries.
 */
using System.Collections.Generic;
using System.Linq;

namespace MessageRoomData
{
	/// <summary>
	/// Besides its own profile fields, it fills the inherited icon fields in CharData and queues
	/// the icon load while it is being built.
	/// </summary>
	public class SendUser : CharacterIconBase.Data
	{
		public long uid;

		public string name;

		public int rank;

		public bool isFriend;

		public int title1;

		public int title2;

		public TitleData titleData;

		public SendUser(CharacterIconAsset charIconAsset, IDictionary<string, object> data)
		{
			object obj;
			if (data.TryGetValue("uid", out obj))
			{
				this.uid = long.Parse(obj.ToString());
			}
			if (data.TryGetValue("name", out obj))
			{
				this.name = obj.ToString();
			}
			if (data.TryGetValue("rank", out obj))
			{
				this.rank = int.Parse(obj.ToString());
			}
			if (data.TryGetValue("isfriend", out obj))
			{
				// isFriend is true only when the value parses to 1; any other number gives false.
				this.isFriend = (int.Parse(obj.ToString()) == 1);
			}
			if (data.TryGetValue("title1", out obj))
			{
				this.title1 = int.Parse(obj.ToString());
			}
			if (data.TryGetValue("title2", out obj))
			{
				this.title2 = int.Parse(obj.ToString());
			}
			// Title lookup runs even when both title keys are missing, using 0 and 0.
			this.titleData = TitleData.GetTitle(this.title1, this.title2);
			this.CharData(data);
			// The mid is queued even when it stays 0 because the key was missing.
			charIconAsset.AddLoadMasterId(this.mid);
		}

		private void CharData(IDictionary<string, object> data)
		{
			object obj;
			if (data.TryGetValue("mid", out obj))
			{
				this.mid = long.Parse(obj.ToString());
			}
			if (data.TryGetValue("cid", out obj))
			{
				this.cid = obj.ToString();
			}
			if (data.TryGetValue("attr", out obj))
			{
				this.attr = int.Parse(obj.ToString());
			}
			if (data.TryGetValue("rare", out obj))
			{
				this.rare = int.Parse(obj.ToString());
			}
			if (data.TryGetValue("awake", out obj))
			{
				this.awake = int.Parse(obj.ToString());
			}
		}
	}

	public class UnreadMessageData
	{
		public SendUser sendUser;

		public int num;

		public long date;

		public UnreadMessageData(CharacterIconAsset charIconAsset, IDictionary<string, object> data)
		{
			object obj;
			if (data.TryGetValue("num", out obj))
			{
				this.num = int.Parse(obj.ToString());
			}
			if (data.TryGetValue("date", out obj))
			{
				this.date = long.Parse(obj.ToString());
			}
			// Without a "cuser" entry, sendUser stays null.
			if (data.TryGetValue("cuser", out obj))
			{
				this.sendUser = new MessageRoomData.SendUser(charIconAsset, obj as IDictionary<string, object>);
			}
		}
	}

	public class UnreadMessageDataList
	{
		public List<UnreadMessageData> users = new List<UnreadMessageData>();

		public UnreadMessageDataList(CharacterIconAsset charIconAsset, IDictionary<string, object> data)
		{
			object obj;
			if (data.TryGetValue("users", out obj))
			{
				// Each array element becomes an UnreadMessageData; the surrounding query passes
				// them through unchanged. A missing "users" key keeps the empty list.
				this.users = (from o in (obj as object[]).Select(delegate(object o)
				{
					UnreadMessageData result;
					result = new UnreadMessageData(charIconAsset, o as IDictionary<string, object>);
					return result;
				})
				select o).ToList<UnreadMessageData>();
			}
		}
	}

	public class MessageData
	{
		public long uid;

		public string msg;

		public string date;

		/// <summary>
		/// size and pos are not parsed; MessageItem.SetupSize fills them with the row height and
		/// the row's top offset.
		/// </summary>
		public int size;

		public float pos;

		/// <summary>
		/// Used for live socket messages, whose fields are set directly by the caller.
		/// </summary>
		public MessageData()
		{
		}

		public MessageData(IDictionary<string, object> data)
		{
			object obj;
			if (data.TryGetValue("uid", out obj))
			{
				this.uid = long.Parse(obj.ToString());
			}
			if (data.TryGetValue("msg", out obj))
			{
				this.msg = obj.ToString();
			}
			if (data.TryGetValue("date", out obj))
			{
				this.date = obj.ToString();
			}
		}
	}
}
