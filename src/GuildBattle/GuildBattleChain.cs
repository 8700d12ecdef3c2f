using System;

namespace GuildBattle
{
	/// <summary>
	/// Shown when a chain attack was made; closing it tells the owner.
	/// </summary>
	public class GuildBattleChain : UIPopup
	{
		private Action onFinish;

		public BattleChain data { get; private set; }

		public void Show(Action onFinish, BattleChain data)
		{
			this.onFinish = onFinish;
			this.data = data;
			base.Show(null);
		}

		public void OnPressClose()
		{
			Close(null);
			if (onFinish != null)
			{
				onFinish();
			}
		}
	}
}
