using System.Collections.Generic;

namespace QuestData
{
	/// <summary>
	/// What clearing a quest gave, as the boss reply's "clear_info" sends it: the player's rank
	/// result, each card's experience (and with the friend bonus), the party and support user,
	/// friend points, the contents opened, the drops and the first-clear bonus.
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
		public List<BonusData.Item> drops = new List<BonusData.Item>();
		public BonusData.Item clearBonus;

		public PlayClear(Loaders loaders, IDictionary<string, object> data)
		{
			object obj;
			if (data.TryGetValue("user_info", out obj))
			{	// user_info:Dictionary/rank experience
				userInfo = new UserResultInfo(obj as IDictionary<string, object>);
			}
			if (data.TryGetValue("card_get_exp", out obj))
			{	// card_get_exp:int/experience per card
				cardGetExp = int.Parse(obj.ToString());
			}
			if (data.TryGetValue("card_info", out obj))
			{	// card_info:Array/in party order
				foreach (object card in obj as object[])
				{
					cardInfo.Add(new ColosseumData.CharResultInfo(card as IDictionary<string, object>));
				}
			}
			if (data.TryGetValue("card_info_friend", out obj))
			{	// card_info_friend:Array/with the friend bonus
				foreach (object card in obj as object[])
				{
					cardInfoFriend.Add(new ColosseumData.CharResultInfo(card as IDictionary<string, object>));
				}
			}
			if (data.TryGetValue("party", out obj))
			{
				party = new Party(loaders, obj as IDictionary<string, object>);
			}
			if (data.TryGetValue("user", out obj))
			{	// user:Dictionary/support user
				support = new SupportUser(loaders, obj as IDictionary<string, object>);
			}
			if (data.TryGetValue("friend_plus", out obj))
			{	// friend_plus:int/friend points
				friendPlus = int.Parse(obj.ToString());
			}
			if (data.TryGetValue("open_info", out obj))
			{	// open_info:Array/contents opened
				foreach (object info in obj as object[])
				{
					openInfos.Add(info.ToString());
				}
			}
			if (data.TryGetValue("drop_bonus_list", out obj))
			{	// drop_bonus_list:Array/drops
				foreach (object drop in obj as object[])
				{
					drops.Add(new BonusData.Item(loaders, drop as IDictionary<string, object>));
				}
			}
			if (data.TryGetValue("clear_bonus", out obj))
			{	// clear_bonus:Dictionary/first-clear bonus
				clearBonus = new BonusData.Item(loaders, obj as IDictionary<string, object>);
			}
		}
	}
}
