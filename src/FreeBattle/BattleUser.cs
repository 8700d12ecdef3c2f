/*
 * Shows one user as a list row: setting data fills the icon, titles, name, level and guild labels,
 * and a button press hands the row back through onClick. asset must be set before data, because
 * the setter passes it to the icon.
 */
using UnityEngine;

namespace FreeBattle
{
	/// <summary>
	/// One row of the user list: favourite icon, titles, name, level and guild.
	/// </summary>
	public class BattleUser : MonoBehaviour
	{
		public delegate void OnClick(BattleUser item);
		public OnClick onClick;

		[SerializeField]
		private CharacterIconBase icon;

		[SerializeField]
		private Commons.UserTitlePrefab titlePrefab;

		[SerializeField]
		private UILabel nameLabel;

		[SerializeField]
		private UILabel levelLabel;

		[SerializeField]
		private UILabel guildLabel;

		[HideInInspector]
		public CharacterIconAsset asset;

		private UserData _data;

		public UserData data
		{
			get
			{
				return _data;
			}
			set
			{
				_data = value;
				// A null user keeps whatever the labels and icon showed before.
				if (_data != null)
				{
					icon.Init(_data.favorite, asset, null);
					icon.userID = _data.uid;
					icon.profile = CharacterIconBase.PROFILE.TAP;

					titlePrefab.Init(_data.title1, _data.title2);
					nameLabel.text = _data.uname;
					levelLabel.text = _data.level.ToString();
					guildLabel.text = _data.guildname;
				}
			}
		}

		public void OnPressButton()
		{
			if (onClick != null)
			{
				onClick(this);
			}
		}
	}
}
