namespace Ranking
{
	/// <summary>
	/// A scene told when the RankingCommon scene closes, with the value it closed with.
	/// </summary>
	public interface IRankingScene
	{
		void OnRemoveRankingScene(object param);
	}
}
