/*
 * Displays one room in the room list. Setting data fills the level sprite, the name, the area, the
 * owner and the favorite-character icon. Pressing the row forwards the item to onClick, and
 * tapping the icon opens a profile scene. Assigning null changes only _data, so the labels keep
 * their earlier text.
 */
using UnityEngine;

namespace MultiBattle
{
	public class MultiBattleRoomItem : MonoBehaviour
	{
		public delegate void OnClickItem(MultiBattleRoomItem item);
		public MultiBattleRoomItem.OnClickItem onClick;

		[SerializeField] UISprite		typeSprite;
		[SerializeField] UILabel		areaLabel;
		[SerializeField] UILabel		nameLabel;
		[SerializeField] UILabel		ownerLabel;
		[SerializeField] CharacterIconBase	icon;

		public CharacterIconAsset asset;
		private RoomData	_data;
		public RoomData data
		{
			get { return _data; }
			set
			{
				_data = value;
				if (_data != null)
				{
					typeSprite.spriteName	= string.Format("multi_imgtxt_{0:00}", _data.level);
					typeSprite.MakePixelPerfect();
					nameLabel.text = _data.name;
					areaLabel.text = _data.areaname;

					// The icon gets real data and a tap handler only when mid resolves to a master
					// character; otherwise it is initialised with null and tapping does nothing.
					var cMaster = MonoSingleton<DataManager>.instance.GetCharacter(data.favorite.mid);
					if (cMaster != null)
					{
						var iconData = new CharacterIconBase.Data();
						iconData.mid = _data.favorite.mid;
						iconData.rare = _data.favorite.rare;
						iconData.attr = _data.favorite.attr;
						iconData.awake = _data.favorite.awake;
						icon.Init(iconData, asset);
						icon.onClickCallback = this.OnPressIcon;
					}
					else {
						icon.Init(null, asset);
						icon.onClickCallback = null;
					}
					ownerLabel.text = _data.owner;
				}
			}
		}

		public void OnPressIcon(CharacterIconBase icon)
		{
			if (_data != null && _data.roomid != 0) {
				// The scene receives the roomid as a string, and a roomid of 0 opens nothing.
				MonoSingleton<SceneManager>.instance.AddScene(SceneId.CharacterProfile, _data.roomid.ToString());
			}
		}

		public void OnPressButton()
		{
			if (onClick != null)
				onClick(this);
		}
	}
}
