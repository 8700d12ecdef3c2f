/*
 * Stages a one-on-one battle clip between a player and an enemy Spine character, with a cursor
 * over the player. SetAsset stores both members' data and registers the three asset names with a
 * loader. Once that loader has loaded, Init creates the characters, puts them back at the home
 * positions captured in Awake and starts their idle loops. The clip then moves through phases:
 * StartAbility for the player's aria, StartBattle for both sides running in and attacking, and
 * EndBattle for the loser's death. Each phase ends through a Spine Complete handler, which is
 * called directly when SetAnimation returns no entry, so the stored callback still fires.
 */
using System.Collections;
using UnityEngine;

namespace MultiBattle
{
	public class BattlePanel : MonoBehaviour
	{
		public delegate void OnEvent() ;

		/// <summary>
		/// One callback per phase; a new call to that phase replaces the old callback, so only the
		/// latest caller is notified.
		/// </summary>
		private OnEvent			onAbility;
		private OnEvent			onStart;
		private OnEvent			onDead;
		
		[SerializeField] private SpineChara		player;
		[SerializeField] private SpineChara		enemy;
		[SerializeField] private SpineChara		cursor;
		[SerializeField] private TweenPosition	playerTween;
		[SerializeField] private TweenPosition	enemyTween;
		[SerializeField] private UIPanel		playerPanel;
		[SerializeField] private UILabel		playerLabel;

		private AssetBundleLoader	loader;

		/// <summary>
		/// Home positions of the tweened objects, taken in Awake, so that Init can move them back
		/// after a tween has moved them.
		/// </summary>
		private Vector3		playerPos = Vector3.zero;
		private Vector3		enemyPos = Vector3.zero;

		private AudioClip	playerVoice;
		private AudioClip	enemyVoice;
		private bool		playerWin;
		
		private SpineChara	deadChara;

		public MemberData p_data;
		public MemberData e_data;

		private void Awake()
		{
			// Read before any tween runs, so these are the scene's starting positions.
			playerPos = playerTween.gameObject.transform.localPosition;
			enemyPos  = enemyTween.gameObject.transform.localPosition;
		}

		public void SetAsset(AssetBundleLoader loader, MemberData p, MemberData e)
		{
			this.p_data = p;
			this.e_data = e;
			
			player.SetAsset("char", p.leader, "motion");
			enemy.SetAsset("char", e.leader,  "motion");
			cursor.SetAsset("common/cursor_1", string.Empty, "cursor");
			
			// Only registers the bundle names here; the actual loading is left to whoever owns the
			// loader.
			loader.Add(player.asset.assetName);
			loader.Add(enemy.asset.assetName);
			loader.Add(cursor.asset.assetName);
			
			this.playerLabel.text = p.uname;
		}

		/// <summary>
		/// Expects the bundles registered in SetAsset to be loaded already, because Create pulls
		/// them from the loader.
		/// </summary>
		public void Init(AssetBundleLoader loader,int order,int nameOrder)
		{
			playerTween.gameObject.transform.localPosition = playerPos;
			player.sortingOrder = order;
			player.Create(loader, string.Empty);
			player.FlipX = false;
			// A random speed between 0.9 and 1.1 per Init, so several panels started together do
			// not animate in lockstep.
			player.timeScale = Random.Range(0.9f,1.1f);
			player.SetAnimation(CHRANIM.WAIT,true);
			
			enemyTween.gameObject.transform.localPosition = enemyPos;
			enemy.sortingOrder = order;
			enemy.Create(loader, string.Empty);
			enemy.FlipX = true;
			enemy.timeScale = Random.Range(0.9f,1.1f);
			enemy.SetAnimation(CHRANIM.WAIT,true);

			// One sorting order above the characters so the cursor draws over them; it stays
			// hidden until StartAbility.
			cursor.sortingOrder = order + 1;
			cursor.Create(loader, string.Empty);
			cursor.SetAnimation("loop", true);
			cursor.gameObject.SetActive(false);
			
			playerPanel.sortingOrder = nameOrder;
		}

		public void StartAbility(long msid, OnEvent callback)
		{
			this.onAbility = callback;

			// Without a master on the player's data no aria plays, and control goes straight to
			// the completion path so the callback still fires.
			if (p_data.master != null)
            {
				cursor.gameObject.SetActive(true);
				var entry = player.SetAnimation(CHRANIM.ARIA_IN, false);
				// A null entry means no animation was queued, so the handler is called directly to
				// keep the chain moving.
				if(entry != null)
				    entry.Complete += OnCompleteAria;
                else
                    this.OnCompleteAria(null, 0, 0);
            }
			else {
				this.OnCompleteAria(null,0,0);
			}
		}

		private void OnCompleteAria(Spine.AnimationState state, int i, int l)
		{
			// The loop is set before the callback runs, so the callback sees the player already in
			// ARIA_LOOP.
			if (this.p_data.master != null)
            {
				this.player.SetAnimation(CHRANIM.ARIA_LOOP, true);
            }

			if (this.onAbility != null)
				this.onAbility();

			// Invoke looks StartAria up by name, so renaming that method silently stops the aria
			// after the one-second pause.
			if (this.p_data.master != null)
				this.Invoke("StartAria",1f);
		}
		
