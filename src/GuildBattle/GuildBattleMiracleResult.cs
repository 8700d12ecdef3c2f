using System;

namespace GuildBattle
{
	/// <summary>
	/// Shown when the guild's effect (miracle) has started; closing it tells the owner, which then
	/// lets the status polling run again.
	/// </summary>
	public class GuildBattleMiracleResult : UIPopup
	{
		public void Show(Action onFinish)
		{
			base.Show(param => onFinish());
		}
	}
}
