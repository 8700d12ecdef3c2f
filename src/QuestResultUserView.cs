/*
 * Runs the player-side half of a quest result screen. AddAssets must run first: it stores the
 * clear data, queues icon, rank-up popup and sound loads, and builds the before/after rank
 * snapshot. OnLoadAssets then fills the rank bar, the per-character exp items and the support user
 * panel from that data. The rank bar animates one segment per level through StartRankExpProgress
 * and OnRankExpProgressFinished. OnRankExpProgressEnd then plays the rank-up popup if the level
 * rose, and the character exp items run after it. onSkip holds the skip action for whichever phase
 * is current, so OnSkip jumps straight to that phase's end state.
 */
using System.Collections.Generic;
using UnityEngine;

public class QuestResultUserView : MonoBehaviour
{
	public delegate void OnFinishedCallback();

	private delegate void OnSkipCallback();

	/// <summary>
	/// Holds the rank reward widgets plus the progress state that StartRankExpProgress steps
	/// through. The hidden fields are filled by Init and mutated during the animation.
	/// </summary>
	[System.Serializable]
	public class RewardInfo
	{
		public UILabel exp;

		public UILabel rank;

		public TweenProgressValue slider;

		public UILabel rankexp;

		public GameObject container;

		[HideInInspector]
		public int getExp;

		/// <summary>
		/// Level the bar has animated up to so far. It starts at prev_level and climbs by one per
		/// full-bar segment until it equals next_level.
		/// </summary>
		[HideInInspector]
		public int cur_level;

		[HideInInspector]
		public int prev_level;

		[HideInInspector]
		public long prev_exp;

		[HideInInspector]
		public long prev_exp_max;

		[HideInInspector]
		public int next_level;

		[HideInInspector]
		public long next_exp;

		[HideInInspector]
		public long next_exp_max;

		/// <summary>
		/// Set once the final, partial segment has been scheduled. The next StartRankExpProgress
		/// call then returns false, which ends the rank phase.
		/// </summary>
		[HideInInspector]
		public bool fin;

		/// <summary>
		/// Set when a segment fills the bar to a level up. The following StartRankExpProgress call
		/// consumes it to spawn the "Lv UP!!" label.
		/// </summary>
		[HideInInspector]
		public bool popup;

		/// <summary>
		/// Resets the bar to the pre-quest state. The rank label shows prev_level, the slider shows
		/// prev_exp/prev_exp_max, and the remaining-exp label stays hidden until the animation
		/// ends.
		/// </summary>
		public void Init(QuestData.UserResultInfo info)
		{
			rank.text = info.prev_level.ToString();
			getExp = info.exp;
			cur_level = info.prev_level;
			prev_level = info.prev_level;
			prev_exp = info.prev_exp;
			prev_exp_max = info.prev_exp_max;
			next_level = info.next_level;
			next_exp = info.next_exp;
			next_exp_max = info.next_exp_max;
			slider.value = Mathf.Clamp01((float)info.prev_exp / (float)info.prev_exp_max);
			fin = false;
			popup = false;
			rankexp.gameObject.SetActive(false);
		}
	}

	[SerializeField]
	private UserRankup rankupPopup;

	[SerializeField]
	private GameObject supportData;

	[SerializeField]
	private GameObject NoSupportLabel;

	[SerializeField]
	private List<QuestResultExpItem> expItems = new List<QuestResultExpItem>();

	public RewardInfo rewardInfo;

	public GameObject prefabLvup;

	[SerializeField]
	private QuestSupportUser supportUser;

	public UILabel friendPlus;

	private QuestData.PlayClear clearData;

	private UserRankup.Data userData;

	public OnFinishedCallback onFinished;

	/// <summary>
	/// False from AddAssets until the character exp phase starts. OnTapFriendRequest ignores taps
	/// while it is false.
	/// </summary>
	public bool isFinishedRankup { get; private set; }

	public GameObject mask;

	public GameObject skipMask;

