namespace CompositionData
{
	/// <summary>
	/// "status" of the composition execute replies.
	/// </summary>
	public enum EXESTATUS
	{
		STS_OK = 0,
		STS_NOGRAN = 1,			// not enough gran
		STS_NOCOIN = 2,			// not enough coins
		STS_NOITEM = 3,			// not enough items
		STS_NO_LIMIT_BREAK = 4,	// the limit cannot be broken (param.message tells why)
	}
}
