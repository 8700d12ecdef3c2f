namespace ColosseumData
{
	/// <summary>
	/// How an opponent is found: picked from a list, or matched at random.
	/// </summary>
	public enum ENTRYTYPE
	{
		SELECT,
		RANDOM,
	}
}
