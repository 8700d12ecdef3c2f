using System.Collections.Generic;

namespace MultiBattle
{
	/// <summary>
	/// Popup listing the friends that can be invited to the room; inviting one closes with that
	/// friend's uid, Close with an empty string.
	/// </summary>
	public class MultiBattlePopupFriend : MultiBattlePopupList<MemberData, MultiBattleFriendItem>
	{
		/// <summary>The popup list of MultiBattlePopup finds this popup by its type.</summary>
		public MultiBattlePopupFriend()
		{
			popupType = POPUPTYPE.FRIEND;
		}

		public class Param
		{
		}

		protected override string url { get { return "multibattle/friend/"; } }

		protected override IEnumerable<MemberData> ReadContents(IDictionary<string, object> param)
		{
			return ReadMembers(param, "friends");
		}

		protected override CharaData Favorite(MemberData data)
		{
			return data.favorite;
		}

		protected override void InitItem(MultiBattleFriendItem item, CharacterIconAsset asset)
		{
			item.asset		= asset;
			item.onCkickInvite	= OnClickInvite;
		}

		protected override void SetData(MultiBattleFriendItem item, MemberData data)
		{
			item.data = data;
		}

		private void OnClickInvite(MultiBattleFriendItem item)
		{
			if (item.data != null && item.data.isEnable)
				Close(item.data.uid);
		}
	}
}
