using UnityEngine;

namespace GuildBattle
{
	/// <summary>
	/// Detail of this player's own guild: name and points. It closes with an empty result, which
	/// the owner ignores (an effect id would start that effect, "exit" would end the battle).
	/// </summary>
	public class GuildBattleDetail : UIPopup
	{
		[SerializeField]
		private UILabel nameLabel;

		[SerializeField]
		private UILabel pointLabel;

		public void Show(Callback callback, GuildIcon icon, GuildBattle owner)
		{
			nameLabel.text = icon.name;
			pointLabel.text = icon.point.ToString("#,0") + "pt";
			base.Show(callback);
		}

		public void OnPressClose()
		{
			Close(string.Empty);
		}
	}
}
