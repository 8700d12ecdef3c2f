using UnityEngine;

namespace GuildBattle
{
	/// <summary>
	/// Asks what to do against the guild tapped: its buttons close the popup through Hide with
	/// themselves, so the owner gets the button's name ("battle", "chain", or that of the close
	/// button). selectGid keeps the target guild for the request that follows.
	/// </summary>
	public class GuildBattleConfirm : UIPopup
	{
		[SerializeField]
		private UILabel nameLabel;

		[HideInInspector]
		public long selectGid;

		public void Show(Callback callback, GuildIcon target)
		{
			selectGid = target.gid;
			nameLabel.text = target.name;
			base.Show(callback);
		}
	}
}
