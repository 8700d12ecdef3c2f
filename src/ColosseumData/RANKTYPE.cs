namespace ColosseumData
{
	/// <summary>
	/// The ranking a RankingDetailData holds, as the server numbers it ("rank_type").
	/// </summary>
	public enum RANKTYPE
	{
	}
}
