/*
 * Util formats elapsed time and computes a stat total. SpineCharacterAnimation cycles a Spine
 * character between a looping default animation and randomly chosen ones. StartAnimation plays the
 * default at a random speed and hooks OnRunComplete. Once the completion count reaches a random
 * loop count, a random listed animation starts. Its first completion randomly mirrors the
 * character and calls StartAnimation again, so the cycle repeats.
 */
using UnityEngine;
using Spine;
using AnimationState = Spine.AnimationState;
using Commons;
using Consts;

/// <summary>
/// 共通で使用するUtil関数などを纏めているクラス
/// </summary>
namespace Commons
{
    public class Util
    {
        /// <summary>
        /// 相対的な時間の文字列を返す
        /// </summary>
        public static string GetPastString(long time)
        {
            // $$d日$$h時間$$m分前
            long days = time / 60 / 24;
            // time is treated as minutes: 1565 gives 1565/60/24 = 1 day, (1565 % 1440)/60 = 2
            // hours and 1565 % 60 = 5 minutes.
            long hours = time % (60 * 24) / 60;
            long mins = time % 60;

            string past = string.Empty;

            // Units equal to zero are skipped, so an input of 0 yields only the trailing "before"
            // text.
            if (days > 0)
            {
                past += Localization.Format("CMN_DAYS_UNIT_FORMAT", days);
            }

            if (hours > 0)
            {
                past += Localization.Format("CMN_HOURS_UNIT_FORMAT", hours);
            }

            if (mins > 0)
            {
                past += Localization.Format("CMN_MINUTES_UNIT_FORMAT", mins);
            }

            past += Localization.Get("CMN_TIME_BEFORE");

            return past;
        }

        /// <summary>
        /// 総合力を返す
        /// </summary>
        public static int GetPower(PartyData.ListChar data)
        {
            // Agility is weighted 40 times, offense and defense 4 times; e.g. hp 1000, offense
            // 100, defense 50, agility 10 gives 1000+400+200+400 = 2000.
            return data.hp + data.offense * 4 + data.defense * 4 + data.agility * 40;
        }
		
        /// <summary>
        /// 総合力を返す
        /// </summary>
        public static int GetPower(AcceEquipData.Accessory data)
        {
            // Same weighting as the character overload.
            return data.hp + data.offense * 4 + data.defense * 4 + data.agility * 40;
        }
    }
}
//--spineアニメーション制御View--
namespace Commons
{
    /// <summary>
    /// キャラスタンプ用アニメーション制御クラス
    /// </summary>
    public class SpineCharacterAnimation : MonoBehaviour
    {
        //--spine--
        /// <summary>
        /// spine
        /// </summary>
        private SpineUtility _spine;

        /// <summary>
        /// hookするアニメーション名
        /// </summary>
        public System.Collections.Generic.List<CHRANIM> animations = new System.Collections.Generic.List<CHRANIM>() { CHRANIM.IDLE, CHRANIM.ARIA, CHRANIM.ATTACK, CHRANIM.DEAD, CHRANIM.WAIT };

        /// <summary>
        /// Looped by StartAnimation until the random loop count triggers a switch.
        /// </summary>
        public CHRANIM defaultAnim = CHRANIM.RUN;

        /// <summary>
        /// ループ 回数範囲
        /// </summary>
        public int loopRangeStart = 1;
        /// <summary>
        /// Integer Random.Range excludes its upper bound, so with these defaults the loop count is
        /// 1 to 3.
        /// </summary>
        public int loopRangeEnd = 4;

        /// <summary>
        /// アニメーションスピード範囲
        /// </summary>
        public float scaleRangeStart = 1.0f;
        /// <summary>
        /// Float Random.Range includes both ends, so the time scale falls between 1.0 and 1.5.
        /// </summary>
        public float scaleRangeEnd = 1.5f;

        /// <summary>
        /// ミックス
        /// </summary>
        public float defaultMix = 0.2f;

        //--nonserialized--
        /// <summary>
        /// 走る回数(回数終了後Random処理により別のアニメーションを再生)
        /// </summary>
        private int loopCount;

        //--property--
        /// <summary>
        /// キャラスパイン
        /// </summary>
        private SpineUtility spine
        {
            // Fetches the SpineUtility on the same object on first use and caches it.
            get { return _spine ?? (_spine = this.GetComponent<SpineUtility>()); }
        }

        //--method--
        /// <summary>
        /// Start
        /// </summary>
        public void StartAnimation()
        {
            if (this.spine == null || !spine.isValid)
                return;

            // Rerolled on every start, so each default run lasts a different number of loops.
            loopCount = Random.Range(this.loopRangeStart, this.loopRangeEnd);

            spine.defaultMix = defaultMix;

            var entry = spine.SetAnimation(this.defaultAnim, true);

            if (entry != null)
            {
                // OnRunComplete decides when to leave the default animation.
                entry.Complete += OnRunComplete;

                entry.timeScale = Random.Range(this.scaleRangeStart, this.scaleRangeEnd);
            }
        }

        /// <summary>
        /// 停止
        /// </summary>
        public void StopAnimation()
        {
            // Returns to the first hooked animation (IDLE by default) looping; an empty list
            // leaves the current animation playing.
            if (this.animations.Count > 0)
            {
                spine.SetAnimation(this.animations[0], true);
            }
        }

        /// <summary>
        /// OnRunComplete
        /// </summary>
        private void OnRunComplete(AnimationState state, int trackIndex, int loop)
        {
            // Called on each completion of the default animation; it switches only once the
            // reported loop value reaches loopCount.
            if (loop >= this.loopCount)
            {
                // Integer Random.Range picks an index from 0 to Count-1; the chosen animation
                // loops, and its completion hands control to OnAnimComplete.
                var entry = spine.SetAnimation(this.animations[Random.Range(0, this.animations.Count)], true);

                if (entry != null)
                {
                    entry.Complete += OnAnimComplete;
                }
            }
        }

        /// <summary>
        /// OnAnimComplete
        /// </summary>
        /// <param name="state"></param>
        /// <param name="trackIndex"></param>
        /// <param name="loop"></param>
        private void OnAnimComplete(AnimationState state, int trackIndex, int loop)
        {
            var scale = spine.transform.localScale;

            // Keeps the magnitudes but mirrors X on a coin flip, forces Y positive and resets Z to
            // 1.
            spine.transform.localScale = new Vector3(Random.Range(0, 1f) > 0.5f ? Mathf.Abs(scale.x) : -Mathf.Abs(scale.x), Mathf.Abs(scale.y), 1f);

            StartAnimation();
        }
    }
}
