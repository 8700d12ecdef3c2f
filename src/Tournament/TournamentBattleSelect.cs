namespace Tournament
{
	/// <summary>
	/// The opponent selection of the final stages (TournamentPanel.CONTENT.SELECT).
	/// </summary>
	public class TournamentBattleSelect : TournamentPanel
	{
		/// <summary>
		/// SELECT lists opponents to fight or replay; the rows show win/loss counts otherwise.
		/// </summary>
		public enum MODE
		{
			SELECT,
		}
	}
}