	[SerializeField]
	private GameObject friendRequestButton;

	/// <summary>
	/// Action that OnSkip runs for the current phase. It is null when there is nothing left to
	/// skip.
	/// </summary>
	private OnSkipCallback onSkip;

	private AudioClip progressSEClip;

	/// <summary>
	/// Counts OnCharExpProgressFinished calls. The mask appears only when this equals the number of
	/// exp items.
	/// </summary>
	private int charExpProgressCount;

	public void AddAssets(QuestData.Loaders loaders, QuestData.PlayClear clearData)
	{
		this.clearData = clearData;
		isFinishedRankup = false;
		// Party can be null. In that case only the support user's icon, if any, is queued.
		if (clearData.party != null)
		{
			for (int i = 0; i < clearData.party.chars.Count; i++)
			{
				QuestData.Char @char = clearData.party.chars[i];
				if (@char.mid != 0L)
				{
					loaders.iconAsset.AddLoadMasterId(@char.mid);
				}
			}
		}
		if (clearData.support != null && clearData.support.mid != 0L)
		{
			loaders.iconAsset.AddLoadMasterId(clearData.support.mid);
		}
		QuestData.UserResultInfo userInfo = clearData.userInfo;
		// The same snapshot is passed to the rank-up popup here and again in OnLoadAssets, so
		// OnLoadAssets depends on AddAssets having run.
		userData = new UserRankup.Data
		{
			prev = new UserRankup.Data.RankInfo
			{
				charMax = userInfo.before_charamax,
				friendMax = userInfo.before_friendmax,
				level = userInfo.prev_level,
				questPt = userInfo.before_qptmax
			},
			aftr = new UserRankup.Data.RankInfo
			{
				charMax = userInfo.after_charamax,
				friendMax = userInfo.after_friendmax,
				level = userInfo.next_level,
				questPt = userInfo.after_qptmax
			},
			nextExp = userInfo.next_exp
		};
		rankupPopup.AddAssets(loaders.loader, userData);
		// Must match the path that OnLoadAssets loads progressSEClip from.
		loaders.loader.Add("se/103");
	}

	public void OnLoadAssets(QuestData.Loaders loaders, QuestData.PlayClear clearData)
	{
		// A missing support user is treated as the tutorial case. Friend-side exp is then
		// suppressed and the no-support label is shown instead of the support panel.
		bool isTutorial = clearData.support == null;
		rewardInfo.Init(clearData.userInfo);
		// Pairs each own card result with the friend card result at the same index.
		var cardInfos = Extensions.Zip(clearData.cardInfo, clearData.cardInfoFriend, (ColosseumData.CharResultInfo card, ColosseumData.CharResultInfo friend) => new { card, friend });
		if (clearData.party != null)
		{
			// Lines up exp item, card result pair and party character by index. Slots whose
			// character mid is 0 are left untouched.
			var zippedExpItems = Extensions.Zip(
				Extensions.Zip(expItems, cardInfos, (exp, info) => new { exp, info }),
				clearData.party.chars,
				(exp_info, ch) => new { exp_info, ch });

			foreach (var item in zippedExpItems)
			{
				if (item.ch.mid != 0L)
				{
					item.ch.disable = false;
					item.exp_info.exp.Init(item.exp_info.info.card, isTutorial ? null : item.exp_info.info.friend, (item.ch.mid != 0L) ? clearData.cardGetExp : 0);
					item.exp_info.exp.icon.Init(item.ch, loaders.iconAsset);
				}
			}
		}
		else
		{
			var zippedExpItemsWithInfo = Extensions.Zip(expItems, cardInfos, (exp, info) => new { exp, info });

			foreach (var item in zippedExpItemsWithInfo)
			{
				item.exp.Init(item.info.card, isTutorial ? null : item.info.friend, clearData.cardGetExp);
			}
		}
		if (!isTutorial)
		{
			supportUser.Init(loaders.iconAsset, clearData.support);
		}
		supportData.SetActive(!isTutorial);
		NoSupportLabel.SetActive(isTutorial);
		// During the protocol-level tutorial the friend request button is always hidden. Otherwise
		// it shows only when a support user exists and is not already a friend (friend == 0).
		if (MonoSingleton<ProtocolManager>.instance.isTutorial)
		{
			friendRequestButton.SetActive(false);
		}
		else
		{
			friendRequestButton.SetActive(!isTutorial && clearData.support.friend == 0);
		}
		// The label stays empty unless some friend points were gained.
		friendPlus.text = ((clearData.friendPlus > 0) ? Localization.Format("QST_RESULT_FRIEND_UP_FORMAT", clearData.friendPlus) : string.Empty);
		rankupPopup.OnLoadAssets(loaders.loader, userData);
		progressSEClip = (loaders.loader.LoadObject("se/103", "103") as AudioClip);
	}

