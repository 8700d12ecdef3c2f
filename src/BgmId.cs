public enum BgmId
{
	/// <summary>
	/// Stop sits below None, apart from every playable track number.
	/// </summary>
	Stop					= -1,
	/// <summary>
	/// Keeps the BGM already playing; not a track number either.
	/// </summary>
	Normal					= -2,
	None					= 0,
	Opening					= 1,
	OpeningBattle			= 2,
	Home					= 3,
	Battle					= 4,
	Quest					= 5,
	BattleMonster			= 6,
	BattleVS				= 8,
	BattleVSFinal			= 9,
	BattleVSGuild			= 10,
	QuestGround				= 11,
	QuestDeep				= 12,
	QuestField				= 13,
	Adventure1				= 14,
	Adventure2				= 15,
	Adventure3				= 16,
	
	Title					= 21,
}
