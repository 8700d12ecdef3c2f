/*
 * Base row for a friend entry: Init stores the user and fills in the name, level, last-play time,
 * title and icon, and OnDetail opens that user's profile.
 */
using UnityEngine;
using FriendData;

public class FriendItem : MonoBehaviour
{
	public delegate void OnFriendOperation(FriendData.FriendUser user);
	public delegate void OnFriendOperationError(FriendData.FriendUser user,int err);

	public CharacterIconBase icon;
	public UILabel userName;
	public UILabel rank;
	public UILabel lastPlay;

	[SerializeField] internal Commons.UserTitlePrefab title;

	protected FriendUser user;

	public virtual void Init(FriendData.FriendUser user, CharacterIconAsset charIconAsset)
	{
		this.user = user;

		userName.text = user.name;

		rank.text = user.level.ToString ();

		// lastPlay is treated as minutes with integer division: 45 shows 45 minutes, 150 shows 2
		// hours and 3000 shows 2 days.
		if (user.lastPlay < 60) {
			lastPlay.text = user.lastPlay.ToString () + Localization.Get ("FRND_LASTPLAY_MINITES");
		} else if (user.lastPlay < 24 * 60) {
			lastPlay.text = (user.lastPlay / 60).ToString () + Localization.Get ("FRND_LASTPLAY_HOURS");
		} else {
			lastPlay.text = (user.lastPlay / (24 * 60)).ToString () + Localization.Get ("FRND_LASTPLAY_DAYS");
		}

		title.Init (user.titleData);

		icon.Init(user, charIconAsset);
	}

	public void OnDetail()
	{
		// Relies on Init having run first, since user is unset before that.
		SceneManager.instance.AddScene (SceneId.CharacterProfile, this.user.uid.ToString ());
	}
}
