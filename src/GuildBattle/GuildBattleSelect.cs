using System.Collections.Generic;
using UnityEngine;

namespace GuildBattle
{
	/// <summary>
	/// Chooses the party member who attacks (or chains) from one guild to another. Only members
	/// whose cool time is over can be chosen; OK closes with "battle" or "chain" for the mode.
	/// selectPid is 0 until a member is chosen.
	/// </summary>
	public class GuildBattleSelect : UIPopup
	{
		public enum MODE
		{
			BATTLE,
			CHAIN
		}

		[SerializeField]
		private UILabel fromLabel;

		[SerializeField]
		private UILabel toLabel;

		/// <summary>
		/// The battle scene's loader, which holds the party's icon atlases.
		/// </summary>
		[SerializeField]
		private AssetBundleLoader loader;

		[SerializeField]
		private List<PlainCharacterIcon> icons = new List<PlainCharacterIcon>();

		[HideInInspector]
		public long selectPid;

		private MODE mode;

		private GuildBattle owner;

		public void Show(MODE mode, Callback callback, GuildBattle owner, GuildIcon from, GuildIcon to)
		{
			this.mode = mode;
			this.owner = owner;
			selectPid = 0;
			fromLabel.text = from.name;
			toLabel.text = to.name;
			List<CharacterIconBase.Data> chara = owner.entryData.chara;
			List<GuildStatus.PartyInfo> party = owner.guildStatus.party;
			for (int i = 0; i < icons.Count; i++)
			{
				PlainCharacterIcon icon = icons[i];
				if (i < chara.Count && i < party.Count)
				{
					icon.Init(chara[i], null, loader);
					icon.DeselectMark();
					icon.SetDisable(party[i].cooltime < 1);
					icon.onClickCallback = OnClickIcon;
				}
				else
				{
					icon.Init(null);
					icon.onClickCallback = null;
				}
			}
			base.Show(callback);
		}

		private void OnClickIcon(CharacterIconBase icon)
		{
			int index = icons.IndexOf(icon as PlainCharacterIcon);
			if (index < 0 || icon.IsDisable())
			{
				return;
			}
			foreach (PlainCharacterIcon other in icons)
			{
				other.DeselectMark();
			}
			icon.SelectMark(1);
			selectPid = owner.guildStatus.party[index].pid;
		}

		public void OnPressOk()
		{
			Close(mode == MODE.BATTLE ? "battle" : "chain");
		}
	}
}
