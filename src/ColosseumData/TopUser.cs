/*
 * Builds the event's top player from the server's top_user dictionary. Each key that is present
 * overwrites its field, so a missing key leaves an empty string or zero. Numbers go through
 * int.Parse, which throws on a value that is not an integer. A favourite card, when given, also
 * queues its icon on the shared loaders.
 */
using System.Collections.Generic;

namespace ColosseumData
{
	/// <summary>
	/// The event's top player shown on the colosseum top in SHINOU mode, with the challenges left
	/// against them.
	/// </summary>
	public class TopUser
	{
		public string uid = string.Empty;
		public string name = string.Empty;
		public string gname = string.Empty;
		public int rank;
		public int point;
		public int title1;
		public int title2;
		public int count;
		public CharacterIconBase.Data favcard;

		public TopUser(BonusData.Loaders loaders, IDictionary<string, object> data)
		{
			object obj;

			if (data.TryGetValue("uid", out obj)) {
				uid = obj.ToString();
			}

			if (data.TryGetValue("name", out obj)) {
				name = obj.ToString();
			}

			if (data.TryGetValue("gname", out obj)) {
				gname = obj.ToString();
			}

			if (data.TryGetValue("rank", out obj)) {
				rank = int.Parse(obj.ToString());
			}

			if (data.TryGetValue("point", out obj)) {
				point = int.Parse(obj.ToString());
			}

			if (data.TryGetValue("title1", out obj)) {
				title1 = int.Parse(obj.ToString());
			}

			if (data.TryGetValue("title2", out obj)) {
				title2 = int.Parse(obj.ToString());
			}

			if (data.TryGetValue("count", out obj)) {
				count = int.Parse(obj.ToString());
			}

			if (data.TryGetValue("favcard", out obj) && obj != null) {
				favcard = new CharacterIconBase.Data(obj as IDictionary<string, object>);
				// A mid of 0 has no card to draw, so nothing is queued, though favcard is still
				// kept.
				if (favcard.mid != 0) {
					loaders.iconAsset.AddLoadMasterId(favcard.mid);
				}
			}
		}
	}
}
