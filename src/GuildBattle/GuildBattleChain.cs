using System;

namespace GuildBattle
{
	/// <summary>
	/// Shown when a chain attack was made; closing it tells the owner.
	/// </summary>
	public class GuildBattleChain : UIPopup
	{
		public BattleChain data { get; private set; }

		public void Show(Action onFinish, BattleChain data)
		{
			this.data = data;
			base.Show(param => onFinish());
		}
	}
}
