/*
 * Setting data fills every widget of the row from one ResultData, so a row can be reused for
 * another member or cleared with null. Tapping the icon opens that member's profile scene. The
 * friend button only passes the row itself to onPressFriend, leaving the request to whoever set
 * that delegate.
 */
using UnityEngine;
using Commons;

namespace MultiBattle
{
	/// <summary>
	/// One member's row on the result panel: who played, whether the fight was won, and a friend
	/// request button for members who are neither the player nor already friends.
	/// </summary>
	public class PlayerResult : MonoBehaviour
	{
		public delegate void OnPressFriend(PlayerResult item);

		public OnPressFriend	onPressFriend;

		[SerializeField] private CharacterIconBase	icon;
		[SerializeField] private UserTitlePrefab	title;
		[SerializeField] private UILabel	nameLabel;
		[SerializeField] private UILabel	rankLabel;
		[SerializeField] private GameObject	winObject;
		[SerializeField] private GameObject	loseObject;
		[SerializeField] private LongTap	friendButton;

		[HideInInspector]
		public CharacterIconAsset	asset;
		[HideInInspector]
		public string	myUID = string.Empty;

		private ResultData	_data;
		/// <summary>
		/// asset and myUID must be set before data.
		/// </summary>
		public ResultData data
		{
			get { return this._data; }
			set
			{
				this._data = value;

				if (this._data != null)
				{
					this.icon.Init(this._data.user.favorite, this.asset, null);
					// The handler is set again on each assignment and cleared for null, so a
					// cleared row's icon opens no profile.
					this.icon.onClickCallback = this.OnClickIcon;
					this.title.Init(this._data.user.title1, this._data.user.title2);
					this.nameLabel.text = this._data.user.uname;
					this.rankLabel.text = this._data.user.level.ToString();
					this.winObject.SetActive(this._data.win);
					this.loseObject.SetActive(!this._data.win);
					// The button also stays hidden for a user whose isEnable is false, the same
					// check OnClickIcon makes before opening the profile.
					this.friendButton.gameObject.SetActive(this._data.user.isEnable && this._data.user.uid != this.myUID && !this._data.isfriend);
				}
				else
				{
					// The icon is still initialised with null data so it draws empty rather than
					// keeping the previous member.
					this.icon.Init(null, this.asset, null);
					this.icon.onClickCallback = null;
					this.title.Init(0, 0);
					this.nameLabel.text = string.Empty;
					this.rankLabel.text = string.Empty;
					this.winObject.SetActive(false);
					this.loseObject.SetActive(false);
					this.friendButton.gameObject.SetActive(false);
				}
			}
		}

		public void OnPressButton()
		{
			if (this.onPressFriend != null)
				this.onPressFriend(this);
		}

		public void OnClickIcon(CharacterIconBase icon)
		{
			if (this._data != null && this._data.user.isEnable)
			{
				// The member's uid is the profile scene's parameter.
				MonoSingleton<SceneManager>.instance.AddScene(SceneId.CharacterProfile, this._data.user.uid);
			}
		}
	}
}
