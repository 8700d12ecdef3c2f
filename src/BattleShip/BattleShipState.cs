namespace BattleShip
{
	/// <summary>
	/// State of the battleship event ("state" of the top reply): no event data, entry open but
	/// no battles yet, battles under way, or over.
	/// </summary>
	public enum BattleShipState
	{
		NO_DATA = 0,
		ENTRY_ONLY = 1,
		IN_SESSION = 2,
		FINISH = 3,
	}
}
