/*
 * Thin bridge that starts a battle from a direction record and fires the stored callback when the
 * battle loader reports OnBattleFinished. Each Play call overwrites the stored callback.
 */
using UnityEngine;

namespace ShareEvent
{
    public class ShareEventBattlePlay: MonoBehaviour
    {
        [SerializeField]
        BattleLoader battleLoader;
        public delegate void Callbak();

        Callbak callback;
        public void Play(BattleData.BattleDirection direct, Callbak callback) {
            this.callback = callback;
            battleLoader.BattleStart (direct);
        }

        public void OnBattleFinished() {
            if (callback != null) {
                callback.Invoke ();
            }
        }
    }
}
