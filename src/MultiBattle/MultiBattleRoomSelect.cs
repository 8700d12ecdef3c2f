/*
 * Lets the player choose between creating and finding a room. create marks the player as owner and
 * goes to mode select, find marks them as member and goes to room find, and return goes home. The
 * title sprite follows roomType.
 */
using UnityEngine;

namespace MultiBattle
{
	public class MultiBattleRoomSelect : MultiBattlePanel
	{
		[SerializeField] private AssetBundleLoader loader;
		[SerializeField] private UISprite titleSprite;

		public override bool IsReady()
		{
			return true;	// 画像ロードが不要
		}

		public override void OnLoadAsset()
		{
		}

		public override void OnActive()
		{
			// The PRIVATE type shows the friend title, and every other type shows the other title.
			if (roomType == ROOMTYPE.PRIVATE) {
				titleSprite.spriteName = "multi_btn_friend";
			}
			else {
				titleSprite.spriteName = "multi_btn_other";
			}

		}

		public void OnPressButton(GameObject go)
		{
			switch (go.name)
			{
			case "create":
				roomOwner = OWNERSHIP.OWNER;
				SetContent(CONTENT.MODESELECT);
				break;
			case "find":
				roomOwner = OWNERSHIP.MEMBER;
				SetContent(CONTENT.ROOMFIND);
				break;
			case "return":
				SetContent(CONTENT.HOME);
				break;
			}
		}

		public override void OnInActive()
		{
		}
	}
}
