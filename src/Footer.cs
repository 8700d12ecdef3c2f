/*
 * Drives the bottom navigation bar: showing and hiding it, selecting its toggle buttons, moving to
 * a scene when a button is pressed, and showing badges on the buttons. Each TYPE value from HOME
 * to GACHA is also the index of its toggle in buttons. Badges follow a priority: a "next" mark
 * outranks an event mark, which outranks a text caption. Control reads a keyed dictionary and
 * applies that priority through the Enable* methods and SetCaptionMark.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Footer : MonoBehaviour
{
	/// <summary>
	/// HOME through GACHA are 0 to 5 and double as indices into buttons. NONE is -1, which
	/// SetActiveButton's range check rejects and SetCaptionMark maps to no caption.
	/// </summary>
	public enum TYPE
	{
		HOME,
		QUEST,
		BATTLE,
		PARTY,
		SHOP,
		GACHA,
		NONE = -1
	}

	[Serializable]
	public class CaptionMark
	{
		public GameObject obj;

		public UILabel label;
	}

	/// <summary>
	/// Grey tint for the battle sprite and label while battle is locked.
	/// </summary>
	private static Color maskColor = new Color32(80, 80, 80, 255);

	public UIPlayAnimation _anim;

	public List<UIToggle> buttons = new List<UIToggle>();

	public List<UISpriteAnimation> grids = new List<UISpriteAnimation>();

	private bool isShow;

	public Animation gridAnim;

	public GameObject battleLockMask;

	public UISprite battleSprite;

	public UILabel battleLabel;

	public GameObject battleGridAnim;

	public BoxCollider battleCollider;

	public GameObject questNextMark;

	public GameObject questEventMark;

	public GameObject battleNextMark;

	public GameObject battleEventMark;

	public UILabel battleNextWins;

	public UILabel tournamentBattles;

	public UIGrid grid;

	public CaptionMark homeCapt;

	public CaptionMark questCapt;

	public CaptionMark battleCapt;

	public CaptionMark partyCapt;

	public CaptionMark shopCapt;

	public CaptionMark gachaCapt;

	/// <summary>
	/// Set by the OnPress handlers just before the scene change. It stays NONE until the first
	/// press, and the battle-lock press does not change it.
	/// </summary>
	public Footer.TYPE lastTapType = Footer.TYPE.NONE;

	private void Start()
	{
		// With the scaler on, the root's width is split evenly across the grid's children. For
		// example, a width of 1136 with 6 children gives cells about 189.3 wide.
		int childCount = grid.transform.childCount;
		if (grid.transform.childCount > 0)
		{
			if (UIScaler.enableScaler)
			{
				grid.cellWidth = (float)UIScaler.GetWidth(base.GetComponentInParent<UIRoot>()) / (float)grid.transform.childCount;
			}
			grid.Reposition();
		}
	}

	public void Show(bool anim)
	{
		// isShow makes repeated calls do nothing until Hide runs.
		if (!isShow)
		{
			isShow = true;
			base.gameObject.SetActive(true);
			// The animated child is moved back to the origin before it is shown.
			_anim.transform.localPosition = Vector3.zero;
			if (anim)
			{
				_anim.Play(true);
			}
			else
			{
				// With no animation, enabling the panel shows the bar straight away.
				_anim.GetComponent<UIPanel>().enabled = true;
			}
			gridAnim.Play(gridAnim.clip.name);
		}
	}

	/// <summary>
	/// With anim, the show animation plays in reverse and the GameObject is not deactivated here.
	/// Without anim, the GameObject is switched off at once.
	/// </summary>
	public void Hide(bool anim)
	{
		if (isShow)
		{
			isShow = false;
			if (anim)
			{
				_anim.Play(false);
			}
			else
			{
				base.gameObject.SetActive(false);
			}
		}
	}

	public void SetActiveButton(Footer.TYPE type)
	{
		int num = (int)type;
		// Only values inside the list's range are applied, so NONE or an index past the last
		// button does nothing.
		if (num >= 0 && num < buttons.Count)
		{
			buttons[num].value = true;
		}
	}

	/// <summary>
	/// instantTween is turned on for every toggle so the selection jumps without tweening.
	/// Afterwards it is set to false on all of them, whatever it was before.
	/// </summary>
	public void SetActiveButtonFast(Footer.TYPE type)
	{
		foreach (UIToggle item in buttons)
		{
			item.instantTween = true;
		}
		SetActiveButton(type);
		foreach (UIToggle item2 in buttons)
		{
			item2.instantTween = false;
		}
	} 

	public void ResetButtons()
	{
		foreach (UIToggle item in buttons)
		{
			item.value = false;
		}
	}

	/// <summary>
	/// Write-only switch that turns each button's BoxCollider on or off. Buttons without a collider
	/// are skipped.
	/// </summary>
	public bool isEnable
	{
		set
		{
			foreach (UIToggle button in buttons)
			{
				BoxCollider component = button.GetComponent<BoxCollider>();
				if (component != null)
				{
					component.enabled = value;
				}
			}
		}
	}

	public void OnPressHome()
	{
		lastTapType = Footer.TYPE.HOME;
		MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.MyPage);
	}

	public void OnPressQuest()
	{
		lastTapType = Footer.TYPE.QUEST;
		MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.Quest);
	}

	public void OnPressBattle()
	{
		lastTapType = Footer.TYPE.BATTLE;
		MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.BattleTop);
	}

	/// <summary>
	/// Does not change scene. It fills the alert text from a localized template, passing a newline
	/// as its argument, and adds the Alert scene on top.
	/// </summary>
	public void OnPressBattleLock()
	{
		Alert.cautionDesc = Localization.Format("CMN_BATTLE_LOCK", new object[1]
		{
			Environment.NewLine
		});
		MonoSingleton<SceneManager>.instance.AddScene(SceneId.Alert);
	}

	public void OnPressParty()
	{
		lastTapType = Footer.TYPE.PARTY;
		MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.Party);
	}

	public void OnPressShop()
	{
		lastTapType = Footer.TYPE.SHOP;
		MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.Shop);
	}

	public void OnPressGacha()
	{
		lastTapType = Footer.TYPE.GACHA;
		MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.Gacha);
	}

	public void OnGridTrigger(int index)
	{
		// Restarts the chosen sprite animation from its first frame.
		if (index < grids.Count)
		{
			UISpriteAnimation uISpriteAnimation = grids[index];
			uISpriteAnimation.ResetToBeginning();
			uISpriteAnimation.Play();
		}
	}

	public void EnableBattleButton(bool on)
	{
		if (on)
		{
			battleLockMask.SetActive(false);
			battleSprite.color = Color.white;
			battleLabel.color = Color.white;
			battleGridAnim.SetActive(true);
			battleCollider.enabled = true;
		}
		else
		{
			battleLockMask.SetActive(true);
			battleSprite.color = maskColor;
			battleLabel.color = maskColor;
			battleGridAnim.SetActive(false);
			battleCollider.enabled = false;
			SetCaptionMark(Footer.TYPE.BATTLE, null);
		}
	}

	public void EnableBattleNextMark(bool on, int wins = 0)
	{
		battleNextMark.SetActive(on);
		// The win count is written even when the mark is being hidden.
		battleNextWins.text = wins.ToString();
		if (on)
		{
			// The next mark takes priority, so the event mark and the caption are cleared.
			EnableBattleEventMark(false);
			SetCaptionMark(Footer.TYPE.BATTLE, null);
		}
	}

	public void EnableBattleEventMark(bool on)
	{
		battleEventMark.SetActive(on);
		if (on)
		{
			SetCaptionMark(Footer.TYPE.BATTLE, null);
		}
	}

	public void EnableQuestNextMark(bool on)
	{
		questNextMark.SetActive(on);
		if (on)
		{
			EnableQuestEventMark(false);
			SetCaptionMark(Footer.TYPE.QUEST, null);
		}
	}

	public void EnableQuestEventMark(bool on)
	{
		// While the quest next mark is showing, the event mark is forced off, whatever on is.
		if (questNextMark.activeSelf)
		{
			questEventMark.SetActive(false);
			return;
		}
		questEventMark.SetActive(on);
		if (on)
		{
			SetCaptionMark(Footer.TYPE.QUEST, null);
		}
	}

	public void tournamentBattleCount(string str)
	{
		if (!string.IsNullOrEmpty(str))
		{
			tournamentBattles.text = str;
			int result = 0;
			// The label shows for text that is not a number or for any number of 1 or more. For
			// example, "3" and "abc" show it, while "0" hides it.
			tournamentBattles.gameObject.SetActive(!int.TryParse(str, out result) || result >= 1);
		}
		else
		{
			tournamentBattles.gameObject.SetActive(false);
		}
	}

	public void SetCaptionMark(Footer.TYPE type, string text)
	{
		CaptionMark captionMark = null;
		switch (type)
		{
		case Footer.TYPE.HOME:
			captionMark = homeCapt;
			break;
		case Footer.TYPE.QUEST:
			captionMark = questCapt;
			break;
		case Footer.TYPE.BATTLE:
			captionMark = battleCapt;
			break;
		case Footer.TYPE.PARTY:
			captionMark = partyCapt;
			break;
		case Footer.TYPE.SHOP:
			captionMark = shopCapt;
			break;
		case Footer.TYPE.GACHA:
			captionMark = gachaCapt;
			break;
		}
		// NONE, or any other value outside the switch, leaves captionMark null and nothing
		// happens.
		if (captionMark != null)
		{
			// A null or empty text hides the caption.
			if (!string.IsNullOrEmpty(text))
			{
				captionMark.label.text = text;
				captionMark.obj.SetActive(true);
			}
			else
			{
				captionMark.obj.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Each value is turned into a string, and flags are read with int.Parse, so text that is not
	/// an integer throws. The order matters: the next and lock flags run first because they decide
	/// whether the lower-priority keys are applied at all.
	/// </summary>
	public void Control(IDictionary<string, object> data)
	{
		object value;
		if (data.TryGetValue("h_capt", out value))
		{
			SetCaptionMark(Footer.TYPE.HOME, value.ToString());
		}
		if (data.TryGetValue("q_next", out value))
		{
			EnableQuestNextMark(int.Parse(value.ToString()) == 1);
		}
		// This checks the mark's current state, which can come from an earlier call when q_next is
		// missing.
		if (!questNextMark.activeSelf)
		{
			if (data.TryGetValue("q_event", out value))
			{
				EnableQuestEventMark(int.Parse(value.ToString()) == 1);
			}
			if (!questEventMark.activeSelf && data.TryGetValue("q_capt", out value))
			{
				SetCaptionMark(Footer.TYPE.QUEST, value.ToString());
			}
		}
		if (data.TryGetValue("b_lock", out value))
		{
			// A b_lock of 1 means locked. Any other integer unlocks the button.
			bool on = int.Parse(value.ToString()) != 1;
			EnableBattleButton(on);
		}
		// While battle is locked, b_next, b_event and b_capt are ignored.
		if (!battleLockMask.activeSelf)
		{
			if (data.TryGetValue("b_next", out value))
			{
				int num = int.Parse(value.ToString());
				// A positive count shows the mark with that number. Zero or less hides it.
				EnableBattleNextMark(0 < num, num);
			}
			if (!battleNextMark.activeSelf)
			{
				if (data.TryGetValue("b_event", out value))
				{
					EnableBattleEventMark(int.Parse(value.ToString()) == 1);
				}
				if (!battleEventMark.activeSelf && data.TryGetValue("b_capt", out value))
				{
					SetCaptionMark(Footer.TYPE.BATTLE, value.ToString());
				}
			}
		}
		if (data.TryGetValue("p_capt", out value))
		{
			SetCaptionMark(Footer.TYPE.PARTY, value.ToString());
		}
		if (data.TryGetValue("s_capt", out value))
		{
			SetCaptionMark(Footer.TYPE.SHOP, value.ToString());
		}
		if (data.TryGetValue("g_capt", out value))
		{
			SetCaptionMark(Footer.TYPE.GACHA, value.ToString());
		}
	}
}
