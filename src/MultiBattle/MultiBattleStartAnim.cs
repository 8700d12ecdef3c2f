/*
 * Plays the battle start intro. Ready holds the animation on its first frame and disables enemy
 * clicks. Play starts it after an optional delay. When it finishes, OnFinish creates the Spine
 * "vs" effect and plays its intro, and each Spine event plays the next sound clip. When the intro
 * completes, a looping motion starts and the enemy becomes clickable. onFinished fires right after
 * the Spine intro starts, before it completes.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using Spine;

namespace MultiBattle
{
	public class MultiBattleStartAnim : MonoBehaviour
	{
		[SerializeField] private UIAnimation anim;
		[SerializeField] private SpineUtility spine;
		[SerializeField] public PlayerPanel player;
		[SerializeField] public EnemyPanel enemiy;

		private AssetBundleLoader loader;
		private List<AudioClip> clips;
		private int seIndex;

		public delegate void OnFinishAnim(MultiBattleStartAnim item);
		public MultiBattleStartAnim.OnFinishAnim	onFinished;
		public delegate void OnPressEnemy(MultiBattleStartAnim item);
		public MultiBattleStartAnim.OnPressEnemy	onPressEnemy;

		//-----------------------------------------------------------------
		public void Ready(AssetBundleLoader loader, List<AudioClip> clips)
		{
			// クリックできないように
			enemiy.GetComponent<BoxCollider>().enabled = false;
			this.loader = loader;
			this.clips = clips;
			// seIndex is reset so each run plays the clips from the first one.
			seIndex = 0;
			EventDelegate.Set(anim.onFinished, OnFinish);
			// この時点ではアニメーションさせないように
			anim.speed  = 0.0f;
			// Playing at speed 0 shows the first frame without advancing; CoPlay later sets speed
			// to 1 and plays.
			anim.Play();
		}

		public void Play(float delay)
		{
			StartCoroutine(CoPlay(delay));
		}

		public void Reset()
		{
			// シーンに追加されたあとはない場合があるから
			if (spine.created)
			{
				spine.Reset();
			}
		}

		private IEnumerator CoPlay(float delay)
		{
			// A delay of zero or less starts the animation in the same frame.
			if (delay > 0.0f) {
				yield return new WaitForSeconds(delay);
			}
			anim.speed  = 1f;
			anim.Play();
		}

		public void OnFinish()
		{
			// 独自で別レイヤーにSpineを生成
			spine.Create(SpineUtility.Load(new SpineUtility.SpineAssetDirect("multibattle/effect/vs", "motion"), this.loader));
			spine.sortingOrder = 1;
			var trackEntry = spine.SetAnimation("multi_enemyvs_in", false);
			if (trackEntry != null) {
				trackEntry.Event += OnSpineEvent;
				trackEntry.Complete += OnSpineFinished;
			}
			else {
				// With no track entry, the code goes straight to the loop motion and enables enemy
				// clicks.
				OnSpineFinished(null, 0, 0);
			}
			if (onFinished != null) {
				onFinished(this);
			}
		}

		private void OnSpineEvent(Spine.AnimationState state, int trackIndex, Spine.Event e)
		{
			// Events beyond the number of clips are silent; with 2 clips and 3 events, the third
			// plays nothing.
			if (seIndex < clips.Count) {
				MonoSingleton<SoundManager>.instance.PlaySE(clips[seIndex]);
				seIndex++;
			}
		}

		private void OnSpineFinished(Spine.AnimationState state, int trackIndex, int loopCount)
		{
			// 「出現」が終わったら、待機モーションへ移行
			spine.SetAnimation("multi_enemyvs_loop", true);

			// クリックできるように
			enemiy.GetComponent<BoxCollider>().enabled = true;
		}

		public void OnPressEnemyButton()
		{
			if (onPressEnemy != null)
				onPressEnemy(this);
		}

	}
}
