namespace MultiBattle
{
	/// <summary>
	/// The popups of the MultiBattlePopup scene; each popup in its list carries its type.
	/// </summary>
	public enum POPUPTYPE
	{
		HISTORY,
		ABILITY,
		INVITE,
		FRIEND,
		REWARD,
		TICKET,
		PARTY,
		CONFIRM,
		INFO,
		ALERT,
	}
}
