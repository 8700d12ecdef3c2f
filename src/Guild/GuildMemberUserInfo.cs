using UnityEngine;

namespace Guild
{
	/// <summary>
	/// The user part of the guild popups: the favourite character's icon, the name, and from a
	/// profile also the rank, title and friend mark.
	/// </summary>
	public class GuildMemberUserInfo : MonoBehaviour
	{
		[SerializeField]
		private CharacterIconBase icon;

		[SerializeField]
		private UILabel nameLabel;

		[SerializeField]
		private UILabel rankLabel;

		[SerializeField]
		private Commons.UserTitlePrefab title;

		[SerializeField]
		private GameObject friendMark;

		public string Name
		{
			get { return nameLabel.text; }
		}

		/// <summary>
		/// A guild member or applicant: the list data has no rank or title, so those are cleared.
		/// </summary>
		public void Init(CharacterIconAsset asset, GuildData.GuildMember data)
		{
			icon.Init(data, asset, null);
			nameLabel.text = data.name;
			rankLabel.text = string.Empty;
			title.Clear();
			friendMark.SetActive(false);
		}

		/// <summary>
		/// A user opened from the profile; friend is the profile's friend type, nonzero for a
		/// friend.
		/// </summary>
		public void Init(CharacterIconAsset asset, CharacterProfileData.User user, CharacterProfileData.Char fav, int friend)
		{
			icon.Init(fav, asset, null);
			nameLabel.text = user.userName;
			rankLabel.text = user.userRank.ToString();
			title.Init(user.userTitle);
			friendMark.SetActive(friend > 0);
		}
	}
}
