/*
 * Plays the staged Spine cut-in effects of a link-field screen, with their sound effects, label
 * reveals and grid feedback. AddAsset queues bundle paths, and OnLoadAsset then builds the cached
 * effects and sound clips and enables the per-frame stun check. Reload turns the status flags into
 * a queue of effect actions, and PlayNextSpineAnimation runs them one at a time. Each effect ends
 * by calling PlayNextSpineAnimation again, which forms a chain that stops when the queue is empty.
 * Most effects share spineCommonEffect and rebuild it with their own asset. Grid changes are
 * reported through onFinishSparkFall, and the main view is refreshed through onReloadMainView.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Spine;
using AnimationState = Spine.AnimationState;

namespace LinkField
{
	public class LinkFieldEffectSpineManager : MonoBehaviour {

		#region internal action
		
		/// <summary>
		/// Called when a finished sequence or a field change should refresh the main view. It is
		/// also called on the FINISHED path and when the action queue runs empty.
		/// </summary>
		internal System.Action onReloadMainView;

		internal System.Action onInitMainView;

		/// <summary>
		/// Receives each grid cell that a spark, stun or no-enemy effect touches, so the caller can
		/// update that cell.
		/// </summary>
		internal System.Action<Spark.Effect> onFinishSparkFall;

		#endregion

		#region SerializeField

		/// <summary>
		/// Shared player for most effects; each effect calls Create on it with its own asset before
		/// playing.
		/// </summary>
		[SerializeField]
		private SpineUtility spineCommonEffect = null;

		/// <summary>
		/// Built once in OnLoadAsset from fieldchange2 and only reused by the field-change exit
		/// animation.
		/// </summary>
		[SerializeField]
		private SpineUtility spineParinEffect = null;

		[SerializeField]
		private UILabel fieldChangerNameLabel = null;

		[SerializeField]
		private UILabel fieldChangePointLabel = null;

		[SerializeField]
		private GameObject fieldChangeButton = null;

		[SerializeField]
		private UILabel sparkUserNameLabel = null;

		[SerializeField]
		private UILabel stunCountDownLabel = null;

		[SerializeField]
		private UILabel myGuildNameLabel = null;

		[SerializeField]
		private UILabel vsGuildNameLabel = null;

		[SerializeField]
		private GameObject okButton = null;

		[SerializeField]
		private GameObject spineMask = null;

		[SerializeField]
		private GameObject stunMask = null;

		#endregion

		/// <summary>
		/// Bundle path of the player guild's cut-in art, built from its mid, for example
		/// "cutin_char/12". It is loaded and unloaded only around the game-start effect.
		/// </summary>
		private string myGuildAssetName {
			get {
				return string.Format ("cutin_char/{0}", data.myGuild.mid.ToString ());
			}
		}

		private string vsGuildAssetName {
			get {
				return string.Format ("cutin_char/{0}", data.vsGuild.mid.ToString ());
			}
		}

		#region Field member

		/// <summary>
		/// Preloaded sound clips keyed by the same strings as seNoArray. Event handlers look up
		/// "se_" suffixes here first.
		/// </summary>
		private System.Collections.Generic.Dictionary<string, AudioClip> seList = new Dictionary<string, AudioClip>();
			
		/// <summary>
		/// Sound keys preloaded as "se/&lt;key&gt;" bundles in AddAsset and loaded into seList in
		/// OnLoadAsset.
		/// </summary>
		private string[] seNoArray = new string[] {"36", "50", "52", "53", "63", "76", "79", "80", "83", "87", "104", "107", "124", "134", "145", "149", "510", "10002", "20003"};

		private TweenPosition userPosTween = null;

		private TweenPosition pointPosTween = null;

		/// <summary>
		/// Queue of pending effects, filled by Reload and consumed front-first by
		/// PlayNextSpineAnimation.
		/// </summary>
		private List<System.Action> actions = new List<Action>();

		private Sprite playerSprite = null;

		private RegionAttachment playerAttachment = null;

		private Sprite enemySprite = null;

		private RegionAttachment enemyAttachment = null;

		private AssetBundleLoader loader = null;

		private LinkFieldData data = null;

		private bool isInited = false;

		private bool isWaitingTap = false;

		/// <summary>
		/// Spark list being played, taken from either the old or the new sparks; sparkIndex walks
		/// it and sparkRangeIndex walks the current spark's cells.
		/// </summary>
		private Spark[] sparkList;

		private Spark spark;

		private int sparkIndex = 0;

		private int sparkRangeIndex = 0;

		/// <summary>
		/// Set from outside. When true, the next stun start plays the intro animation instead of
		/// jumping straight to the loop.
		/// </summary>
		internal bool isJustStun = false;

		private bool isPlayingStunEffect = false;

		/// <summary>
		/// True when a non-stun effect was queued after a stun. Because those effects rebuild
		/// spineCommonEffect with other assets, the stun effect is restarted once the queue
		/// empties.
		/// </summary>
		private bool isPlayedNoStunSpine = false;

		private bool isPlayedGameEnd = false;

		/// <summary>
		/// Chosen once per game end; a tie counts as a loss.
		/// </summary>
		private bool isWinOfPlayeSide = false;
		#endregion

		#region LifeCycle

		/// <summary>
		/// The two tweened labels are shown so their TweenPosition components can be cached, then
		/// hidden again. Everything starts hidden until an effect reveals it.
		/// </summary>
		void Awake() {
			spineCommonEffect.gameObject.SetActive (true);
			spineParinEffect.gameObject.SetActive (true);
			this.fieldChangeButton.SetActive (false);
			this.spineMask.SetActive (false);
			this.stunMask.SetActive (false);

			fieldChangerNameLabel.gameObject.SetActive (true);
			fieldChangePointLabel.gameObject.SetActive (true);

			if (userPosTween == null) {
				this.userPosTween = this.fieldChangerNameLabel.GetComponent<TweenPosition> ();
			}
			if (pointPosTween == null) {
				this.pointPosTween = this.fieldChangePointLabel.GetComponent<TweenPosition> ();
			}

			fieldChangerNameLabel.gameObject.SetActive (false);
			fieldChangePointLabel.gameObject.SetActive (false);
			sparkUserNameLabel.gameObject.SetActive (false);
			stunCountDownLabel.gameObject.SetActive (false);
			okButton.SetActive (false);
		}

		/// <summary>
		/// Does nothing until OnLoadAsset has run, because the stun check reads data and may play
		/// an effect.
		/// </summary>
		void Update() {
			if (!isInited) {
				return;
			}
			this.UpdateStunStatus ();
		}
		#endregion

		#region Public method
		/// <summary>
		/// Must run before the loader's load so every effect bundle and "se/&lt;key&gt;" bundle is
		/// available. Collaboration games read a comma-separated list and queue one bundle per
		/// entry; empty entries are dropped, so "4,,5" yields "4" and "5". Without the list, the
		/// default bonus spark is queued instead.
		/// </summary>
		internal void AddAsset(AssetBundleLoader loader, LinkFieldData data) {
			this.loader = loader;
			this.data = data;
			loader.Add ("linkfield/spine/gamestart");
			loader.Add ("linkfield/spine/resultwin");
			loader.Add ("linkfield/spine/resultlose");
			loader.Add ("linkfield/spine/fieldchange1");
			loader.Add ("linkfield/spine/fieldchange2");
			loader.Add ("linkfield/spine/spark");
			if (data.collaboId > 0) {
				var list = loader.LoadObject (string.Format ("collabo/{0}/linkfield/spine/list", data.collaboId), "list.txt") as UnityEngine.TextAsset;
				if (list != null) {
					foreach (string key in list.text.Split(new char[]{','}, StringSplitOptions.RemoveEmptyEntries)) {
						loader.Add (string.Format ("collabo/{0}/linkfield/spine/{1}", data.collaboId, key));
					}
				} else {
					loader.Add ("linkfield/spine/bonusspark");
				}
			} else {
				loader.Add ("linkfield/spine/bonusspark");
			}
			loader.Add ("linkfield/spine/stun");
			loader.Add ("linkfield/spine/noenemy");
			foreach (string key in seNoArray) {
				loader.Add (string.Format ("se/{0}", key));
			}
		}

		/// <summary>
		/// Runs after loading. The field-change exit effect is created while briefly active and
		/// then hidden. Setting isInited last starts the Update stun checks.
		/// </summary>
		internal void OnLoadAsset() {
			spineCommonEffect.gameObject.SetActive (false);
			spineParinEffect.gameObject.SetActive (true);
			spineParinEffect.Create (SpineUtility.Load (new SpineUtility.SpineAssetDirect("linkfield/spine/fieldchange2", "motion"), loader));
			spineParinEffect.gameObject.SetActive (false);

			this.seList.Clear ();
			foreach (string key in seNoArray) {
				this.seList [key] = loader.LoadObject (string.Format ("se/{0}", key), key) as AudioClip;
			}

			isInited = true;
		}

		/// <summary>
		/// When the game is finished, only the end effect plays. Otherwise effects are queued in a
		/// fixed order: game start, no enemy, stun start, old sparks, field change and new sparks.
		/// The checks read the data argument, while the effects read the data stored by AddAsset.
		/// spineMask stays on until the queue runs empty.
		/// </summary>
		internal void Reload(LinkFieldData data) {
			spineMask.SetActive (true);
			if (data.rCode == LinkFieldData.RESPONSE_CODE.FINISHED) {
				PlayGameEndEffect ();
				if (onReloadMainView != null) {
					onReloadMainView ();
				}
				return;
			}
			if (data.isFirstAccess) {
				this.isPlayedNoStunSpine = true;
				this.actions.Add (PlayGameStartEffect);
			}
			if (data.status.isOpenedNoneGrid) {
				this.isPlayedNoStunSpine = true;
				this.actions.Add (PlayNoEnemyEffect);
			}
			// A stun that is already showing is not queued again. Queueing it clears
			// isPlayedNoStunSpine so the stun is not restarted once more at the end.
			if (data.status.isUnfinishedStun && !this.isPlayingStunEffect) {
				this.isPlayedNoStunSpine = false;
				this.actions.Add (PlayStartStunEffect);
			}
			if (data.status.isPlayableFieldChange) {
				this.isPlayedNoStunSpine = true;
				// When no old sparks are replayed, ResetSparkIndex(true) is still called before
				// the field change.
				if (data.status.isPlayableOldSpark) {
					this.actions.Add (() => {
						StartSparkAnimation(true);
					});
				} else {
					data.status.ResetSparkIndex(true);
				}
				// StartFieldChangeAnimation is invoked by name after one second, so renaming that
				// method breaks this step.
				this.actions.Add (() => {
					Invoke("StartFieldChangeAnimation", 1f);
				});
			}
			if (data.status.isPlayableNewSparkEffect) {
				this.isPlayedNoStunSpine = true;
				this.actions.Add (() => {
					StartSparkAnimation (false);
				});
			}
			this.PlayNextSpineAnimation ();
		}

		/// <summary>
		/// Takes the first queued action and runs it. The countdown label is hidden first so it
		/// does not overlap the next effect. When the queue is empty, it refreshes the main view,
		/// lifts the mask and restarts the stun effect if other effects replaced it.
		/// </summary>
		private void PlayNextSpineAnimation() {
			if (actions.Count > 0) {
				if (this.stunCountDownLabel.gameObject.activeSelf) {
					this.stunCountDownLabel.gameObject.SetActive(false);
				}
				System.Action item = actions [0];
				this.actions.Remove (item);
				item ();
			} else {
				if (onReloadMainView != null) {
					onReloadMainView ();
				}
				this.spineMask.SetActive (false);
				if (this.isPlayingStunEffect && this.isPlayedNoStunSpine) {
					this.isPlayedNoStunSpine = false;
					this.PlayStartStunEffect ();
				}
			}
		}


		#region FieldChange

		/// <summary>
		/// Labels fall back to an empty name and "0pt" when there is no last info; a point value of
		/// 350 shows as "350pt". The labels tween in on the "IN_txt_guildpoint" event, and the tap
		/// button appears at the same moment.
		/// </summary>
		internal void StartFieldChangeAnimation() {
			this.fieldChangerNameLabel.text = data.status.lastInfo != null ? data.status.lastInfo.userName : String.Empty;
			this.fieldChangePointLabel.text = string.Format ("{0}pt", data.status.lastInfo != null ? data.status.lastInfo.point : 0);
			this.isWaitingTap = false;
			spineCommonEffect.gameObject.SetActive (true);
			spineCommonEffect.Create (SpineUtility.Load (new SpineUtility.SpineAssetDirect("linkfield/spine/fieldchange1", "motion"), loader));
			var item = spineCommonEffect.SetAnimation ("linkfgekiha_in", false);
			if (item != null) {
				// Event names containing "se_" play the sound named by the text after it. For
				// example, "se_149" looks up "149" in seList, and a suffix that is not found is
				// passed to PlaySE by name.
				item.Event += delegate (Spine.AnimationState state, int trackIndex, Spine.Event e) {
					if (e.ToString ().IndexOf ("se_") != -1) {
						string s = e.ToString().Substring( e.ToString().IndexOf ("se_") + 3);
						if (seList.ContainsKey (s)) {
							MonoSingleton<SoundManager>.instance.PlaySE (seList [s]);
						} else {
							MonoSingleton<SoundManager>.instance.PlaySE (s);
						}
					} else if (e.ToString () == "IN_txt_guildpoint") {
						this.fieldChangerNameLabel.gameObject.SetActive (true);
						this.fieldChangePointLabel.gameObject.SetActive (true);
						pointPosTween.ResetToBeginning ();
						userPosTween.ResetToBeginning ();
						pointPosTween.PlayForward ();
						userPosTween.PlayForward ();
						this.isWaitingTap = true;
						this.fieldChangeButton.SetActive (true);
					}
				};
				// When the intro ends while still waiting, the exit runs without a tap;
				// isWaitingTap keeps the exit from running twice.
				item.Complete += delegate (Spine.AnimationState state, int trackIndex, int loopCount) {
					if (this.isWaitingTap) {
						OnTapFieldChangeEffectButton ();
					}
				};
			} else {
				OnFinishFieldChange ();
			}
		}

		/// <summary>
		/// Runs from the button or from the intro's completion. The exit animation reverses the
		/// label tweens on "OUT_txt_guildpoint" and starts the separate parin effect on
		/// "linkfparin_start". The chain continues only after that effect completes.
		/// </summary>
		public void OnTapFieldChangeEffectButton() {
			MonoSingleton<SoundManager>.instance.PlaySE ("149");
			this.isWaitingTap = false;
			this.fieldChangeButton.SetActive (false);
			var item = spineCommonEffect.SetAnimation("linkfgekiha_out", false);
			if (item != null) {
				item.Event += delegate (Spine.AnimationState state, int trackIndex, Spine.Event e) 
				{
					if (e.ToString() == "OUT_txt_guildpoint") {
						this.pointPosTween.PlayReverse();
						this.userPosTween.PlayReverse();
					} else if (e.ToString () == "linkfparin_start") {
						spineParinEffect.gameObject.SetActive (true);
						var item2 = spineParinEffect.SetAnimation ("linkfparin", false);
						if (item2 != null) {
							if (onReloadMainView != null) {
								onReloadMainView ();
							}
							item2.Event += delegate (Spine.AnimationState state2, int trackIndex2, Spine.Event e2) {
								if (e2.ToString ().IndexOf ("se_") != -1) {
									string s = e2.ToString().Substring( e2.ToString().IndexOf ("se_") + 3);
									if (seList.ContainsKey (s)) {
										MonoSingleton<SoundManager>.instance.PlaySE (seList [s]);
									} else {
										MonoSingleton<SoundManager>.instance.PlaySE (s);
									}
								}
							};
							item2.Complete += delegate (Spine.AnimationState state2, int trackIndex2, int loopCount2) {
								OnFinishFieldChange();
							};
						} else {
							OnFinishFieldChange ();
						}
					}
				};
			} else {
				OnFinishFieldChange ();
			}
		}

		/// <summary>
		/// Hides everything the field change showed and resumes the effect queue.
		/// </summary>
		private void OnFinishFieldChange() {
			this.fieldChangerNameLabel.gameObject.SetActive (false);
			this.fieldChangePointLabel.gameObject.SetActive (false);
			spineCommonEffect.gameObject.SetActive (false);
			spineParinEffect.gameObject.SetActive (false);
			this.PlayNextSpineAnimation ();
		}

		#endregion

		#region Spark animation

		/// <summary>
		/// The start index is read before ResetSparkIndex is called, and isOldSpark picks whether
		/// oldSparks or sparks are played.
		/// </summary>
		internal void StartSparkAnimation(bool isOldSpark) {
			this.sparkIndex = data.status.nextSparkIndex;
			data.status.ResetSparkIndex (isOldSpark);
			this.sparkList = isOldSpark ? data.status.oldSparks : data.status.sparks;
			this.PlaySparkBegining ();
		}

		/// <summary>
		/// Plays spark number sparkIndex and ends the chain step once the index passes the list's
		/// end. The spark's center is reported before its animation starts. spid values below 4 use
		/// the shared spark asset, and 1 or any unlisted value gives yellow. Values of 4 or more
		/// use a bonus asset; for collaboId 3 and spid 5 the path is "collabo/3/linkfield/spine/5".
		/// </summary>
		private void PlaySparkBegining() {
			spineCommonEffect.gameObject.SetActive (true);
			spineCommonEffect.transform.localPosition = new Vector3 (0, 0, 0);
			if (sparkList.Length <= sparkIndex) {
				spineCommonEffect.gameObject.SetActive (false);
				PlayNextSpineAnimation ();
				return;
			}

			this.spark = sparkList[sparkIndex];
			this.sparkRangeIndex = 0;
			if (this.onFinishSparkFall != null) {
				this.onFinishSparkFall (this.spark.getCenter ());
			}
			this.sparkUserNameLabel.gameObject.SetActive (false);
			this.sparkUserNameLabel.text = this.spark.hitUserName;
			string asset = string.Empty;
			string animation = string.Empty;
			if (this.spark.spid < 4) {
				asset = "linkfield/spine/spark";
				switch (this.spark.spid) {
				case 1:
				default:
					animation = "linkfspark_in_yellow";
					break;
				case 2:
					animation = "linkfspark_in_blue";
					break;
				case 3:
					animation = "linkfspark_in_red";
					break;
				}
			} else {
				if (data.collaboId > 0) {
					asset = string.Format ("collabo/{0}/linkfield/spine/{1}", data.collaboId, this.spark.spid);
				} else {
					asset = "linkfield/spine/bonusspark";
				}
				animation = "linkfspark_in_bonus";
			}
			Debug.Log ("asset:" + asset);
			Debug.Log ("anim:" + animation);
			spineCommonEffect.Create (SpineUtility.Load (new SpineUtility.SpineAssetDirect(asset, "motion"), loader));
			var item = spineCommonEffect.SetAnimation (animation, false);
			if (item != null) {
				item.Event += delegate(Spine.AnimationState state, int trackIndex, Spine.Event e) {
					if (e.ToString().IndexOf("se_") != -1) {
						string s = e.ToString().Substring( e.ToString().IndexOf ("se_") + 3);
						if (seList.ContainsKey (s)) {
							MonoSingleton<SoundManager>.instance.PlaySE (seList [s]);
						} else {
							MonoSingleton<SoundManager>.instance.PlaySE (s);
						}
					} else if (e.ToString () == "IN_txt_sparkername") {
						this.sparkUserNameLabel.gameObject.SetActive (true);
					} else if (e.ToString () == "OUT_txt_sparkername") {
						this.sparkUserNameLabel.gameObject.SetActive (false);
					}
				};
				// Normal sparks then animate cell by cell. Bonus sparks report all their cells at
				// once and move to the next spark.
				item.Complete += delegate(Spine.AnimationState state, int trackIndex, int loopCount) {
					if(this.spark.spid < 4) {
						PlaySparkEffect();
					} else {
						foreach (Spark.Effect effect in this.spark.sparkRange) {
							if (this.onFinishSparkFall != null) {
								this.onFinishSparkFall (effect);
							}
						}
						sparkIndex += 1;
						PlaySparkBegining ();
					}
				};
			} else {
				foreach (Spark.Effect effect in this.spark.sparkRange) {
					if (this.onFinishSparkFall != null) {
						this.onFinishSparkFall (effect);
					}
				}
				sparkIndex += 1;
				PlaySparkBegining ();
			}
		}

		/// <summary>
		/// Recursively plays one hit per cell of the current spark and reports each cell when its
		/// hit completes. The grid is five columns wide: gridNo 7 gives x=1, y=1 and local position
		/// (-115, 200). gridNo 5 gives x=-1, which wraps to 4, with y=0, giving (230, 300). Once
		/// every cell is done, it moves on to the next spark.
		/// </summary>
		private void PlaySparkEffect() {
			if (this.sparkRangeIndex < this.spark.sparkRange.Length) {
				Spark.Effect effect = this.spark.sparkRange [this.sparkRangeIndex];
				int x = effect.gridNo % 5 - 1;
				int y = (effect.gridNo - 1) / 5;
				if (x == -1) {
					x = 4;
				}
				int localX = 115 * (x - 2);
				int localY = 100 * (3 - y);
				spineCommonEffect.transform.localPosition = new Vector3 (localX, localY, 0);
				var item = spineCommonEffect.SetAnimation("linkfspark_spark", false);
				if (item != null) {
					item.Event += delegate (Spine.AnimationState state, int trackIndex, Spine.Event e) 
					{
						if (e.ToString().IndexOf("se_") != -1) {
							string s = e.ToString().Substring( e.ToString().IndexOf ("se_") + 3);
							if (seList.ContainsKey (s)) {
								MonoSingleton<SoundManager>.instance.PlaySE (seList [s]);
							} else {
								MonoSingleton<SoundManager>.instance.PlaySE (s);
							}
						}
					};
					// Each handler captures its own effect, so every completion reports the cell
					// it animated.
					item.Complete += delegate(Spine.AnimationState state, int trackIndex, int loopCount) {
						if (this.onFinishSparkFall != null) {
							this.onFinishSparkFall(effect);
						}
						this.sparkRangeIndex += 1;
						PlaySparkEffect();
					};
				} else {
					sparkIndex += 1;
					PlaySparkBegining ();
				}
			} else {
				sparkIndex += 1;
				PlaySparkBegining ();
			}
		}
		#endregion

		#region Stun animation

		/// <summary>
		/// Called every frame after initialization. The mask follows the stun flag, and the
		/// countdown shows the remaining seconds to three decimals; 2.5 seconds left shows "2.500".
		/// When the stun ends while its effect is showing, the exit animation plays once.
		/// </summary>
		internal void UpdateStunStatus() {
			this.stunMask.SetActive (data.status.isUnfinishedStun);
			if (data.status.isUnfinishedStun) {
				this.stunCountDownLabel.text = ((data.status.recoverStunTime - DateTime.UtcNow).TotalMilliseconds / 1000f).ToString ("0.000");
			} else if (isPlayingStunEffect) {
				PlayFinishStunEffect ();
			}
		}

		/// <summary>
		/// Without isJustStun, the loop starts at once and the queue continues without waiting.
		/// With it, the flag is cleared, the last grid cell is reported, and the intro plays. The
		/// countdown appears on "IN_txt_watch", and the loop and queue start when the intro
		/// completes.
		/// </summary>
		private void PlayStartStunEffect() {
			this.isPlayingStunEffect = true;
			spineCommonEffect.gameObject.SetActive (true);
			spineCommonEffect.Create (SpineUtility.Load (new SpineUtility.SpineAssetDirect("linkfield/spine/stun", "motion"), loader));
			if (!isJustStun) {
				spineCommonEffect.SetAnimation ("linkfstun_loop", true);
				this.stunCountDownLabel.gameObject.SetActive (true);
				this.PlayNextSpineAnimation ();
				return;
			}
			this.isJustStun = false;
			if (onFinishSparkFall != null) {
				onFinishSparkFall (Spark.Effect.GetEffectData (this.data.status.lastGridNo, data));
			}
			var item = spineCommonEffect.SetAnimation ("linkfstun_in", false);
			if (item != null) {
				item.Event += delegate (Spine.AnimationState state, int trackIndex, Spine.Event e) {
					if (e.ToString ().IndexOf ("se_") != -1) {
						string s = e.ToString().Substring( e.ToString().IndexOf ("se_") + 3);
						if (seList.ContainsKey (s)) {
							MonoSingleton<SoundManager>.instance.PlaySE (seList [s]);
						} else {
							MonoSingleton<SoundManager>.instance.PlaySE (s);
						}
					} else if (e.ToString () == "IN_txt_watch") {
						this.stunCountDownLabel.gameObject.SetActive (true);
					}
				};
				item.Complete += delegate (Spine.AnimationState state, int trackIndex, int loopCount) {
					spineCommonEffect.SetAnimation ("linkfstun_loop", true);
					this.PlayNextSpineAnimation ();
				};
			} else {
				spineCommonEffect.gameObject.SetActive (false);
				this.PlayNextSpineAnimation ();
			}
		}

		/// <summary>
		/// Started from UpdateStunStatus rather than from the queue, so it never calls
		/// PlayNextSpineAnimation. Clearing isPlayingStunEffect first stops later frames from
		/// starting it again.
		/// </summary>
		private void PlayFinishStunEffect() {
			this.isPlayingStunEffect = false;
			spineCommonEffect.gameObject.SetActive (true);
			var item = spineCommonEffect.SetAnimation ("linkfstun_out", false);
			if (item != null) {
				item.Event += delegate (Spine.AnimationState state, int trackIndex, Spine.Event e) {
					if (e.ToString ().IndexOf ("se_") != -1) {
						string s = e.ToString().Substring( e.ToString().IndexOf ("se_") + 3);
						if (seList.ContainsKey (s)) {
							MonoSingleton<SoundManager>.instance.PlaySE (seList [s]);
						} else {
							MonoSingleton<SoundManager>.instance.PlaySE (s);
						}
					} else if (e.ToString ().Equals ("OUT_txt_watch")) {
						this.stunCountDownLabel.gameObject.SetActive (false);
					}
				};
				item.Complete += delegate (Spine.AnimationState state, int trackIndex, int loopCount) {
					spineCommonEffect.gameObject.SetActive (false);
				};
			} else {
				spineCommonEffect.gameObject.SetActive (false);
			}
		}

		#endregion

		#region NoEnemy animation
		/// <summary>
		/// Reports the last grid cell, then plays the no-enemy animation and continues the queue
		/// when it completes.
		/// </summary>
		internal void PlayNoEnemyEffect() {
			if (onFinishSparkFall != null) {
				onFinishSparkFall (Spark.Effect.GetEffectData (this.data.status.lastGridNo, data));
			}
			spineCommonEffect.gameObject.SetActive (true);
			spineCommonEffect.Create (SpineUtility.Load (new SpineUtility.SpineAssetDirect("linkfield/spine/noenemy", "motion"), loader));
			var item = spineCommonEffect.SetAnimation ("linkfnoenemy", false);
			if (item != null) {
				item.Event += delegate (Spine.AnimationState state, int trackIndex, Spine.Event e) {
					if (e.ToString ().IndexOf ("se_") != -1) {
						string s = e.ToString().Substring( e.ToString().IndexOf ("se_") + 3);
						if (seList.ContainsKey (s)) {
							MonoSingleton<SoundManager>.instance.PlaySE (seList [s]);
						} else {
							MonoSingleton<SoundManager>.instance.PlaySE (s);
						}
					}
				};
				item.Complete += delegate (Spine.AnimationState state, int trackIndex, int loopCount) {
					spineCommonEffect.gameObject.SetActive (false);
					this.PlayNextSpineAnimation ();
				};
			} else {
				spineCommonEffect.gameObject.SetActive (false);
				this.PlayNextSpineAnimation ();
			}
		}
		#endregion


		#region GameStart animation

		/// <summary>
		/// Loads both guild cut-in bundles on demand and plays the versus intro from the loader's
		/// onLoad callback. Each texture becomes a centered sprite at one pixel per unit and
		/// replaces the illust_a or illust_b slot attachment. A texture or attachment that fails to
		/// load leaves that slot unchanged. The guild name labels show between the "vs_in" and
		/// "vs_out" events.
		/// </summary>
		internal void PlayGameStartEffect() {
			loader.Add (myGuildAssetName);
			loader.Add (vsGuildAssetName);

			loader.onLoad.Add (new EventDelegate (() => {
				myGuildNameLabel.text = data.myGuild.name;
				vsGuildNameLabel.text = data.vsGuild.name;
				
				spineCommonEffect.gameObject.SetActive (true);
				spineCommonEffect.Create (SpineUtility.Load (new SpineUtility.SpineAssetDirect("linkfield/spine/gamestart", "motion"), loader));
				var playerTexture = loader.LoadObject (myGuildAssetName, "char.png") as Texture2D;
				if (playerTexture != null) {
					playerSprite = Sprite.Create (playerTexture, new Rect (0f, 0f, (float)playerTexture.width, (float)playerTexture.height), new Vector2 (0.5f, 0.5f), 1f);
					if (playerSprite != null) {
						playerAttachment = this.CreateAttachment (playerSprite);
						if (playerAttachment != null)
							spineCommonEffect.skeletonAnimation.skeleton.FindSlot ("illust/illust_a").Attachment = playerAttachment;
					}
				}
				var enemyTexture = loader.LoadObject (vsGuildAssetName, "char.png") as Texture2D;
				if (enemyTexture != null) {
					enemySprite = Sprite.Create (enemyTexture, new Rect (0f, 0f, (float)enemyTexture.width, (float)enemyTexture.height), new Vector2 (0.5f, 0.5f), 1f);
					if (enemySprite != null) {
						enemyAttachment = this.CreateAttachment (enemySprite);
						if (enemyAttachment != null)
							spineCommonEffect.skeletonAnimation.skeleton.FindSlot ("illust/illust_b").Attachment = enemyAttachment;
					}
				}
				var item = spineCommonEffect.SetAnimation ("vs_in", false);
				if (item != null) {
					item.Event += delegate (Spine.AnimationState state, int trackIndex, Spine.Event e) {
						if (e.ToString ().IndexOf ("se_") != -1) {
							string s = e.ToString().Substring( e.ToString().IndexOf ("se_") + 3);
							if (seList.ContainsKey (s)) {
								MonoSingleton<SoundManager>.instance.PlaySE (seList [s]);
							} else {
								MonoSingleton<SoundManager>.instance.PlaySE (s);
							}
						} else if (e.ToString () == "vs_in") {
							myGuildNameLabel.gameObject.SetActive (true);
							vsGuildNameLabel.gameObject.SetActive (true);
						} else if (e.ToString () == "vs_out") {
							myGuildNameLabel.gameObject.SetActive (false);
							vsGuildNameLabel.gameObject.SetActive (false);
						} 
					};
					item.Complete += delegate (Spine.AnimationState state, int trackIndex, int loopCount) {
						this.OnFinishGameStartEffect ();
					};
				} else {
					this.OnFinishGameStartEffect ();
				}
			}));
			loader.Load (true);
		}

		/// <summary>
		/// Any exception from building the attachment returns null, which the caller treats as
		/// keeping the existing slot.
		/// </summary>
		private RegionAttachment CreateAttachment(Sprite sprite) {
			try {
				SpriteAttachmentLoader loader = new SpriteAttachmentLoader (sprite, Shader.Find ("Spine/SkeletonGhost"));
				return loader.NewRegionAttachment (null, sprite.name, string.Empty);
			} catch {
				return null;
			}
		}

		/// <summary>
		/// Destroys the two textures loaded for this effect and unloads their bundles. It then
		/// clears every onLoad callback, so this one does not run again on a later load, and
		/// continues the queue.
		/// </summary>
		private void OnFinishGameStartEffect() {
			spineCommonEffect.gameObject.SetActive (false);
			if (playerSprite != null) {
				if (playerSprite.texture != null) {
					DestroyImmediate (playerSprite.texture, true);
					playerSprite = null;
				}
			}
			if (enemySprite != null) {
				if (enemySprite.texture != null) {
					DestroyImmediate (enemySprite.texture, true);
					enemySprite = null;
				}
			}
			loader.Unload (myGuildAssetName);
			loader.Unload (vsGuildAssetName);
			loader.onLoad.Clear ();
			this.PlayNextSpineAnimation ();
		}
		#endregion

		#region GameEnd animation
		/// <summary>
		/// Plays at most once; later calls only lift the mask. For example, 120 against 120 points
		/// plays the lose animation. After the intro, the OK button appears and the result loops
		/// until it is tapped. This effect does not continue the queue.
		/// </summary>
		internal void PlayGameEndEffect() {
			if (isPlayedGameEnd) {
				spineMask.SetActive (false);
				return;
			}
			this.isPlayedGameEnd = true;
			this.isWinOfPlayeSide = data != null && data.status != null && data.status.myPoint > data.status.vsPoint;
			spineCommonEffect.gameObject.SetActive (true);
			spineCommonEffect.Create (SpineUtility.Load (new SpineUtility.SpineAssetDirect(string.Format ("linkfield/spine/result{0}", isWinOfPlayeSide ? "win" : "lose"), "motion"), loader));
			var item = spineCommonEffect.SetAnimation (isWinOfPlayeSide ? "win04_in" : "lose01_in", false);
			if (item != null) {
				item.Event += delegate (Spine.AnimationState state, int trackIndex, Spine.Event e) {
					if (e.ToString ().IndexOf ("se_") != -1) {
						string s = e.ToString().Substring( e.ToString().IndexOf ("se_") + 3);
						if (seList.ContainsKey (s)) {
							MonoSingleton<SoundManager>.instance.PlaySE (seList [s]);
						} else {
							MonoSingleton<SoundManager>.instance.PlaySE (s);
						}
					}
				};
				item.Complete += delegate (Spine.AnimationState state, int trackIndex, int loopCount) {
					okButton.SetActive(true);
					var item2 = spineCommonEffect.SetAnimation(isWinOfPlayeSide ? "win04_loop" : "lose01_loop", true);
					if (item2 != null) {
						item2.Event += delegate (Spine.AnimationState state2, int trackIndex2, Spine.Event e2) {
							if (e2.ToString ().IndexOf ("se_") != -1) {
								string s = e2.ToString().Substring( e2.ToString().IndexOf ("se_") + 3);
								if (seList.ContainsKey (s)) {
									MonoSingleton<SoundManager>.instance.PlaySE (seList [s]);
								} else {
									MonoSingleton<SoundManager>.instance.PlaySE (s);
								}
							}
						};
					} else {
						OnTapResultOkButton ();
					}
				};
			} else {
				OnTapResultOkButton ();
			}
		}

		/// <summary>
		/// Closes the result screen by hiding the mask, the effect and the button.
		/// </summary>
		public void OnTapResultOkButton() {
			this.spineMask.SetActive (false);
			spineCommonEffect.gameObject.SetActive (false);
			okButton.SetActive (false);
		}
		#endregion
		#endregion
	}
}
