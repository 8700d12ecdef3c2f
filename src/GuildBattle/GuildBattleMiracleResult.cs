using System;

namespace GuildBattle
{
	/// <summary>
	/// Shown when the guild's effect (miracle) has started; closing it tells the owner, which then
	/// lets the status polling run again.
	/// </summary>
	public class GuildBattleMiracleResult : UIPopup
	{
		private Action onFinish;

		public void Show(Action onFinish)
		{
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
