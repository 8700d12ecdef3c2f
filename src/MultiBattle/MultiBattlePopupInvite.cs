using System.Collections.Generic;

namespace MultiBattle
{
	/// <summary>
	/// Popup listing the rooms the player is invited to; picking one opens the multi battle ready
	/// panel with that room id, which joins the room.
	/// </summary>
	public class MultiBattlePopupInvite : MultiBattlePopupList<RoomData, MultiBattleInviteRoomItem>
	{
		/// <summary>The popup list of MultiBattlePopup finds this popup by its type.</summary>
		public MultiBattlePopupInvite()
		{
			popupType = POPUPTYPE.INVITE;
		}

		public class Param
		{
		}

		protected override string url { get { return "multibattle/invite/"; } }

		protected override IEnumerable<RoomData> ReadContents(IDictionary<string, object> param)
		{
			return new RoomListData(param).rooms;
		}

		protected override CharaData Favorite(RoomData data)
		{
			return data.favorite;
		}

		protected override void InitItem(MultiBattleInviteRoomItem item, CharacterIconAsset asset)
		{
			item.asset		= asset;
			item.onClick	= OnClickItem;
		}

		protected override void SetData(MultiBattleInviteRoomItem item, RoomData data)
		{
			item.data = data;
		}

		private void OnClickItem(MultiBattleInviteRoomItem item)
		{
			if (item.data == null || item.data.roomid == 0)
				return;

			var roomid = item.data.roomid.ToString();
			Close(roomid);
			// The ready panel takes a room id string as an invitation and joins that room.
			MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.MultiBattle, new BootParam(MultiBattlePanel.CONTENT.BATTLEREADY, roomid));
		}
	}
}
