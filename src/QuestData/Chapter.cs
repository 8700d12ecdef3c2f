using System.Collections.Generic;

namespace QuestData
{
	/// <summary>
	/// A chapter's parties for choosing the one to play with, and the one used last, as the chapter's
	/// area reply (quest/ with its qcid) sends them.
	/// </summary>
	public class Chapter
	{
		public List<Party> parties = new List<Party>();
		public int lastusepid;

		public Chapter(Loaders loaders, IDictionary<string, object> data)
		{
			object obj;
			if (data.TryGetValue("parties", out obj))
			{	// partyInfoArray
				foreach (IDictionary<string, object> party in obj as object[])
				{
					parties.Add(new Party(loaders, party));
				}
			}
			if (data.TryGetValue("lastusepid", out obj))
			{	// int party no
				lastusepid = int.Parse(obj.ToString());
			}
		}
	}
}
