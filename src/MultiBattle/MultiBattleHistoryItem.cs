/*
 * Fills one row listing another player from a MemberData and lets the player send that member a
 * friend request. It shows a guild name on top of the fields a friend row shows. Clicking the icon
 * opens the member's profile. OnClickFriend posts the request, turns the server's "status" into an
 * alert message and opens the alert scene.
 */
using UnityEngine;
using System.Collections;
using ProtocolService;
using System.Collections.Generic;

namespace MultiBattle
{
	public class MultiBattleHistoryItem : MonoBehaviour
	{
		[SerializeField]
		CharacterIconBase						icon;

		[SerializeField]
		Commons.UserTitlePrefab					title;

		[SerializeField]
		UILabel									nameLabel;

		[SerializeField]
		UILabel									gnameLabel;

		[SerializeField]
		UILabel									rankLabel;

		[SerializeField]
		UILabel									timeLabel;

		[SerializeField]
		UISprite								friendSprite;

		[SerializeField]
		Commons.LongTap							friendButton;

		/// <summary>
		/// Passed to icon.Init at the moment data is set, so assign it before data.
		/// </summary>
		public CharacterIconAsset				asset;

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
					// A null or empty gname shows the not-belonging text instead of a blank label.
					gnameLabel.text = string.IsNullOrEmpty( _data.gname ) ? Localization.Get( "GLD_NOT_BELONG" ) : _data.gname;
					rankLabel.text = _data.level.ToString();
					// Same minute, hour and day split as a friend row. For example, 59 stays in
					// minutes, 60 becomes 1 plus the hours text, and 1439 becomes 23 plus the
					// hours text.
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

					// Requests can be sent only when friend is 0. Values 1 and 2 show a mark and
					// disable the button.
					friendButton.isEnabled = ( _data.friend == 0 );
				}
				else
				{
					icon.Init( null, asset );
					icon.onClickCallback = null;

					title.Init( 0, 0 );
					nameLabel.text = string.Empty;
					gnameLabel.text = string.Empty;
					rankLabel.text = "-";
					timeLabel.text = string.Empty;
					friendSprite.spriteName = null;
					friendButton.isEnabled = false;
				}
			}
		}

		void OnClickIcon( CharacterIconBase icon )
		{
			// Profiles open only for members whose isEnable is true.
			if( _data != null && _data.isEnable )
				SceneManager.instance.AddScene( SceneId.CharacterProfile, _data.uid );
		}

		public void OnClickFriend()
		{
			// Sends no request for an absent or disabled member.
			if( _data == null || !_data.isEnable )
				return;

			DefaultService service = new DefaultService ();
			service.url = "friend/appreq/";
			service.request.param.Add( "friendid", _data.uid );
			service.onRecieveResponse += delegate( ProtocolServiceBase response )
			{
				IDictionary<string,object> param = response.responseObject.param;
				// 現状の状態    0:申請する, 1:申請中, 2:申請承認して下さい, 3:申請上限を超えている, 4:前回申請してから24時間経過してない、5:SNSバインドのないユーザ
				int status = 0;
				object obj;
				// A response without "status" counts as 0 and shows the applied message.
				if( param.TryGetValue( "status", out obj ) )
					status = int.Parse( obj.ToString() );

				switch( status )
				{
				case 0: // 申請
					// Status 0 builds its text from the member's name and a newline. Status 5 and
					// any unlisted value fall to the generic error text.
					Alert.cautionDesc = Localization.Format( "FRND_APPLY_FORMAT", _data.uname, System.Environment.NewLine );
					break;
				case 1: // すでに申請中
					Alert.cautionDesc = Localization.Get( "FRND_REGISTER_ALREADY" );
					break;
				case 2: // 相手から申請されてあり。
					Alert.cautionDesc = Localization.Get( "FRND_MAX_MYSELF" );
					break;
				case 3: // フレンド数上限の取れない
					Alert.cautionDesc = Localization.Get( "FRND_MAX_OTHER" );
					break;
				case 4: // 申請禁止時間内
					Alert.cautionDesc = Localization.Get( "FRND_APPLY_PERIOD" );
					break;
				default:
					Alert.cautionDesc = Localization.Get( "FRND_APPLY_ERROR" );
					break;
				}

				// Runs for every status, after cautionDesc has been set above.
				SceneManager.instance.AddScene( SceneId.Alert );
			};
			// Sends the request; the handler above runs only when the response arrives.
			ProtocolManager.Request( service );
		}
	}
}
