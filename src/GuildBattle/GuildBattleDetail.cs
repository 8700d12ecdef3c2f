using UnityEngine;

namespace GuildBattle
{
	/// <summary>
	/// Detail of this player's own guild: name, points and the effects (miracles) it can start, one
	/// MiracleItem row each, priced against the guild's MP. Choosing an effect the guild can pay for
	/// closes with its id, which the owner sends to start it; the close button closes with an empty
	/// result, which the owner ignores.
	/// </summary>
	public class GuildBattleDetail : UIPopup
	{
		[SerializeField]
		private UILabel nameLabel;

		[SerializeField]
		private UILabel pointLabel;

		[SerializeField]
		private UIGrid grid;

		/// <summary>
		/// Row prefab: a MiracleItem.
		/// </summary>
		[SerializeField]
		private GameObject itemPrefab;

		public void Show(Callback callback, GuildIcon icon, GuildBattle owner)
		{
			nameLabel.text = icon.name;
			pointLabel.text = icon.point.ToString("#,0") + "pt";
			NGUITools.DestroyChildren(grid.transform);
			foreach (EffectInfo effect in owner.entryData.effect)
			{
				MiracleItem item = NGUITools.AddChild(grid.gameObject, itemPrefab).GetComponent<MiracleItem>();
				item.mps = owner.entryData.mps;
				item.data = effect;
				item.onPress = OnPressMiracle;
			}
			grid.Reposition();
			base.Show(callback);
		}

		private void OnPressMiracle(MiracleItem item)
		{
			if (!item.disable)
			{
				Close(item.data.efid.ToString());
			}
		}

		public void OnPressClose()
		{
			Close(string.Empty);
		}
	}
}
