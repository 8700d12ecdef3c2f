using System.Collections.Generic;

namespace QuestData
{
	/// <summary>
	/// What clearing a quest gave: the player's rank result, each card's experience (and with the
	/// friend bonus), the party and support user, friend points and the contents opened.
	/// </summary>
	public class PlayClear
	{
		public UserResultInfo userInfo;
		public int cardGetExp;
		public List<ColosseumData.CharResultInfo> cardInfo = new List<ColosseumData.CharResultInfo>();
		public List<ColosseumData.CharResultInfo> cardInfoFriend = new List<ColosseumData.CharResultInfo>();
		public Party party;
		public SupportUser support;
		public int friendPlus;
		public List<string> openInfos = new List<string>();
	}
}
