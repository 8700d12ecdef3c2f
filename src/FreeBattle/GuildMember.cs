/*
 * Displays one guild member row and reports taps on it. Setting data fills the icon, role mark,
 * titles, name, level, friend mark and a description line that depends on the sort. Because of
 * this, asset and sortType must be set before data. OnPressButton passes the row to onClick.
 */
using System;
using UnityEngine;

namespace FreeBattle
{
	public class GuildMember : MonoBehaviour
	{
		public delegate void OnClick(GuildMember item);
		public OnClick onClick;

		[SerializeField]
		private CharacterIconBase icon;

		[SerializeField]
		private UISprite mark;

		[SerializeField]
		private Commons.UserTitlePrefab titlePrefab;

		[SerializeField]
		private UILabel name;

		[SerializeField]
		private UILabel level;

		[SerializeField]
		private UISprite friend;
		
		[SerializeField]
		private UILabel sortDesc;

		[HideInInspector]
		public CharacterIconAsset asset;


		[HideInInspector]
		public SortMenu.GUILD_TYPE sortType;
		
		
		private GuildMemberData _data;

		public GuildMemberData data
		{
			get
			{
				return (_data);
			}
			set
			{
				_data = value;
				if (_data != null)
				{
					// The icon draws from asset, which the owner must have set beforehand.
					icon.Init(_data.favcard, asset, null);


					icon.userID = _data.uid.ToString();

					icon.profile = CharacterIconBase.PROFILE.TAP;

					// Positions 1 and 2 pick their mark sprites; any other value clears the
					// sprite.
					switch( _data.position )
					{
					case 1:
						mark.spriteName = "guild_obj_master";
						mark.MakePixelPerfect();
						break;
					case 2:
						mark.spriteName = "guild_obj_sub";
						mark.MakePixelPerfect();
						break;
					default:
						mark.spriteName = null;
						break;
					}

					titlePrefab.Init(_data.title1, _data.title2);
					name.text = _data.name;
					level.text = _data.level.ToString();

					// Friend values 2 and 1 pick different sprites; any other value clears it.
					switch (_data.friend)
					{
					case 2:
						friend.spriteName = "user_data_friend_on";
						friend.MakePixelPerfect();
						break;
					case 1:
						friend.spriteName = "user_data_friend_on_light";
						friend.MakePixelPerfect();
						break;
					default:
						friend.spriteName = null;
						break;
					}
					var lastlogin = UnixTime.FromUnixTime(data.lastlogin);

					var joindt = UnixTime.FromUnixTime(data.joindt);

					    // The description follows the list's sort type; USER_RANK shares the
					    // last-login text, and any type not listed falls through to the join date.
					    switch (sortType)
					    {
						    case SortMenu.GUILD_TYPE.LAST_LOGIN:
							case SortMenu.GUILD_TYPE.USER_RANK:
							{
								// 最後にログインした日時
								var span = TimeSpan.FromSeconds((long)(DateTime.Now - lastlogin).TotalSeconds);
								// Elapsed time is shown in its largest unit: 1 day 5 hours gives
								// the day format with 1, and 3 hours 20 minutes gives the hours
								// format with 3.
								if (span.Days > 0)
								{
									sortDesc.text = Localization.Format("GLD_MEMBER_LOGIN_DAYS_FORMAT", span.Days);
								}
								else if (span.Hours > 0)
								{
									sortDesc.text = Localization.Format("GLD_MEMBER_LOGIN_HOURS_FORMAT", span.Hours);
								}
								else
								{
									var mins = span.Minutes;
									// Anything under one minute, such as 40 seconds, would show 0,
									// so it is raised to 1.
									if (mins == 0)
									{
										mins = 1;
									}
									sortDesc.text = Localization.Format("GLD_MEMBER_LOGIN_MINUTES_FORMAT", mins);
								}
								break;
							}

						case SortMenu.GUILD_TYPE.USER_POWER:
							sortDesc.text = Localization.Format("GLD_MEMBER_POWER_FORMAT", data.bpt);
							break;

						default:	// case SortMenu.GUILD_TYPE.JOIN_DATE)
						{
							// 参加日時
							sortDesc.text = Localization.Format("GLD_MEMBER_JOIN_DATE_FORMAT", joindt.Year, joindt.Month, joindt.Day);
							break;
						}
					    }
				}
			}
		}

		/// <summary>
		/// 押下したときのコールバック
		/// </summary>
		public void OnPressButton()
		{
			// Does nothing when no onClick is registered.
			if (onClick != null)
			{
				onClick(this);
			}
		}
	}
}
