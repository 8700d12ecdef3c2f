/*
 * Fills one row of a friend invite list from a MemberData and passes its invite button press to
 * whoever set onCkickInvite. Setting data rebuilds the icon, title, labels and friend mark, or
 * clears them all for null. invited swaps the button for a mask panel.
 */
using UnityEngine;
using ProtocolService;

namespace MultiBattle
{
	public class MultiBattleFriendItem : MonoBehaviour
	{
		public delegate void OnClickInvite( MultiBattleFriendItem item );

		//////////////////////////////////////////////////////////////////////
		// InspectorにEditorにDelegate登録箇所を作る
		//////////////////////////////////////////////////////////////////////
		public OnClickInvite onCkickInvite;

		[SerializeField]
		CharacterIconBase						icon;

		[SerializeField]
		Commons.UserTitlePrefab					title;

		[SerializeField]
		UILabel									nameLabel;

		[SerializeField]
		UILabel									rankLabel;

		[SerializeField]
		UILabel									timeLabel;

		[SerializeField]
		UISprite								friendSprite;

		[SerializeField]
		Commons.LongTap							friendButton;

		[SerializeField]
		GameObject								maskPanel;

		/// <summary>
		/// Passed to icon.Init at the moment data is set, so assign it before data.
		/// </summary>
		public CharacterIconAsset				asset;

		private bool _invited = false;
		public bool invited
		{
			get { return _invited; }
			// Shows the button only while not invited and the mask only while invited, so exactly
			// one of the two is visible.
			set { _invited = value; friendButton.gameObject.SetActive( !_invited ); maskPanel.SetActive( _invited ); }
		}

		MemberData								_data;
		public MemberData data
		{
			get
			{
				return _data;
			}
			set
			{
				_data = value;

				if (_data != null)
				{
					icon.Init( _data.favorite, asset );
					icon.onClickCallback = OnClickIcon;
					
					title.Init( _data.title1, _data.title2 );
					nameLabel.text = _data.uname;
					rankLabel.text = _data.level.ToString();
					// lastplay is shown in its largest whole unit, read as minutes. For example,
					// 45 gives 45 plus the minutes text, 150 gives 150/60 = 2 plus the hours text,
					// and 3000 gives 3000/1440 = 2 plus the days text.
					if( _data.lastplay < 60 )
					{
						timeLabel.text = _data.lastplay.ToString() + Localization.Get( "FRND_LASTPLAY_MINITES" );
					}
					else if ( _data.lastplay < (24 * 60) )
					{
						timeLabel.text = (_data.lastplay / 60).ToString() + Localization.Get( "FRND_LASTPLAY_HOURS" );
					}
					else
					{
						timeLabel.text = (_data.lastplay / (24 * 60)).ToString() + Localization.Get( "FRND_LASTPLAY_DAYS" );
					}

					switch( _data.friend )
					{
					case 2:
						friendSprite.spriteName = "user_data_friend_on";
						friendSprite.MakePixelPerfect();
						break;
					case 1:
						friendSprite.spriteName = "user_data_friend_on_light";
						friendSprite.MakePixelPerfect();
						break;
					default:
						friendSprite.spriteName = null;
						break;
					}

					// The button is enabled only when friend is 0. invited then decides whether
					// the button is shown at all.
					friendButton.isEnabled = ( _data.friend == 0 );
					invited = data.invited;
				}
				else
				{
					icon.Init( null, asset );
					icon.onClickCallback = null;

					title.Init( 0, 0 );
					nameLabel.text = string.Empty;
					rankLabel.text = "-";
					timeLabel.text = string.Empty;
					friendSprite.spriteName = null;
					friendButton.isEnabled = false;
					invited = false;
				}
			}
		}

		void OnClickIcon( CharacterIconBase icon )
		{
			if( _data != null && _data.isEnable )
				SceneManager.instance.AddScene( SceneId.CharacterProfile, _data.uid );
		}

		/// <summary>
		/// Does nothing if no handler is registered. The handler receives this row, so it can read
		/// data and set invited.
		/// </summary>
		public void OnClickFriend()
		{
			if( onCkickInvite != null )
				onCkickInvite( this );
		}
	}
}
