using System.Collections.Generic;

namespace Tournament
{
	/// <summary>
	/// The tournament/battle/replay/ reply: the battle to play again, null when there is none.
	/// </summary>
	public class BattleReplayData
	{
		public BattleData.BattleDirection battle;

		public BattleReplayData(IDictionary<string, object> data)
		{
			if (data == null) return;

			object wk;
			if (data.TryGetValue("battle", out wk) && wk != null) battle = new BattleData.BattleDirection(wk as IDictionary<string, object>);
		}
	}
}
