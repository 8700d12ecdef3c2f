/*
 * Reads an opponent from one server dictionary into its own fields and the icon fields it inherits
 * (mid, attr, rare, awake). A key that is absent keeps the field's default, so name stays null
 * rather than empty. uid and mid are parsed as long and the rest as int, and a value that does not
 * parse throws.
 */
using System.Collections.Generic;

namespace ColosseumData
{
	/// <summary>
	/// An opponent (or a side of a history row): the user, the leader's icon data and the party
	/// power.
	/// </summary>
	public class User : CharacterIconBase.Data
	{
		public long uid;
		public string name;
		public int rank;
		public int title1;
		public int title2;
		public int friend;
		public int bpt;
		public int type;
		public int mainpid;

		/// <summary>
		/// Leaves every field at its default and queues no icon.
		/// </summary>
		public User()
		{
		}

		public User(CharacterIconAsset iconAsset, IDictionary<string, object> data)
		{
			object obj;

			if (data.TryGetValue("uid", out obj)) {
				uid = long.Parse(obj.ToString());
			}

			if (data.TryGetValue("name", out obj)) {
				name = obj.ToString();
			}

			if (data.TryGetValue("rank", out obj)) {
				rank = int.Parse(obj.ToString());
			}

			if (data.TryGetValue("title1", out obj)) {
				title1 = int.Parse(obj.ToString());
			}

			if (data.TryGetValue("title2", out obj)) {
				title2 = int.Parse(obj.ToString());
			}

			if (data.TryGetValue("friend", out obj)) {
				friend = int.Parse(obj.ToString());
			}

			if (data.TryGetValue("bpt", out obj)) {
				bpt = int.Parse(obj.ToString());
			}

			if (data.TryGetValue("type", out obj)) {
				type = int.Parse(obj.ToString());
			}

			if (data.TryGetValue("mainpid", out obj)) {
				mainpid = int.Parse(obj.ToString());
			}

			// Any mid given is queued on iconAsset, 0 included, unlike TopUser's favourite card,
			// which skips 0.
			if (data.TryGetValue("mid", out obj)) {
				mid = long.Parse(obj.ToString());
				iconAsset.AddLoadMasterId(mid);
			}

			if (data.TryGetValue("attr", out obj)) {
				attr = int.Parse(obj.ToString());
			}

			if (data.TryGetValue("rare", out obj)) {
				rare = int.Parse(obj.ToString());
			}

			if (data.TryGetValue("awake", out obj)) {
				awake = int.Parse(obj.ToString());
			}
		}
	}
}
