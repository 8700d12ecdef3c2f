using System;

namespace GuildBattle
{
	/// <summary>
	/// Shown after a battle has been played; closing it tells the owner, which then lets the
	/// status polling run again.
	/// </summary>
	public class GuildBattleResult : UIPopup
	{
		private Action onFinish;

		public BattleExecute data { get; private set; }

		public void Show(BattleExecute data, Action onFinish)
		{
			this.data = data;
			this.onFinish = onFinish;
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
