using UnityEngine;

namespace Tournament
{
	/// <summary>
	/// Plays a tournament battle through its BattleLoader and calls back when the battle scene has
	/// closed.
	/// </summary>
	public class TournamentBattlePlay : MonoBehaviour
	{
		public delegate void Callback();

		[SerializeField]
		private BattleLoader battleLoader;

		private Callback callback;

		public void Play(BattleData.BattleDirection direction, Callback callback)
		{
			this.callback = callback;
			battleLoader.BattleStart(direction, 0f, 0f, false, false, false);
		}

		/// <summary>
		/// Sent up by the BattleLoader.
		/// </summary>
		public void OnBattleFinished()
		{
			if (callback != null)
			{
				callback();
			}
		}
	}
}
