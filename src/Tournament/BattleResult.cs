/*
 * Shows the tournament battle result screen. Show queues the win or lose effect, the navigator and
 * the character icon assets on the loader, and OnLoadAssets fills the point and experience panels
 * once they arrive. An Animator then drives the sequence through animation events: it pauses for a
 * tap in OnTapWait, then OnAnimationFinished counts up money and OnExpProgressStart animates each
 * character's experience bar. The Animator is held at speed 0 while a tap or the bars are pending,
 * and resumes when OnClick or the last finished bar releases it. With no BootParam, random sample
 * data fills the screen.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace Tournament
{
	public class BattleResult : MonoBehaviour
	{
		public delegate void OnDoneCallback();

		/// <summary>
		/// Labels of the point panel. OnLoadAssets writes the win, remaining, HP and turn points,
		/// the round sprite, the rank and the gained points into them.
		/// </summary>
		[Serializable]
		private class PointInfo
		{
			public GameObject winPanel;
			public UILabel   winLabel;
			public UILabel   winPt;
			public UILabel   remainPt;
			public UILabel   hpPt;
			public UILabel   turnPt;
			public UISprite  round;

			public UILabel   rank;
			public UILabel   point;
		};

		/// <summary>
		/// Labels of the experience block. get_money and get_exp are set in OnLoadAssets and read
		/// later by OnAnimationFinished, which counts gran up to get_money.
		/// </summary>
		[Serializable]
		private class ExpInfo
		{
			public TweenProgressText gran;
			public UILabel rank;
			public UILabel nextExp;
			public TweenProgressValue exp;
			public UILabel getExp;
			[HideInInspector]
			public int get_money;
			[HideInInspector]
			public int get_exp;
		};

		public OnDoneCallback onDone;

		[SerializeField]
		private AssetBundleLoader loader;

		[SerializeField]
		private TournamentBattlePlay battlePlay;

		[SerializeField]
		private Animator animator;

		[SerializeField]
		private UITexture bgTexture;

		[SerializeField]
		private UISprite tapNext;

		[SerializeField]
		private GameObject itemPrefab;

		[SerializeField]
		private GameObject headerPanel;

		[SerializeField]
		private GameObject pointPanel;

		[SerializeField]
		private GameObject expPanel;

		[SerializeField]
		private SpineUtility	spineEffect;

		[SerializeField]
		private List<ColosseumExpItem> expItems = new List<ColosseumExpItem>();

		[SerializeField]
		private ColosseumNavi naviChar;

		[SerializeField]
		private UITable resultTable;

		[SerializeField]
		private UILabel   totlaPoint;

		[SerializeField]
		private PointInfo pointInfo;

		[SerializeField]
		private ColosseumEntryVSUser enemyInfo;

		[SerializeField]
		private ExpInfo expInfo;

		[SerializeField]
		private List<GameObject> objects = new List<GameObject>();

		private BattleData.BattleDirection	direction;

		private BattlePartyData	partyData;

		private BattleData.UserInfo	enemyData;

		/// <summary>
		/// Number of exp items whose bar has no more steps to play; it is compared with
		/// expItems.Count to decide when the Animator may resume.
		/// </summary>
		private int finCount;

		private CharacterIconAsset charAsset;

		/// <summary>
		/// True while experience bars are playing, so a tap in OnClick skips them instead of
		/// releasing a tap wait.
		/// </summary>
		private bool expAnimation;

		/// <summary>
		/// Spine animation name for the result effect, such as win04 or lose01; _loop is appended
		/// when the effect starts.
		/// </summary>
		private string effectAnimName;

		private BootParam	bootParam;

		// ローカルへの引数
		public class BootParam
		{
			public bool win;
			public int resultType;
			// 相手ナビID
			public int navi_id;
			public BattleData.BattleDirection	direction;
			public BattleData.UserInfo	enemyInfo;
			public BattlePartyData	party;
			public TournamentInfoData	result;
			public UserResultInfoData	userInfo;
			public List<CharResultInfoData>	charaInfos;
		}

		/// <summary>
		/// Per-character experience before and after the battle, taken from CharResultInfoData or
		/// made up as sample data, then copied by position onto one ColosseumExpItem each.
		/// </summary>
		public class CharExp
		{
			public int max_level; // レベルMax

			public int	prev_level;				// 前回のレベル
			public long	prev_exp;				// 前回の経験値
			public long prev_exp_max;			// 前回のレベルの最大経験値

			public int	next_level;				// 今回のレベル
			public long	next_exp;				// 今回の経験値
			public long next_exp_max;			// 今回のレベルの最大経験値
		}
	
		/// <summary>
		/// The Animator is disabled and set back to speed 1 so a paused earlier run does not carry
		/// over; only StartAnimation enables it again, after the assets load.
		/// </summary>
		public void Show(BootParam bootParam, OnDoneCallback callback, Texture2D bgTex)
		{
			animator.enabled = false;
			animator.speed = 1f;

			this.bootParam = bootParam;

			onDone = callback;
			bgTexture.mainTexture = bgTex;

			foreach(var obj in objects)
			{
				obj.SetActive(false);
			}

			loader.Clear();

			// The icon asset helper is built once and reused by later Show calls on the same
			// loader.
			if(charAsset == null)
			{
				charAsset = new CharacterIconAsset(loader);
			}
			
			if(bootParam != null)
			{
				this.direction = bootParam.direction;
				this.partyData = bootParam.party;
				this.enemyData = bootParam.enemyInfo;
				loader.Add(bootParam.win ? "battle/result/win_2" : "battle/result/lose_2");
				naviChar.AddAssets(loader, bootParam.navi_id, null);
			}
			else
			{
				// Without a BootParam, both the win and lose effects and navigator 1 are queued,
				// because OnLoadAssets picks win or lose at random only after loading.
				direction = null;
				partyData = null;
				enemyData = null;
				loader.Add("battle/result/win_2");
				loader.Add("battle/result/lose_2");
				naviChar.AddAssets(loader, 1, null);
			}

			if(partyData != null)
			{
				foreach(var chara in partyData.charas)
				{
					// A master ID of 0 marks an empty slot and loads nothing.
					if(chara.mid != 0)
					{
						charAsset.AddLoadMasterId(chara.mid);
					}
				}
			}

			if(enemyData != null && enemyData.leader_data.mid != 0)
			{
				charAsset.AddLoadMasterId(enemyData.leader_data.mid);
			}

			// EventDelegate.Set replaces any earlier onLoad handler, so a single OnLoadAssets runs
			// for this load.
			EventDelegate.Set(loader.onLoad, OnLoadAssets);
			loader.Load();
		}

		public void OnLoadAssets()
		{
			string arena = string.Empty;
			string round = string.Empty;
			RESULTTYPE type;
			int winPt = 0;
			int leavePt = 0;
			int hpPt = 0;
			int turnPt = 0;
			ENTRYTYPE etype = ENTRYTYPE.ENTRY;
			int rank = 0;
			int get_point = 0;
			int get_money = 0;
			int get_exp = 0;
			int total_pt = 0;
			int current_level = 0;
			long prev_exp = 0L;
			long prev_exp_max = 0L;
			int next_level = 0;
			long next_exp = 0L;
			long next_exp_max = 0L;
			var charExps = new List<CharExp>();

			// Copies the server values into locals so the UI code below is shared with the
			// sample-data branch.
			if(bootParam != null)
			{
				get_money = bootParam.userInfo.money;
				get_exp = bootParam.userInfo.exp;
				arena = bootParam.result.area_name;
				round = bootParam.result.GetRound();
				total_pt = bootParam.result.total_pt;
				type = bootParam.result.res;
				winPt = bootParam.result.result_pt;
				leavePt = bootParam.result.live_pt;
				hpPt = bootParam.result.hp_pt;
				turnPt = bootParam.result.turn_pt;
				etype = bootParam.result.type;
				rank = bootParam.result.rank;
				get_point = bootParam.result.get_pt;
				current_level = bootParam.userInfo.prev_level;
				prev_exp = bootParam.userInfo.prev_exp;
				prev_exp_max = bootParam.userInfo.prev_exp_max;
				
				next_level = bootParam.userInfo.next_level;
				next_exp = bootParam.userInfo.next_exp;
				next_exp_max = bootParam.userInfo.next_exp_max;

				foreach(var info in bootParam.charaInfos)
				{
					CharExp data = new CharExp();
					data.max_level = info.max_level;
					data.prev_level = info.prev_level;
					data.prev_exp = info.prev_exp;
					data.prev_exp_max = info.prev_exp_max;

					data.next_level = info.next_level;
					data.next_exp = info.next_exp;
					data.next_exp_max = info.next_exp_max;
					charExps.Add(data);
				}
			}
			else
			{
				// Debug code
				bootParam = new BootParam();
				// bootParam is replaced here, so later reads of bootParam.win work. One CharExp is
				// made for each exp item so every bar has data.
				bootParam.win = UnityEngine.Random.Range(0f, 1f) > 0.5f;
				bootParam.resultType = 4;
				arena = "西東京";
				round = "1次予選";
				get_money = 12345;
				get_exp = 1234;
				total_pt = UnityEngine.Random.Range(0, 99999999);
				type = (RESULTTYPE)UnityEngine.Random.Range(1, 4);
				winPt = UnityEngine.Random.Range(0, 1000);
				leavePt = UnityEngine.Random.Range(0, 1000);
				hpPt = UnityEngine.Random.Range(0, 1000);
				turnPt = UnityEngine.Random.Range(0, 1000);
				etype = (ENTRYTYPE)UnityEngine.Random.Range(1, 5);
				rank = UnityEngine.Random.Range(0, 1000);
				get_point = UnityEngine.Random.Range(0, 1000);
				current_level = 10;
				prev_exp_max = 1000L;
				prev_exp = (long)UnityEngine.Random.Range(0f, (float)prev_exp_max);
				next_level = UnityEngine.Random.Range(11, 20);
				next_exp_max = 1000L;
				next_exp = (long)UnityEngine.Random.Range(0f, (float)next_exp_max);

				charExps.Clear();
				foreach(var item in expItems)
				{
					CharExp data = new CharExp();
					data.max_level = 10;
					data.prev_level = 1;
					data.prev_exp_max = 1000L;
					data.prev_exp = (long)UnityEngine.Random.Range(0f, (float)data.prev_exp_max);

					data.next_level = UnityEngine.Random.Range(2, 10);
					data.next_exp_max = 1000L;
					data.next_exp = (long)UnityEngine.Random.Range(0f, (float)data.next_exp_max);
					charExps.Add(data);
				}
			}

			// The experience panel starts hidden; only the header and point panels show at first.
			gameObject.SetActive(true);
			headerPanel.SetActive(true);
			pointPanel.SetActive(true);
			expPanel.SetActive(false);
			
			// Total points with thousands grouping; for example, 1234567 becomes 1,234,567pt in a
			// culture that groups with commas.
			totlaPoint.text = string.Format("{0:#,0}pt", total_pt);
			// The win line appears only for a win with positive win points and a WIN or EXCELENT
			// result; EXCELENT picks the perfect-win text.
			if(bootParam.win && winPt > 0 && (type == RESULTTYPE.WIN || type == RESULTTYPE.EXCELENT))
			{
				pointInfo.winPanel.SetActive(true);
				pointInfo.winLabel.text = Localization.Get(type == RESULTTYPE.EXCELENT ? "CMN_PERFECT_WIN" : "CMN_WIN");
				pointInfo.winPt.text = string.Format("+{0}", winPt);
			}
			else
			{
				pointInfo.winPanel.SetActive(false);
			}
			
			pointInfo.remainPt.text = string.Format("+{0}", leavePt);
			pointInfo.hpPt.text = string.Format("+{0}", hpPt);

			// Turn points may be negative: 3 shows as +3, 0 as +0 and -5 as -5.
			pointInfo.turnPt.text = string.Format(turnPt > -1 ? "+{0}" : "{0}", turnPt);

			// Re-lays out the result table after its label texts have changed.
			resultTable.Reposition();

			// Any entry type not listed, including ENTRY, shows the first-round sprite.
			switch(etype)
			{
			case ENTRYTYPE.SECONDROUND:
				pointInfo.round.spriteName = "tournament_text_round_2";
				break;
			case ENTRYTYPE.CONSOLATION:
				pointInfo.round.spriteName = "tournament_text_repechage";
				break;
			case ENTRYTYPE.FINALROUND:
				pointInfo.round.spriteName = "tournament_text_final";
				break;
			case ENTRYTYPE.DECIDE:
				pointInfo.round.spriteName = "tournament_text_rank";
				break;
			default:
				pointInfo.round.spriteName = "tournament_text_round_1";
				break;
			}
			pointInfo.round.MakePixelPerfect();

			pointInfo.rank.text = rank.ToString();
			pointInfo.point.text = get_point.ToString();

			expInfo.gran.value = 0f;
			expInfo.rank.text  = next_level.ToString();
			// The header shows the post-battle level and fill; for example, next_exp 250 of 1000
			// gives a 0.25 bar and 750 to the next level.
			expInfo.exp.value  = (float)next_exp / (float)next_exp_max;
			expInfo.nextExp.text  = (next_exp_max - next_exp).ToString();
			expInfo.getExp.text = get_exp > 0 ? string.Format("+{0}", get_exp) : string.Empty;
			expInfo.get_exp = get_exp;
			expInfo.get_money = get_money;

			if(enemyData != null)
			{
				enemyInfo.Init(charAsset, enemyData);
			}

			if(partyData != null)
			{
				for(int i = 0; i < expItems.Count; ++i)
				{
					var item = expItems[i];
					item.icon.detail = CharacterIconBase.DETAIL.NONE;
					// Icon taps stay off during the result animation. OnAnimationFinished turns
					// them back on for icons that got a charaID here.
					item.icon.enbableCollider = false;
					if(i < partyData.charas.Count && partyData.charas[i].mid != 0)
					{
						item.icon.Init(partyData.charas[i], charAsset);
						if(!string.IsNullOrEmpty(partyData.charas[i].cid))
						{
							item.icon.detail = CharacterIconBase.DETAIL.TAP;
							item.icon.userID = "0";
							item.icon.charaID = partyData.charas[i].cid;
							item.icon.enbableCollider = false;
						}
					}
					else
					{
						// Slots past the party size, or with mid 0, get an empty icon.
						item.icon.Init(null, charAsset);
					}
				}
			}

			// Each bar starts at the level and fill from before the battle; cur_level then steps
			// toward next_level in StartCharaExpProgress.
			for(int i = 0; i < expItems.Count; ++i)
			{
				var item = expItems[i];
				if(i < charExps.Count)
				{
					var exp = charExps[i];
					item.level_max = exp.max_level;
					item.cur_level = exp.prev_level;
					item.prev_level = exp.prev_level;
					item.prev_exp = exp.prev_exp;
					item.prev_exp_max = exp.prev_exp_max;
					item.next_level = exp.next_level;
					item.next_exp = exp.next_exp;
					item.next_exp_max = exp.next_exp_max;
					item.fin = false;
					item.popup = false;
					item.expLabel.gameObject.SetActive(false);
					// A zero maximum shows an empty bar instead of dividing.
					item.slider.value = exp.prev_exp_max != 0 ? Mathf.Clamp01((float)exp.prev_exp / (float)exp.prev_exp_max) : 0f;
					item.levelLabel.text = GetLevelString(item.cur_level, item.level_max);
				}
			}

			expPanel.transform.localPosition = Vector3.zero;

			string animBGnm;
			// The win and lose layouts differ in panel positions, in the Animator's result flag,
			// and in the navigator asset and effect animation.
			if(bootParam.win)
			{
				headerPanel.transform.localPosition = new Vector3(0f, 300f, 0f);
				pointPanel.transform.localPosition  = new Vector3(0f, -640f, 0f);

				animator.SetBool("result", true);
				naviChar.LoadAssets(loader, "001");

				animBGnm  = "battle/result/win_2";
				// resultType picks the win effect; for example, 4 gives win04, which is played
				// below as win04_loop.
				effectAnimName = string.Format("win{0:00}", bootParam.resultType);
			}
			else
			{
				headerPanel.transform.localPosition = Vector3.zero;
				pointPanel.transform.localPosition  = Vector3.zero;

				animator.SetBool("result", false);
				naviChar.LoadAssets(loader, "003");

				animBGnm  = "battle/result/lose_2";
				effectAnimName = "lose01";
			}
			// Sorting orders put the navigator (4) in front of the effect (2).
			naviChar.spine.sortingOrder = 4;

			var anim = new SpineUtility.SpineAssetDirect(animBGnm, "skeleton");
			spineEffect.Create(SpineUtility.Load(anim, loader));
			spineEffect.SetAnimation(effectAnimName + "_loop", true);
			spineEffect.sortingOrder = 2;

			Invoke("StartAnimation", 0.2f);
		}

		private void StartAnimation()
		{
			animator.enabled = true;
		}

		// call by animation event
		public void OnCharaPopup()
		{
			naviChar.PlayPopup();
		}

		// call by animation event
		public void OnTapWait()
		{
			// Freezes the Animator until OnClick sees the visible tap prompt and restores speed 1.
			animator.speed = 0f;
			tapNext.gameObject.SetActive(true);
		}

		/// <summary>
		/// A tap first skips running experience bars; otherwise it releases a tap wait. With
		/// neither pending, it does nothing.
		/// </summary>
		private void OnClick()
		{
			if(expAnimation)
			{
				SkipExpProgress();
				expAnimation = false;
			}
			else if(tapNext.gameObject.activeSelf)
			{
				animator.speed = 1f;
				tapNext.gameObject.SetActive(false);
			}
		}

		/// <summary>
		/// Spawns a Lv UP!! popup from itemPrefab under the given parent, centered and at unit
		/// scale.
		/// </summary>
		private void CreatePopupLabel(Transform parent, int size = 24)
		{
			var item = Instantiate(itemPrefab);
			item.transform.parent = parent;
			item.transform.localPosition = Vector3.zero;
			item.transform.localScale = Vector3.one;
			var l = item.GetComponent<PopupLabel>();
			l.delay = 0f;
			l.label.text = "Lv UP!!";
			l.label.fontSize = size;
			l.gameObject.SetActive(true);
		}

		/// <summary>
		/// Plays one step of a bar and returns true if a tween started; each finished tween leads
		/// back here through OnExpProgressFinished. Example with prev_level 3, next_level 5, prev
		/// 400/1000 and next 250/1000: step one fills 0.4 to 1 (level 4), step two 0 to 1 (level
		/// 5), and step three 0 to 0.25 and sets fin. The call after that returns false.
		/// </summary>
		private bool StartCharaExpProgress(ColosseumExpItem item)
		{
			if(item.fin) return false;

			// The Lv UP!! popup for a level gained in the previous step appears only when the next
			// step begins, after that step's tween has finished.
			if(item.popup)
			{
				CreatePopupLabel(item.container.transform, 20);
				item.popup = false;
			}

			item.slider.from = 0f;
			item.slider.to = 0f;
			if(item.prev_level < item.next_level)
			{
				if(item.cur_level == item.prev_level)
				{
					item.cur_level += 1;
					item.popup = true;
					item.slider.from = Mathf.Clamp01((float)item.prev_exp / (float)item.prev_exp_max);
					item.slider.to = 1f;
					// Duration grows with distance: filling 0.4 to 1 takes Lerp(0.2, 1, 0.6) =
					// 0.68 seconds.
					item.slider.duration = Mathf.Lerp(0.2f, 1f, Mathf.Clamp01(item.slider.to - item.slider.from));
				}
				else if(item.cur_level < item.next_level)
				{
					item.cur_level += 1;
					item.popup = true;
					item.slider.from = 0f;
					item.slider.to = 1f;
					item.slider.duration = 1f;
				}
				else if(item.next_exp_max > 0 && item.next_exp < item.next_exp_max)
				{
					// Final step after the last level gained: the bar fills from empty to the new
					// fraction.
					item.fin = true;
					item.slider.from = 0f;
					item.slider.to = Mathf.Clamp01((float)item.next_exp / (float)item.next_exp_max);
					item.slider.duration = Mathf.Lerp(0.2f, 1f, Mathf.Clamp01(item.slider.to - item.slider.from));
				}
			}
			else
			{
				// No level gained: the bar moves from the old fill to the new one within the same
				// level, as a single finishing step.
				if(item.next_exp_max > 0 && item.next_exp < item.next_exp_max)
				{
					item.fin = true;
					item.slider.from = Mathf.Clamp01((float)item.prev_exp / (float)item.prev_exp_max);
					item.slider.to = Mathf.Clamp01((float)item.next_exp / (float)item.next_exp_max);
					item.slider.duration = Mathf.Lerp(0.2f, 1f, Mathf.Clamp01(item.slider.to - item.slider.from));
				}
			}

			// Equal from and to leaves nothing to animate, so the value is set directly and the
			// caller counts the item as finished.
			if(item.slider.from != item.slider.to)
			{
				item.slider.ResetToBeginning();
				item.slider.PlayForward();
				return true;
			}
			else
			{
				item.slider.value = item.slider.from;
			}
			return false;
		}

		private string GetLevelString(int cur, int max)
		{
			return string.Format("Lv{0}/{1}", cur, max);
		}

		/// <summary>
		/// Refreshes the level text, then starts the next step. When none starts, it shows the exp
		/// still needed (unless the item is at max level) and counts the item as finished.
		/// </summary>
		private void CheckFinished(ColosseumExpItem item)
		{
			item.levelLabel.text = GetLevelString(item.cur_level, item.level_max);
			if(!StartCharaExpProgress(item))
			{
				if(item.next_level < item.level_max)
				{
					item.expLabel.gameObject.SetActive(true);
					// The remainder is clamped to 0..Int32.MaxValue before printing; for example,
					// 1000 - 250 shows 750.
					item.expLabel.text = Mathf.Clamp((float)(item.next_exp_max - item.next_exp), 0f, (float)Int32.MaxValue).ToString();
				}
				++finCount;
			}
		}

		/// <summary>
		/// Jumps every bar to its final level and fill, disables the slider tweens and lets the
		/// Animator resume.
		/// </summary>
		private void SkipExpProgress()
		{
			foreach(var item in expItems)
			{
				item.levelLabel.text = GetLevelString(item.next_level, item.level_max);
				item.slider.value = item.next_exp_max != 0 ? Mathf.Clamp01((float)item.next_exp / (float)item.next_exp_max) : 0f;
				item.slider.enabled = false;

				if(item.next_level < item.level_max)
				{
					item.expLabel.gameObject.SetActive(true);
					item.expLabel.text = Mathf.Clamp((float)(item.next_exp_max - item.next_exp), 0f, (float)Int32.MaxValue).ToString();
				}
			}
			animator.speed = 1f;
		}

		// call by animation event
		public void OnExpProgressStart()
		{
			// Pauses the Animator and starts every bar. If no bar has anything to animate,
			// finCount already equals the item count and the Animator resumes at once.
			animator.speed = 0f;
			expAnimation = true;
			finCount = 0;

			foreach(var item in expItems)
			{
				CheckFinished(item);
			}

			if(finCount >= expItems.Count)
			{
				expAnimation = false;
				animator.speed = 1f;
			}
		}

		// call by slider
		public void OnExpProgressFinished(ColosseumExpItem item)
		{
			// Each finished tween advances its own item; the Animator resumes once the last item
			// counts as finished.
			CheckFinished(item);

			if(finCount >= expItems.Count)
			{
				expAnimation = false;
				animator.speed = 1f;
			}
		}

		// call by animation event
		public void OnAnimationFinished()
		{
			// アニメーションが終わったら経験値の表示するためColliderをenableにします。
			for(int i = 0; i < expItems.Count; i++)
			{
				var item = expItems[i];
				if(!string.IsNullOrEmpty(item.icon.charaID))
				{
					item.icon.enbableCollider = true;
				}
			}
			// With money gained, gran counts up to it over 0.5 seconds; with none, the experience
			// step starts right away.
			if(0 < expInfo.get_money)
			{
				expInfo.gran.SetValue(expInfo.get_money, 0.5f);
			}
			else
			{
				OnGranAnimationFinished();
			}
		}

		public void OnGranAnimationFinished()
		{
			OnExpProgressStart();
		}

		public void OnClickReplay()
		{
			// Replay hides this screen and plays the stored battle direction again; without one,
			// as with sample data, it does nothing.
			if(direction != null)
			{
				gameObject.SetActive(false);
				battlePlay.Play(direction, OnBattleFinished);
			}
		}

		public void OnClickDone()
		{
			if(onDone != null)
			{
				onDone();
			}
		}

		public void Hide()
		{
			gameObject.SetActive(false);
		}

		public void OnBattleFinished()
		{
			// After a replay the screen returns and the Animator restarts its Idle state from the
			// beginning.
			gameObject.SetActive(true);
			animator.Play("Idle", -1, 0f);
		}
	}
}