	/// <summary>
	/// Shows the screen in the rank phase with the skip mask on. If the quest gave no user exp, it
	/// skips straight past the rank animation.
	/// </summary>
	public void Show()
	{
		base.gameObject.SetActive(true);
		NGUITools.SetActive(skipMask, true);
		onSkip = OnUserInfoSKip;
		if (clearData.userInfo.exp == 0)
		{
			OnUserInfoSKip();
		}
	}

	public void Hide()
	{
		base.gameObject.SetActive(false);
	}

	public void OnFinishedRankup()
	{
		rankupPopup.Hide();
		OnCharExpProgressStart();
	}

	public void OnFinishedStamp()
	{
		OnCharExpProgressStart();
	}

	/// <summary>
	/// Jumps the rank bar to its final state. It stops the sound, sets the slider to
	/// next_exp/next_exp_max and disables the tween. It shows the remaining exp to the next level,
	/// e.g. next_exp 20 of 200 shows "180", clamped at zero from below. It then goes on to
	/// OnRankExpProgressEnd with no delay.
	/// </summary>
	public void OnUserInfoSKip()
	{
		MonoSingleton<SoundManager>.instance.StopSE();
		rewardInfo.slider.value = Mathf.Clamp01((float)rewardInfo.next_exp / (float)rewardInfo.next_exp_max);
		rewardInfo.slider.enabled = false;
		rewardInfo.rankexp.gameObject.SetActive(true);
		rewardInfo.rankexp.text = ((long)Mathf.Clamp(rewardInfo.next_exp_max - rewardInfo.next_exp, 0L, int.MaxValue)).ToString();
		onSkip = null;
		OnRankExpProgressEnd();
	}

	/// <summary>
	/// Finishes every character exp item at once, clears the skip action and shows the mask. The
	/// achievement count is bumped here as on the normal completion path.
	/// </summary>
	public void OnCharInfoSKip()
	{
		NGUITools.SetActive(skipMask, false);
		foreach (QuestResultExpItem expItem in expItems)
		{
			expItem.Skip();
		}
		onSkip = null;
		NGUITools.SetActive(mask, true);
		GPGSAchievement.CountPlus(GPGSAchievement.AchieveType.CARD_LV_MAX);
	}

	public void OnSkip()
	{
		if (onSkip != null)
		{
			onSkip();
		}
	}

	public void OnClickDone()
	{
		if (onFinished != null)
		{
			onFinished();
		}
	}

