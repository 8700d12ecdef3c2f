using System.Collections.Generic;

namespace Tournament
{
	/// <summary>
	/// The tournament/battle/execute/ reply: a status (not 0 once the challenge period has ended)
	/// and the battle to play.
	/// </summary>
	public class BattleExecData
	{
		public int status;
		public BattleData.BattleDirection battle;

		public BattleExecData(IDictionary<string, object> data)
		{
			if (data == null) return;

			object wk;
			if (data.TryGetValue("status", out wk)) status = int.Parse(wk.ToString());
			if (data.TryGetValue("battle", out wk) && wk != null) battle = new BattleData.BattleDirection(wk as IDictionary<string, object>);
		}
	}
}
