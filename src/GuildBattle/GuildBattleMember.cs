namespace GuildBattle
{
	/// <summary>
	/// The guild members' popup of the battle screen; it closes through Hide.
	/// </summary>
	public class GuildBattleMember : UIPopup
	{
		public void Show()
		{
			base.Show(null);
		}
	}
}