	/// <summary>
	/// Schedules the next rank bar segment and returns true if a tween was started. Example: levels
	/// 5→7, prev 30/100, next 20/200. The first call sets cur_level to 6 and tweens 0.3→1. The
	/// second spawns "Lv UP!!", sets cur_level to 7 and tweens 0→1. The third spawns the label
	/// again, sets fin and tweens 0→0.1. The fourth returns false.
	/// </summary>
	public bool StartRankExpProgress()
	{
		if (rewardInfo.fin)
		{
			return false;
		}
		if (rewardInfo.popup)
		{
			// The label for a level reached by the previous full-bar segment is created here, when
			// the next segment begins.
			CreatePopupLabel(rewardInfo.container.transform);
			rewardInfo.popup = false;
		}
		// from and to both default to 0. If no branch sets a segment (for example, no level change
		// and next_exp at or above next_exp_max), the equality check below plays nothing and
		// returns false.
		rewardInfo.slider.from = 0f;
		rewardInfo.slider.to = 0f;
		rewardInfo.exp.text = ((rewardInfo.getExp > 0) ? ("+" + rewardInfo.getExp) : string.Empty);
		if (rewardInfo.prev_level < rewardInfo.next_level)
		{
			if (rewardInfo.cur_level == rewardInfo.prev_level)
			{
				rewardInfo.cur_level++;
				rewardInfo.popup = true;
				rewardInfo.slider.from = Mathf.Clamp01((float)rewardInfo.prev_exp / (float)rewardInfo.prev_exp_max);
				rewardInfo.slider.to = 1f;
				// Shorter fills animate faster. Duration runs from 0.2s to 1s by the fraction
				// covered, e.g. 0.3→1 covers 0.7 and gives 0.76s.
				rewardInfo.slider.duration = Mathf.Lerp(0.2f, 1f, Mathf.Clamp01(rewardInfo.slider.to - rewardInfo.slider.from));
			}
			else
			{
				if (rewardInfo.cur_level < rewardInfo.next_level)
				{
					rewardInfo.cur_level++;
					rewardInfo.popup = true;
					rewardInfo.slider.from = 0f;
					rewardInfo.slider.to = 1f;
					rewardInfo.slider.duration = 1f;
				}
				else if (rewardInfo.next_exp_max > 0 && rewardInfo.next_exp < rewardInfo.next_exp_max)
				{
					rewardInfo.fin = true;
					rewardInfo.slider.from = 0f;
					rewardInfo.slider.to = Mathf.Clamp01((float)rewardInfo.next_exp / (float)rewardInfo.next_exp_max);
					rewardInfo.slider.duration = Mathf.Lerp(0.2f, 1f, Mathf.Clamp01(rewardInfo.slider.to - rewardInfo.slider.from));
				}
			}
		}
		else if (rewardInfo.next_exp_max > 0 && rewardInfo.next_exp < rewardInfo.next_exp_max)
		{
			rewardInfo.fin = true;
			rewardInfo.slider.from = Mathf.Clamp01((float)rewardInfo.prev_exp / (float)rewardInfo.prev_exp_max);
			rewardInfo.slider.to = Mathf.Clamp01((float)rewardInfo.next_exp / (float)rewardInfo.next_exp_max);
			rewardInfo.slider.duration = Mathf.Lerp(0.2f, 1f, Mathf.Clamp01(rewardInfo.slider.to - rewardInfo.slider.from));
		}
		if (rewardInfo.slider.from != rewardInfo.slider.to)
		{
			rewardInfo.slider.ResetToBeginning();
			rewardInfo.slider.PlayForward();
			MonoSingleton<SoundManager>.instance.PlaySE(progressSEClip);
			return true;
		}
		// With nothing to animate, the slider is left at the segment start and the sound is not
		// played.
		rewardInfo.slider.value = rewardInfo.slider.from;
		return false;
	}

	/// <summary>
	/// After a segment ends, it either starts the next one or wraps up the rank phase. Wrapping up
	/// shows the remaining exp and calls OnRankExpProgressEnd after 0.5s. The rank label is bumped
	/// only when a new segment starts, since that means the finished one filled the bar to a level
	/// up.
	/// </summary>
	public void OnRankExpProgressFinished()
	{
		MonoSingleton<SoundManager>.instance.StopSE();
		if (!StartRankExpProgress())
		{
			rewardInfo.rankexp.gameObject.SetActive(true);
			rewardInfo.rankexp.text = ((long)Mathf.Clamp(rewardInfo.next_exp_max - rewardInfo.next_exp, 0L, int.MaxValue)).ToString();
			onSkip = null;
			Invoke("OnRankExpProgressEnd", 0.5f);
			return;
		}
		int result = 0;
		if (int.TryParse(rewardInfo.rank.text, out result))
		{
			result++;
			rewardInfo.rank.text = result.ToString();
		}
	}

