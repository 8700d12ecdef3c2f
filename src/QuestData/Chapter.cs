using System.Collections.Generic;

namespace QuestData
{
	/// <summary>
	/// A chapter's parties for choosing the one to play with, and the one used last.
	/// </summary>
	public class Chapter
	{
		public List<Party> parties = new List<Party>();
		public int lastusepid;
	}
}
