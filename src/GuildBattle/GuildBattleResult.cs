using System;

namespace GuildBattle
{
	/// <summary>
	/// Shown after a battle has been played; closing it tells the owner, which then lets the
	/// status polling run again.
	/// </summary>
	public class GuildBattleResult : UIPopup
	{
		public BattleExecute data { get; private set; }

		public void Show(BattleExecute data, Action onFinish)
		{
			this.data = data;
			base.Show(param => onFinish());
		}

		public void OnPressClose()
		{
			Close(null);
		}
	}
}
