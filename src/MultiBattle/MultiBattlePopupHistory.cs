using System.Collections.Generic;

namespace MultiBattle
{
	/// <summary>
	/// Popup listing the players the player has fought beside (POPUPTYPE.HISTORY, the popups'
	/// default type); a row opens the player's profile or sends a friend request. Close closes with
	/// an empty string.
	/// </summary>
	public class MultiBattlePopupHistory : MultiBattlePopupList<MemberData, MultiBattleHistoryItem>
	{
		protected override string url { get { return "multibattle/history/"; } }

		protected override IEnumerable<MemberData> ReadContents(IDictionary<string, object> param)
		{
			return ReadMembers(param, "histories");
		}

		protected override CharaData Favorite(MemberData data)
		{
			return data.favorite;
		}

		protected override void InitItem(MultiBattleHistoryItem item, CharacterIconAsset asset)
		{
			item.asset = asset;
		}

		protected override void SetData(MultiBattleHistoryItem item, MemberData data)
		{
			item.data = data;
		}
	}
}
