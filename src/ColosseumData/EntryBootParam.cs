namespace ColosseumData
{
	/// <summary>
	/// What the colosseum top hands to the party screen (BattleTeam): the entry type, whether
	/// several tickets may be used at once, how many, and the background to keep.
	/// </summary>
	public class EntryBootParam
	{
		public ENTRYTYPE type;
		public bool multi;
		public int useTotal;
		public int backgroundID;

		public EntryBootParam(ENTRYTYPE type, bool multi, int useTotal, int backgroundID)
		{
			this.type = type;
			this.multi = multi;
			this.useTotal = useTotal;
			this.backgroundID = backgroundID;
		}
	}
}
