namespace CompositionData
{
	/// <summary>
	/// How a fusion is paid. The value is sent as the execute request's "type", and it picks the index
	/// into the confirm reply's price list (GRAN 0, COIN 1, JEWEL 2).
	/// </summary>
	public enum PAYTYPE
	{
		GRAN = 0,
		COIN = 1,
		JEWEL = 2,	// item
	}
}
