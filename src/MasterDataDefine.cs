/// <summary>
/// Names of master data values as some screens spell them.
/// </summary>
public static class MasterDataDefine
{
	/// <summary>
	/// Character kinds (MasterData.Character.type): a normal character, or a symbol skill card.
	/// </summary>
	public static class CharaType
	{
		public const MasterData.Character.TYPE NORAML = MasterData.Character.TYPE.NORMAL;
		public const MasterData.Character.TYPE SYM_SKILL = MasterData.Character.TYPE.SKILL;
	}
}