		public void StartAria()
		{
			this.player.SetAnimation(CHRANIM.ARIA, false);
			// WAIT is queued behind the one-shot ARIA, so the player returns to idle on its own.
			this.player.AddAnimation(CHRANIM.WAIT, true, 0);
		}

		public void HideCursor()
		{	
			this.cursor.gameObject.SetActive(false);
		}

		public void StartBattle(bool win,AudioClip playerVoice,AudioClip enemyVoice,OnEvent callback)
		{
			this.playerVoice = playerVoice;
			this.enemyVoice = enemyVoice;
			this.onStart = callback;
			this.playerWin = win;

			// EventDelegate.Set replaces any earlier listener, so repeated battles do not stack
			// move handlers.
			EventDelegate.Set(this.playerTween.onFinished, OnMovePlayer);
			EventDelegate.Set(this.enemyTween.onFinished, OnMoveEnemy);
			// Rewinding before PlayForward makes each run start from the tween's from-position.
			this.playerTween.ResetToBeginning();
			this.playerTween.PlayForward();
			
			this.enemyTween.ResetToBeginning();
			this.enemyTween.PlayForward();
			
			// RUN loops until the tween ends and the move handler replaces it with ATTACK.
			this.player.SetAnimation(CHRANIM.RUN,true);
			this.enemy.SetAnimation(CHRANIM.RUN,true);
		}

		/// <summary>
		/// Runs when the player's move tween ends; the onStart callback fires before the attack
		/// begins.
		/// </summary>
		public void OnMovePlayer()
		{
			// Only the player's tween fires onStart; the enemy side never calls it.
			if (this.onStart != null)
				this.onStart();

			if(this.playerVoice != null)
				MonoSingleton<SoundManager>.instance.PlayMultiVoice(this.playerVoice);

			var entry = this.player.SetAnimation(CHRANIM.ATTACK, false);

            if (entry != null)
                entry.Complete += OnCompletePlayer;
            else
                this.OnCompletePlayer(null, 0, 0);
        }

		/// <summary>
		/// Runs when the enemy's move tween ends and plays the enemy voice and attack; it has no
		/// callback of its own.
		/// </summary>
		public void OnMoveEnemy()
		{
			if(this.enemyVoice != null)
				MonoSingleton<SoundManager>.instance.PlayMultiVoice(this.enemyVoice);

			var entry = this.enemy.SetAnimation(CHRANIM.ATTACK,false);
            
            if (entry != null)
                entry.Complete += OnCompleteEnemy;
            else
                this.OnCompleteEnemy(null, 0, 0);
        }
		
		private void OnCompletePlayer(Spine.AnimationState state, int trackIndex, int loopCount)
		{
			// Returns the player to the looping idle once the one-shot attack ends.
			this.player.SetAnimation(CHRANIM.WAIT,true);
		}

		private void OnCompleteEnemy(Spine.AnimationState state, int trackIndex, int loopCount)
		{
			this.enemy.SetAnimation(CHRANIM.WAIT,true);
		}

		public void IdleBattle()
		{
			this.player.SetAnimation(CHRANIM.WAIT,true);
			this.enemy.SetAnimation(CHRANIM.WAIT,true);
		}

		public void EndBattle(float delay,OnEvent callback)
		{
			this.onDead = callback;
			StartCoroutine( CoEndBattle(delay) );
		}
		
		private IEnumerator CoEndBattle(float delay)
		{
			// A delay of zero or less skips the wait, so the death starts in the same frame.
			if(0.0f < delay)
				yield return new WaitForSeconds(delay);
				
			// The loser comes from the win flag stored by StartBattle; if StartBattle was never
			// called the flag is false and the player dies.
			deadChara = playerWin ? enemy : player;
			var entry = deadChara.SetAnimation(CHRANIM.DEAD, false);
	            
            if (entry != null)
                entry.Complete += OnCompleteDead;
            else
                this.OnCompleteDead(null, 0, 0);
		}
		
		private void OnCompleteDead(Spine.AnimationState state, int trackIndex, int loopCount)
		{
			if (this.onDead != null)
				this.onDead();
		}

		/// <summary>
		/// Only characters that have been created are reset; the cursor is left as it is.
		/// </summary>
		public void Reset()
		{
			if(this.player.created)
				this.player.Reset();

			if(this.enemy.created)
				this.enemy.Reset();
		}

		/// <summary>
		/// Copies all four channels of the colour onto the skeleton's tint and does nothing when
		/// there is no skeleton.
		/// </summary>
		private void SetColor(SpineUtility spine,Color col)
		{
            var skeleton = spine.skeletonAnimation.skeleton;
            if (skeleton != null)
            {
                skeleton.r = col.r;
                skeleton.g = col.g;
                skeleton.b = col.b;
                skeleton.a = col.a;
            }
        }
	}
}
