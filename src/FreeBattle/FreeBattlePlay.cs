/*
 * Starts a battle from a battle direction and reports its end through one stored callback, which a
 * later Play replaces.
 */
using UnityEngine;

namespace FreeBattle
{
	public class FreeBattlePlay : MonoBehaviour
	{
		[SerializeField]
		BattleLoader battleLoader;

		// コールバック用の定義
		public delegate void Callbak();
		FreeBattlePlay.Callbak callback = null;

		public void Play(BattleData.BattleDirection direct, FreeBattlePlay.Callbak callback)
		{
			this.callback = callback;

			// バトルを開始する
			battleLoader.BattleStart(direct, 0f, 0f, false, false, false);
		}

		public void OnBattleFinished()
		{
			if (callback != null)
			{
				callback();
			}
		}
	}
}
