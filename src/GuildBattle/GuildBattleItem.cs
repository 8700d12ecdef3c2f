namespace GuildBattle
{
	/// <summary>
	/// The item popup of the battle screen. It closes through Hide; the owner ends the battle on
	/// "exit".
	/// </summary>
	public class GuildBattleItem : UIPopup
	{
		public void Show(GuildBattle owner, Callback callback)
		{
			base.Show(callback);
		}
	}
}
