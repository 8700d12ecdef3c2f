namespace GuildBattle
{
	/// <summary>
	/// The item popup of the battle screen. It closes with an empty result, which the owner
	/// ignores ("exit" would end the battle).
	/// </summary>
	public class GuildBattleItem : UIPopup
	{
		public void Show(GuildBattle owner, Callback callback)
		{
			base.Show(callback);
		}

		public void OnPressClose()
		{
			Close(string.Empty);
		}
	}
}
