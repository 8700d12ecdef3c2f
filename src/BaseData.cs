/// <summary>
/// Base of the battle records: the value sets their fields take. The numbers are the ones the
/// battle record sends.
/// </summary>
public class BaseData
{
	/// <summary>
	/// Kind of fighter ("type"): a player's character or a monster, which names itself.
	/// </summary>
	public enum CHARTYPE
	{
		NORMAL = 0,
		MONSTER = 1,
	}

	/// <summary>
	/// Motion of an action ("action.id"): SKIP plays none, MAGIC casts; any other value attacks.
	/// </summary>
	public enum MOTIONTYPE
	{
		SKIP = 0,
		MAGIC = 2,
	}

	/// <summary>
	/// What an effect does to its target ("type"). 0 is no effect.
	/// </summary>
	public enum ATTACKTYPE
	{
		DAMAGE = 1,
		HEAL = 2,
		BUFF = 3,
		DEBUFF = 4,
		CTRL = 5,
		DOT = 6,
		TRANS = 7,
	}

	/// <summary>
	/// How a hit landed ("critical"). 0 is a plain hit.
	/// </summary>
	public enum ATTACKSTATE
	{
		CRITICAL = 1,
		MISS = 2,
		EVADE = 3,
		NODMG = 4,
	}

	/// <summary>
	/// Ability badge of an action ("actiontype", "abilitytype"); the number is the badge sprite
	/// "bdg_N". Null shows none.
	/// </summary>
	public enum ABILITYTYPE
	{
		Null = 0,
	}

	/// <summary>
	/// Status an ability puts on its target ("type").
	/// </summary>
	public enum STATEUSTYPE
	{
	}

	/// <summary>
	/// Kind of damage ranking the battle shows ("rank_type").
	/// </summary>
	public enum RANKINGTYPE
	{
	}

	/// <summary>
	/// Values of BattleDirection.result.
	/// </summary>
	public class BattleResult
	{
		public const int TypeLose = 0;
	}
}
