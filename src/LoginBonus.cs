/*
 * Runs a login bonus scene. It reads the first entry of the boot data, queues its assets, and once
 * they load fills a page of reward slots and plays the reward sequence. The sequence steps through
 * LoginBonusState: an optional navigator jump and first speech, a mark flying onto today's slot,
 * the reward popup, then the second speech and a preview of the next slot. Animation callbacks and
 * taps advance the step, and toSkip holds the running coroutine so a skip tap can stop it. On
 * finish, any remaining entries restart the scene with the first entry dropped; otherwise it opens
 * announcements or closes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class LoginBonus : MonoBehaviour
{
	/// <summary>
	/// Each run reads only the first dictionary; OnTapToFinish passes the rest on to the next run.
	/// </summary>
	public class BootParam
	{
		public List<IDictionary<string, object>> loginBonusDatas;

		public NoticeNumPrefab unreadAnnounceNoticeNumPrefab;
	}

	/// <summary>
	/// States are compared and incremented as numbers, so their order is the flow order.
	/// </summary>
	public enum LoginBonusState
	{
		MIKO_POPUP,
		FIRST_SPEAK,
		ITEM_POPUP,
		SECOND_SPEAK
	}

	public delegate void OnFinishLoginBonus();

	[Serializable]
	private class MikoSpeak
	{
		public GameObject baseObject;

		[SerializeField]
		private LoginBonusNavi miko;

		[SerializeField]
		private TypewriterEffectEx firstSpeakAnim;

		[SerializeField]
		private TypewriterEffectEx secondSpeakAnim;

		private TypewriterEffectEx currentAnim;

		/// <summary>
		/// The first call uses the first label after a 0.5 s delay; later calls use the second
		/// label with no delay, because currentAnim is then set. The caller's handler goes on
		/// onFinished, followed by one that returns the navigator to idle and clears the list.
		/// </summary>
		public IEnumerator Start(string text, EventDelegate del)
		{
			firstSpeakAnim.gameObject.SetActive(value: false);
			secondSpeakAnim.gameObject.SetActive(value: false);
			float popupTime;
			if (currentAnim == null)
			{
				currentAnim = firstSpeakAnim;
				popupTime = 0.5f;
			}
			else
			{
				currentAnim = secondSpeakAnim;
				popupTime = 0f;
			}
			currentAnim.enabled = false;
			EventDelegate.Add(currentAnim.onFinished, del);
			EventDelegate.Add(currentAnim.onFinished, delegate
			{
				miko.SpeakFinish();
				currentAnim.onFinished = null;
			});
			currentAnim.GetComponent<UILabel>().text = text;
			yield return new WaitForSeconds(popupTime);
			baseObject.SetActive(value: true);
			yield return new WaitForSeconds(0.05f);
			currentAnim.gameObject.SetActive(value: true);
			currentAnim.enabled = true;
			miko.SpeakStart();
		}

		/// <summary>
		/// Clearing onFinished also drops the caller's handler, so a stopped speech never reports
		/// that it finished.
		/// </summary>
		public void ForceStopSpeak()
		{
			currentAnim.StopAllCoroutines();
			currentAnim.onFinished = null;
			miko.SpeakFinish();
		}
	}

	[Serializable]
	private class GetMarkAnimationObject
	{
		[SerializeField]
		private GameObject baseObject;

		[SerializeField]
		private TweenAlpha alpha;

		/// <summary>
		/// Public so LoginBonus can attach its own handler to the end of the move before it calls
		/// Init.
		/// </summary>
		public TweenPosition position;

		[SerializeField]
		private TweenScale scale;

		/// <summary>
		/// Fades the mark in, then moves and scales it toward targetPos; the object hides when the
		/// move ends.
		/// </summary>
		public void Init(Vector3 targetPos)
		{
			baseObject.SetActive(value: true);
			EventDelegate.Add(alpha.onFinished, delegate
			{
				position.to = targetPos;
				position.enabled = true;
				scale.enabled = true;
				EventDelegate.Add(position.onFinished, delegate
				{
					baseObject.SetActive(value: false);
				});
			});
			alpha.enabled = true;
		}
	}

	[Serializable]
	private class GetPopup
	{
		[SerializeField]
		private GameObject baseObject;

		[SerializeField]
		private MultiTypeIcon icon;

		[SerializeField]
		private UILabel numLabel;

		[SerializeField]
		private UILabel bonusNameLabel;

		[SerializeField]
		private SpineUtility spineBackLight;

		private SpineUtility.SpineAsset spineAsset;

		private BonusData.Loaders loaders;

		/// <summary>
		/// Must run before Show, which builds the back light from this asset and the icon from
		/// these loaders.
		/// </summary>
		public void OnLoadAsset(BonusData.Loaders loaders)
		{
			this.loaders = loaders;
			SpineUtility.SpineAssetDirect asset = new SpineUtility.SpineAssetDirect("quest/result/first_bonus", "radiation");
			spineAsset = SpineUtility.Load(asset, loaders.loader);
		}

		public void Show(LoginBonusItem.Data data)
		{
			baseObject.SetActive(value: true);
			spineBackLight.Create(spineAsset, "radiation", null);
			icon.Init(loaders, data);
			numLabel.text = Localization.Format("CMN_NO_NAME_COUNT_FORMAT", data.num);
			bonusNameLabel.text = Localization.Format("CMN_ITEMS_FORMAT", data.name, data.num);
		}

		public void Hide()
		{
			baseObject.SetActive(value: false);
		}
	}

	[SerializeField]
	private List<LoginBonusItem> items = new List<LoginBonusItem>();

	public OnFinishLoginBonus onFinishLoginBonus;

	private List<LoginBonusItem.Data> itemDatas = new List<LoginBonusItem.Data>();

	[SerializeField]
	private GameObject main;

	[SerializeField]
	private AssetBundleLoader loader;

	[SerializeField]
	private ImageLoader imageLoader;

	[SerializeField]
	private GameObject normalTitle;

	[SerializeField]
	private UITexture eventTitle;

	[SerializeField]
	private UITexture bottomDescImage;

	[SerializeField]
	private GameObject tapMarkRight;

	[SerializeField]
	private GameObject tapMarkBottom;

	[SerializeField]
	private GameObject loginDayGroup;

	[SerializeField]
	private UISprite loginDaySprite;

	[SerializeField]
	private GameObject welcomeCountGroup;

	[SerializeField]
	private UILabel welcomeCountLabel;

	[SerializeField]
	private UITable welcomeCountAdjust;

	[SerializeField]
	private LoginBonusNavi miko;

	[SerializeField]
	private TweenPosition mikoJumpAnim;

	[SerializeField]
	private GameObject SkipMask;

	private LoginBonusState _current;

	[SerializeField]
	private MikoSpeak mikoSpeak;

	[SerializeField]
	private GetMarkAnimationObject AnimatedGetMark;

	[SerializeField]
	private GetPopup getPopup;

	[SerializeField]
	private GameObject getPopupHideMask;

	[SerializeField]
	private GameObject panelToLast;

	[SerializeField]
	private GameObject dummyPosition;

	[SerializeField]
	private LoginBonusItem dummyItem;

	/// <summary>
	/// Holds the latest sequence coroutine so OnTapToSkip can stop it.
	/// </summary>
	private Coroutine toSkip;

	private BonusData.Loaders loaders;

	private int naviId;

	private string firstSpeak;

	private string secondSpeak;

	private LoginBonusItem todayGetItem;

	private LoginBonusItem nextGetItem;

	private bool isLoop;

	private bool isMiko;

	private bool isShopWelcomeBonus;

	private int shopWelcomeCount;

	private BootParam bootParam;

	/// <summary>
	/// The skip mask is shown only during FIRST_SPEAK.
	/// </summary>
	private int CurrentState
	{
		get
		{
			return (int)_current;
		}
		set
		{
			switch (_current = (LoginBonusState)value)
			{
			case LoginBonusState.FIRST_SPEAK:
				SkipMask.SetActive(value: true);
				break;
			case LoginBonusState.MIKO_POPUP:
			case LoginBonusState.ITEM_POPUP:
			case LoginBonusState.SECOND_SPEAK:
				SkipMask.SetActive(value: false);
				break;
			}
		}
	}

	private void Awake()
	{
		main.SetActive(value: false);
		mikoSpeak.baseObject.SetActive(value: false);
		loaders = new BonusData.Loaders(loader);
	}

	public void OnStartScene(object param)
	{
		CurrentState = 0;
		int num = 0;
		bootParam = (param as BootParam);
		if (bootParam != null)
		{
			// An empty list throws here.
			IDictionary<string, object> loginBonusData = bootParam.loginBonusDatas[0];
			object value;
			if (loginBonusData.TryGetValue("navi_id", out value))
			{
				// Values are parsed from their string form, so a non-numeric value throws.
				naviId = int.Parse(value.ToString());
			}
			if (loginBonusData.TryGetValue("voice_id", out value))
			{
				num = int.Parse(value.ToString());
			}
			if (loginBonusData.TryGetValue("bonuses", out value))
			{
				foreach (object item in value as object[])
				{
					itemDatas.Add(new LoginBonusItem.Data(loaders, item as IDictionary<string, object>));
				}
			}
			if (loginBonusData.TryGetValue("first_speak", out value))
			{
				firstSpeak = value.ToString();
			}
			if (loginBonusData.TryGetValue("second_speak", out value))
			{
				secondSpeak = value.ToString();
			}
			if (loginBonusData.TryGetValue("is_loop", out value))
			{
				// Flags count as true only for the value 1.
				isLoop = (int.Parse(value.ToString()) == 1);
			}
			if (loginBonusData.TryGetValue("is_miko", out value))
			{
				isMiko = (int.Parse(value.ToString()) == 1);
			}
			if (loginBonusData.TryGetValue("banner_url", out value))
			{
				eventTitle.gameObject.SetActive(value: true);
				normalTitle.SetActive(value: false);
				imageLoader.LoadTexture(eventTitle, value.ToString(), sharedKey: true);
			}
			if (loginBonusData.TryGetValue("bottom_banner", out value))
			{
				bottomDescImage.gameObject.SetActive(value: true);
				imageLoader.LoadTexture(bottomDescImage, value.ToString(), sharedKey: true);
			}
			else
			{
				bottomDescImage.gameObject.SetActive(value: false);
			}
			// The key's presence alone switches the day display to the welcome counter.
			if (loginBonusData.TryGetValue("welcome_count", out value))
			{
				isShopWelcomeBonus = true;
				shopWelcomeCount = int.Parse(value.ToString());
			}
		}
		// isMiko chooses the navigator flow and which tap hint is shown.
		if (isMiko)
		{
			miko.AddAssets(loaders.loader, naviId, num);
			tapMarkRight.SetActive(value: true);
			tapMarkBottom.SetActive(value: false);
		}
		else
		{
			tapMarkRight.SetActive(value: false);
			tapMarkBottom.SetActive(value: true);
		}
		loaders.loader.Add("quest/result/first_bonus");
		EventDelegate.Add(loader.onLoad, OnLoadAsset);
		loader.Load(true);
	}

	public void OnLoadAsset()
	{
		// The page start is the gotten count rounded down to a multiple of 10: with 23 gotten, the
		// slots show entries 20 onward.
		int num = itemDatas.Count((LoginBonusItem.Data i) => i.isGotten);
		num -= num % 10;
		// Slots past the end of the data are hidden. The first ungotten entry on the page becomes
		// today's slot, and the second becomes the next slot.
		for (int i = 0; i < items.Count; i++)
		{
			if (itemDatas.Count > num + i)
			{
				items[i].Init(loaders, itemDatas[num + i]);
				if (!itemDatas[num + i].isGotten)
				{
					if (todayGetItem == null)
					{
						todayGetItem = items[i];
					}
					else if (nextGetItem == null)
					{
						nextGetItem = items[i];
					}
				}
			}
			else
			{
				items[i].gameObject.SetActive(value: false);
			}
		}
		// If no second ungotten entry is on this page but the bonus loops or more than one entry
		// is still ungotten, the first slot serves as the next position.
		if ((isLoop || itemDatas.Count((LoginBonusItem.Data i) => !i.isGotten) > 1) && nextGetItem == null)
		{
			nextGetItem = items[0];
		}
		getPopup.OnLoadAsset(loaders);
		if (isShopWelcomeBonus)
		{
			loginDayGroup.SetActive(value: false);
			welcomeCountGroup.SetActive(value: true);
			welcomeCountLabel.text = shopWelcomeCount.ToString();
			welcomeCountAdjust.Reposition();
		}
		else
		{
			loginDayGroup.SetActive(value: true);
			welcomeCountGroup.SetActive(value: false);
			// The day is the gotten count mod 10 plus 1: 23 gotten selects common_text_4.
			loginDaySprite.spriteName = string.Format("common_text_{0}", itemDatas.Count((LoginBonusItem.Data a) => a.isGotten) % 10 + 1);
		}
		main.SetActive(value: true);
		// Without the navigator, the sequence goes straight to the get-mark animation.
		if (isMiko)
		{
			miko.Init(loaders.loader, naviId);
			toSkip = StartCoroutine(mikoJump());
		}
		else
		{
			OnFinishedMikoSpeak();
		}
		MonoSingleton<SceneManager>.instance.HideLoading(0f);
	}

	private IEnumerator mikoJump()
	{
		yield return null;
		mikoJumpAnim.ResetToBeginning();
		mikoJumpAnim.PlayForward();
	}

	/// <summary>
	/// Moves to FIRST_SPEAK; the first speech calls OnFinishedMikoSpeak when its typing ends.
	/// </summary>
	public void OnFinishMikoMove()
	{
		miko.PopupAnimation();
		miko.PlayVoice();
		CurrentState++;
		toSkip = StartCoroutine(mikoSpeak.Start(firstSpeak, new EventDelegate(OnFinishedMikoSpeak)));
	}

	/// <summary>
	/// When the mark's flight ends, today's slot plays its get scale. When that scale ends, the
	/// popup opens unless the state has already reached ITEM_POPUP, as happens when a skip tap
	/// opened it first.
	/// </summary>
	public void OnFinishedMikoSpeak()
	{
		EventDelegate.Add(AnimatedGetMark.position.onFinished, delegate
		{
			EventDelegate.Add(todayGetItem.scale.onFinished, delegate
			{
				if (_current < LoginBonusState.ITEM_POPUP)
				{
					toSkip = StartCoroutine(ShowGetPopup(todayGetItem.data));
				}
			});
			todayGetItem.GetNow();
		});
		AnimatedGetMark.Init(todayGetItem.transform.localPosition);
	}

	/// <summary>
	/// Enters ITEM_POPUP. The gotten mask is set again here for the skip path, where GetNow never
	/// ran.
	/// </summary>
	private IEnumerator ShowGetPopup(LoginBonusItem.Data data)
	{
		CurrentState = 2;
		getPopupHideMask.SetActive(value: false);
		yield return new WaitForSeconds(0.2f);
		getPopup.Show(data);
		todayGetItem.GetMaskShowWhenSkip();
		// nowRoop is the 1-based page of the gotten count, and lastRoop is the entry count divided
		// by 10, rounded down. When today's reward is the last on its page and the pages differ,
		// the slots reload with the next page: 19 gotten of 30 gives 2 and 3, so slots load
		// entries 20 to 29.
		int nowRoop = itemDatas.Count((LoginBonusItem.Data i) => i.isGotten) / 10 + 1;
		int lastRoop = itemDatas.Count / 10;
		if (lastRoop != nowRoop && itemDatas.Count((LoginBonusItem.Data i) => i.isGotten) % 10 == 9)
		{
			for (int i = 0; i < 10; i++)
			{
				// Each inner coroutine yields the slot, which Unity treats as a one-frame wait, so
				// slots refill one per frame.
				yield return StartCoroutine(ResetIcons(i, i + nowRoop * 10));
			}
		}
		yield return new WaitForSeconds(1f);
		getPopupHideMask.SetActive(value: true);
	}

	private IEnumerator ResetIcons(int prefabIndex, int dataIndex)
	{
		yield return items[prefabIndex].Init(loaders, itemDatas[dataIndex]);
	}

	/// <summary>
	/// Moves from ITEM_POPUP to SECOND_SPEAK; the second speech has an empty finish handler.
	/// </summary>
	public void OnTapToHidePopup()
	{
		getPopup.Hide();
		CurrentState++;
		if (isMiko)
		{
			toSkip = StartCoroutine(mikoSpeak.Start(secondSpeak, new EventDelegate(delegate
			{
			})));
		}
		// The next slot loses its gotten mark, and a copy with a back effect is placed over it.
		// With no next slot, the copy is hidden.
		if (nextGetItem != null)
		{
			nextGetItem.GetNext();
			dummyItem.Init(loaders, nextGetItem.data);
			dummyItem.ShowBackEffect();
			dummyPosition.transform.localPosition = nextGetItem.transform.localPosition;
		}
		else
		{
			dummyPosition.SetActive(value: false);
		}
		panelToLast.SetActive(value: true);
	}

	/// <summary>
	/// With more than one entry left, the scene swaps to itself without the first entry and keeps
	/// the announcement prefab for the last run.
	/// </summary>
	public void OnTapToFinish()
	{
		if (isMiko)
		{
			miko.StopVoice();
		}
		MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT);
		if (bootParam != null)
		{
			if (bootParam.loginBonusDatas.Count > 1)
			{
				MonoSingleton<SceneManager>.instance.SwapScene(SceneId.LoginBonus, new BootParam
				{
					loginBonusDatas = bootParam.loginBonusDatas.Skip(1).ToList(),
					unreadAnnounceNoticeNumPrefab = bootParam.unreadAnnounceNoticeNumPrefab
				});
				return;
			}
			// Only the last run opens announcements or notifies the other scenes, then removes
			// this scene.
			if (bootParam.unreadAnnounceNoticeNumPrefab != null)
			{
				MonoSingleton<SceneManager>.instance.AddScene(SceneId.Announce, bootParam.unreadAnnounceNoticeNumPrefab);
			}
			else
			{
				MonoSingleton<SceneManager>.instance.SendMessageAll("OnCloseAddedScene", GetComponent<SceneRoot>());
			}
			MonoSingleton<SceneManager>.instance.RemoveScene(SceneId.LoginBonus);
		}
	}

	public void OnTapToSkip()
	{
		if (toSkip != null)
		{
			StopCoroutine(toSkip);
		}
		if (toSkip != null)
		{
			StopCoroutine(toSkip);
		}
		// During the first speech, a skip stops the speech and opens the popup, which sets
		// ITEM_POPUP; the increment below then lands on SECOND_SPEAK.
		if (_current == LoginBonusState.FIRST_SPEAK)
		{
			mikoSpeak.ForceStopSpeak();
			StartCoroutine(ShowGetPopup(todayGetItem.data));
		}
		CurrentState++;
	}
}
