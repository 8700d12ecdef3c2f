/*
 * A tall list cell for one character: the icon, a level text and a column of CompositionSkills
 * rows, with passive skills first and then normal skills. Init fills the rows, moves the skill
 * header, sizes the widget and back mask with GetHeight, and restores the selection number from
 * data.select. Selection lives both in data.select and in whether backMask is active; IsSelected
 * reads backMask. Icon clicks and skill-row clicks go to the frame's callbacks, and onSelect runs
 * after onClickCallback.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using CompositionRecipe = CompositionData.CompositionRecipes.Recipe;

public class CompositionCharItemFrame : MonoBehaviour, IconInterface
{
	public CharacterIcon		cicon			= null;
	public List<CompositionSkills>	items;

	public	UISprite			lineSprite		= null;
	public	UISprite			backMask		= null;
	public	UISprite			abilitySprite	= null;
	public	UISprite			skillSprite		= null;
	public	UILabel				numberLabel		= null;
	public	UILabel				levelLabel		= null;

	public	int		select	= 0;
	public	OnClickCallback	onClickCallback			= null;
	public	OnClickCallback	onClickLongCallback		= null;
	public	OnClickSkillCallback	onClickSkillCallback	= null;

	[HideInInspector]
	public	List<EventDelegate>	onSelect		= new List<EventDelegate>();

	public delegate void OnClickCallback (CompositionCharItemFrame frame);
	public delegate void OnClickSkillCallback (CompositionCharItemFrame frame, MasterData.Skill skill);

	public CharacterListData.Char		data		= null;

	private bool pressed = false;
	private float lastTime;
	float duration		= 0.5f;
	int marginIconHeight = 5;

	static float ITEMHEIGHT = 31f;
	static float MINHEIGHT = 200f;
	static float MAXHEIGHT = 320f;
	static float MINCOUNT = 6f;
	/// <summary>
	/// Up to 6 skills in total give 200. Each skill past 6 adds 31, truncated to an int. For
	/// example, 3 passive and 5 normal skills give 200 + 31 × 2 = 262.
	/// </summary>
	public static float GetHeight(CharacterListData.Char data)
	{
		var count = data.pskills.Count + data.skills.Count;
		float height = MINHEIGHT;

		if (count > MINCOUNT)
		{
			height = (int)(MINHEIGHT + ITEMHEIGHT * (count - MINCOUNT));
		}
		
		return height;
	}

	/// <summary>
	/// Wiring happens in Awake, before any Init, so the inspector-set items list must already
	/// exist.
	/// </summary>
	private void Awake()
	{
		cicon.onClickCallback		= OnIconClick;
		cicon.onClickLongCallback	= OnIconClickLong;

		foreach (var item in items)
		{
			item.onClickSkillCallback	= OnClickSkill;
		}
	}

	public void Init(CharacterListData.Char data = null, CharacterIconAsset asset = null)
	{
		this.data	= data;

		CharacterIcon.Data	charData = new CharacterIcon.Data(data);
		charData.select	= 0;

		cicon.Init(charData, asset);

		levelLabel.text		= data.sortDispParam;

		// The ability header is shown only when there are passive skills.
		abilitySprite.gameObject.SetActive(data.pskills.Count > 0);
		if (data.skills.Count > 0)
		{
			skillSprite.gameObject.SetActive(true);
			// The skill header is placed at the first row after the passives, capped at row 5. For
			// example, 7 passives still put it at row 5, so items needs at least 6 entries.
			int	skidx	= data.pskills.Count;

			if (skidx > 5)
				skidx	= 5;
			skillSprite.transform.localPosition	= new Vector3(skillSprite.transform.localPosition.x, items[skidx].transform.localPosition.y, 0.0f);
		}
		else
		{
			skillSprite.gameObject.SetActive(false);
		}

		CompositionSkills lastSkill	= null;
		// Rows below the passive count show passives. The next rows show skills[i - passive
		// count], and the rest are hidden. For example, 2 passives and 3 skills in 8 rows fill
		// rows 0–1 and 2–4 and hide 5–7. Skills beyond items.Count get no row.
		for (int i = 0; i < items.Count; i++)
		{
			if (i < data.pskills.Count)
			{
				items[i].gameObject.SetActive(true);
				items[i].data			= data.pskills[i];
				items[i].enableLine		= true;
				lastSkill				= items[i];
			}
			else
			{
				int	idx	= i - data.pskills.Count;
				if (idx < data.skills.Count)
				{
					items[i].gameObject.SetActive(true);
					items[i].data		= data.skills[idx];
					items[i].enableLine	= true;
					lastSkill			= items[i];
				}
				else
				{
					items[i].gameObject.SetActive(false);
				}
			}
		}
		// The last visible row drops its separator line, so the column ends without one.
		if (lastSkill != null)
		{
			lastSkill.enableLine	= false;
		}

		int height		= (int)GetHeight(data);

		GetComponent<UIWidget>().height	= height;
		backMask.height		= height;

		// The back mask and number label are rebuilt from data.select, so a redraw keeps an
		// earlier selection.
		if (data.select > 0)
		{
			SetBackMask(true);
			numberLabel.gameObject.SetActive(true);
			numberLabel.text	= data.select.ToString();
		}
		else
		{
			SetBackMask(false);
			numberLabel.gameObject.SetActive(false);
		}

		cicon.onSelect		= onSelect;
	}

	public void SetBackMask (bool on)
	{
		backMask.gameObject.SetActive(on);
	}
	//================================================
	// IconInterface
	//================================================
	public void SelectMark (int number)
	{
		SelectMark(number, false, 1.0f);
	}

	/// <summary>
	/// flash and time are ignored here. The number is written into data.select, so Init and
	/// ReSelect show it again later.
	/// </summary>
	public void SelectMark (int number, bool flash, float time = 1.0f)
	{
		SetBackMask(true);
		data.select	= number;
		numberLabel.gameObject.SetActive(true);
		numberLabel.text	= number.ToString();
	}

	public void DeselectMark ()
	{
		SetBackMask(false);
		data.select	= 0;
		numberLabel.gameObject.SetActive(false);
	}

	/// <summary>
	/// Only the label changes. data.select keeps its old number.
	/// </summary>
	public void Renumber (int number)
	{
		numberLabel.text	= number.ToString();
	}

	public bool IsSelected ()
	{
		return backMask.gameObject.activeSelf;
	}

	public void StopFlash ()
	{
		cicon.StopFlash();
	}

	public void LockMark (bool on)
	{
		cicon.LockMark(on);
	}

	public void SetDisable (bool disable)
	{
		cicon.SetDisable(disable);
	}

	public bool IsDisable ()
	{
		return cicon.IsDisable();
	}
	//================================================


	public void Redraw ()
	{
		if (data != null && data.dirty)
		{
			Init(data, cicon.GetIconAsset());
			data.dirty	= false;
		}
	}

	public void ReSelect()
	{
		if (data.select > 0)
			SelectMark(data.select);
		else
			DeselectMark();
	}

	/// <summary>
	/// Public, and also reached through icon clicks, so a tap on the frame and a tap on the icon
	/// run the same steps.
	/// </summary>
	public void OnClick ()
	{
		if (onClickCallback != null)
			onClickCallback(this);

		EventDelegate.Execute(onSelect);
	}

	public void OnIconClick (CharacterIcon icon)
	{
		OnClick();
	}

	private void OnIconClickLong (CharacterIcon icon)
	{
		if (onClickLongCallback != null)
			onClickLongCallback(this);
	}

	private void OnClickSkill (MasterData.Skill skill)
	{
		if (onClickSkillCallback != null)
			onClickSkillCallback(this, skill);
	}

	private void OnClickLong ()
	{
	}

	public void OnFinishedNameAlpha()
	{
		cicon.OnFinishedNameAlpha();
	}

	private void OnPress(bool isDown)
	{
		pressed = isDown;
		if (isDown) { lastTime = Time.time; }
	}

	/// <summary>
	/// Same long-press check as the other cells: fires once after 0.5 s of holding.
	/// </summary>
	void Update ()
	{
		if (pressed && Time.time - lastTime > duration) {
			pressed	= false;
			OnClickLong();
		}
	}

	//継承クラスで表示切替の為にこのメソッドを用意
	public void DisableCollider()
	{
		cicon.enbableCollider = false;
	}
}
