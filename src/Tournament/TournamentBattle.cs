namespace Tournament
{
	/// <summary>
	/// The battle view of the tournament (TournamentPanel.CONTENT.BATTLE).
	/// </summary>
	public class TournamentBattle : TournamentPanel
	{
	}
}