	/// <summary>
	/// On a level rise, the rank-up popup plays and OnFinishedRankup continues the sequence once it
	/// closes. Otherwise the character phase starts immediately.
	/// </summary>
	public void OnRankExpProgressEnd()
	{
		if (rewardInfo.next_level > rewardInfo.prev_level)
		{
			rankupPopup.onFinished = OnFinishedRankup;
			rankupPopup.Play();
		}
		else
		{
			OnCharExpProgressStart();
		}
	}

	/// <summary>
	/// Marks the rank phase done, which enables friend requests. It makes OnCharInfoSKip the skip
	/// action and starts every exp item with OnCharExpProgressFinished as its completion callback.
	/// With zero user exp the items are skipped right away.
	/// </summary>
	public void OnCharExpProgressStart()
	{
		isFinishedRankup = true;
		onSkip = OnCharInfoSKip;
		foreach (QuestResultExpItem expItem in expItems)
		{
			expItem.onFinished = OnCharExpProgressFinished;
			expItem.StartProgress();
		}
		if (clearData.userInfo.exp == 0)
		{
			OnCharInfoSKip();
		}
	}

	public void OnCharExpProgressFinished()
	{
		charExpProgressCount++;
		if (charExpProgressCount == this.expItems.Count)
		{
			NGUITools.SetActive(mask, true);
			GPGSAchievement.CountPlus(GPGSAchievement.AchieveType.CARD_LV_MAX);
		}
	}

	private void CreatePopupLabel(Transform parent, int size = 24)
	{
		// The local position and scale are reset after parenting, so the label appears at the
		// container's origin at unit scale.
		GameObject gameObject = UnityEngine.Object.Instantiate(prefabLvup);
		gameObject.transform.parent = parent;
		gameObject.transform.localPosition = Vector3.zero;
		gameObject.transform.localScale = Vector3.one;
		PopupLabel component = gameObject.GetComponent<PopupLabel>();
		component.delay = 0f;
		component.label.text = "Lv UP!!";
		component.label.fontSize = size;
		component.gameObject.SetActive(true);
	}

	public void OnTapFriendRequest()
	{
		if (!isFinishedRankup)
		{
			return;
		}
		if (clearData.support == null)
		{
			return;
		}
		// Sends a friend request to the support user and shows an alert for the returned status.
		// Status 0 is sent, 1 is already requested, 2 is own list full and 3 is their list full.
		// Any other value gets the error text. A response without a status key is handled as 0.
		ProtocolService.DefaultService defaultService = new ProtocolService.DefaultService();
		defaultService.request.param.Add("friendid", clearData.support.uid);
		defaultService.url = "friend/appreq/";
		defaultService.onRecieveResponse += delegate(ProtocolService.ProtocolServiceBase response)
		{
			IDictionary<string, object> param = response.responseObject.param;
			int num = 0;
			object value;
			if (param.TryGetValue("status", out value))
			{
				num = int.Parse(value.ToString());
			}
			switch (num)
			{
			case 0:
				Alert.cautionDesc = Localization.Format("FRND_APPLY_FORMAT", clearData.support.name, System.Environment.NewLine);
				break;
			case 1:
				Alert.cautionDesc = Localization.Get("FRND_APPLY_ALREADY");
				break;
			case 2:
				Alert.cautionDesc = Localization.Get("FRND_MAX_MYSELF");
				break;
			case 3:
				Alert.cautionDesc = Localization.Get("FRND_MAX_OTHER");
				break;
			default:
				Alert.cautionDesc = Localization.Get("FRND_APPLY_ERROR");
				break;
			}
			MonoSingleton<SceneManager>.instance.AddScene(SceneId.Alert);
		};
		ProtocolManager.Request(defaultService);
	}
}
