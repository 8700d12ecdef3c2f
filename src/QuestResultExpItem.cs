/*
 * Animates a character's experience bar on a result screen, one segment per level gained, and can
 * then do the same for a friend bar. Init copies the character's result into shared level and exp
 * fields and resets the labels. StartProgress plays the first segment, and each call to
 * OnProgressFinished plays the next one until UpdateProgress reports that nothing is left. The
 * same fields are then overwritten with the friend's result, and OnFriendProgressFinished drives
 * the friend bar in the same way. Skip instead sets both bars straight to their end values.
 */
using UnityEngine;

public class QuestResultExpItem : MonoBehaviour
{
	public CharacterIconBase        icon;
	public GameObject               param;
	public TweenProgressValue       slider;
	public TweenProgressValue       friendSlider;
	public UILabel                  getExpLabel;
	public UILabel                  nextExpLabel;
	public UILabel                  levelLabel;
	public UILabel                  friendLabel;
	public GameObject               container;

	/// <summary>
	/// Progress state shared by both bars. SetProgressInfo overwrites it, so once the friend bar
	/// takes over, these fields hold the friend's values.
	/// </summary>
	[HideInInspector] public int    cur_level;
	[HideInInspector] public int    prev_level;
	[HideInInspector] public int    prev_exp;
	[HideInInspector] public int    prev_exp_max;
	[HideInInspector] public int    next_level;
	[HideInInspector] public int    next_exp;
	[HideInInspector] public int    next_exp_max;
	[HideInInspector] public int    level_max;
	/// <summary>
	/// fin marks that the last segment has been set up. popup asks the next UpdateProgress call to
	/// spawn a level-up label.
	/// </summary>
	[HideInInspector] public bool   fin;
	[HideInInspector] public bool   popup;
	public GameObject				prefabLvup;

	public delegate void OnFinished();

	public OnFinished               onFinished; 

	ColosseumData.CharResultInfo          info;
	ColosseumData.CharResultInfo          friendInfo;

	int cardGetExp = 0;

	/// <summary>
	/// Must run before StartProgress: it fills the shared fields and sets the own bar to
	/// prev_exp/prev_exp_max.
	/// </summary>
	public void Init(ColosseumData.CharResultInfo info, ColosseumData.CharResultInfo friendInfo, int cardGetExp = 0)
	{
		this.SetProgressInfo(info, this.slider);
		this.param.SetActive(true);

		this.info = info;
		this.friendInfo = friendInfo;

		this.friendSlider.value = 0.0f;
		NGUITools.SetActive(this.friendLabel.gameObject, false);
		this.nextExpLabel.gameObject.SetActive(false);
		this.levelLabel.text = info.prev_level.ToString();

		this.cardGetExp = cardGetExp;
	}

	void SetProgressInfo(ColosseumData.CharResultInfo info, TweenProgressValue slider)
	{
		this.level_max  = info.max_level;
		this.cur_level  = info.prev_level;
		this.prev_level = info.prev_level;
		this.prev_exp   = info.prev_exp;
		this.prev_exp_max = info.prev_exp_max;
		this.next_level = info.next_level;
		this.next_exp   = info.next_exp;
		this.next_exp_max = info.next_exp_max;
		// A zero max would divide by zero, so the bar starts empty instead. For example, 40 of 100
		// gives 0.4.
		slider.value = Mathf.Clamp01(prev_exp_max != 0 ? prev_exp/(float)prev_exp_max : 0);
		this.fin = false;
		this.popup = false;
	}

	void CreatePopupLabel(Transform parent, int size = 24)
	{
		GameObject obj = GameObject.Instantiate( prefabLvup ) as GameObject;
		obj.transform.parent = parent;
		// Resets local position and scale after reparenting, so the label sits at the parent's
		// origin at unit size.
		obj.transform.localPosition = Vector3.zero;
		obj.transform.localScale = Vector3.one;

		PopupLabel popup = obj.GetComponent<PopupLabel>();
		popup.delay = 0f;
		popup.label.text = "Lv UP!!";
		popup.label.fontSize = size;
		popup.gameObject.SetActive( true );
	}

	/// <summary>
	/// Sets up and plays the next bar segment. It returns true only when a tween was started; false
	/// means nothing moved, either because fin was already set or because the segment has no
	/// length.
	/// </summary>
	bool UpdateProgress(TweenProgressValue slider)
	{
		if (this.fin) return false;

		if (popup)
		{
			// The level-up label for the segment that just ended appears only now, one call after
			// popup was set. It uses size 20 rather than the default 24.
			this.CreatePopupLabel( this.container.transform, 20 );
			popup = false;
		}

		if (cardGetExp > 0)
		{
			getExpLabel.text = "+" + cardGetExp.ToString();
		}
		else
		{
			getExpLabel.text = string.Empty;
		}

		// With both ends at 0, a state that matches no branch below leaves from equal to to, so no
		// tween plays and false is returned.
		slider.from = slider.to = 0;

		//---
		//レベルが変わるなら、次状態にして処理を継続する
		if (prev_level < next_level)
		{
			if (this.cur_level == prev_level) // 最初の場合
			{
				this.cur_level++;
				this.popup = true;
				slider.from = Mathf.Clamp01(prev_exp/(float)prev_exp_max);
				slider.to = 1;
				// Longer distances take longer. From 0.4 to 1 gives Lerp(0.2, 1, 0.6) = 0.68
				// seconds, a full bar takes 1 second, and a zero gap takes 0.2.
				slider.duration = Mathf.Lerp(0.2f, 1f, Mathf.Clamp01(slider.to - slider.from));
			}
			else if (cur_level < next_level) // レベルアップした
			{
				this.cur_level++;
				this.popup = true;
				slider.from = 0;
				slider.to = 1;
				slider.duration = 1;
			}
			else if (next_exp_max > 0 && next_exp < next_exp_max) // 次のレベルで止まる
			{
				// For example, going from level 3 to 5 plays the rest of level 3, then a full bar
				// for level 4, then this partial bar for level 5, with one segment per call.
				this.fin = true;
				slider.from = 0;
				slider.to = Mathf.Clamp01(next_exp/(float)next_exp_max);
				slider.duration = Mathf.Lerp(0.2f, 1f, Mathf.Clamp01(slider.to - slider.from));
			}
		}
		else if (next_exp_max > 0 && next_exp < next_exp_max) // 次のレベルで止まる
		{
			this.fin = true;
			slider.from = Mathf.Clamp01(prev_exp/(float)prev_exp_max);
			slider.to = Mathf.Clamp01(next_exp/(float)next_exp_max);
			slider.duration = Mathf.Lerp(0.2f, 1f, Mathf.Clamp01(slider.to - slider.from));
		}

		if (slider.from != slider.to)
		{
			slider.ResetToBeginning();
			slider.PlayForward();
			return true;
		}
		else
		{
			slider.value = slider.from;
		}
		return false;
	}

	public void StartProgress()
	{
		this.UpdateProgress(this.slider);
	}

	private string GetLevelString(int cur, int max)
	{
		return cur >= max ? string.Format("[aa0000]Lv{0}/{1}[-]", cur, max) : string.Format("[000000]Lv{0}/{1}[-]", cur, max);
	}

	/// <summary>
	/// Each time this call starts another segment, the number in the level label goes up by one.
	/// When no segment starts, control passes to the friend bar if the friend gained exp or a
	/// level; otherwise the remaining-exp label is shown and onFinished fires.
	/// </summary>
	public void OnProgressFinished()
	{
        if (!this.UpdateProgress(this.slider))
		{
			if (this.friendInfo != null &&
				(this.friendInfo.prev_exp < this.friendInfo.next_exp ||
				this.friendInfo.prev_level < this.friendInfo.next_level))
			{
            	// Replaces the shared fields with the friend's data, resets fin and popup, and
            	// sets the friend bar's starting value. It then starts the friend animation
            	// directly.
            	this.SetProgressInfo(this.friendInfo, this.friendSlider);
				OnFriendProgressFinished();
			}
			else
			{
				if (this.next_level < this.level_max)
				{
					this.nextExpLabel.gameObject.SetActive(true);
					// Shows the exp still needed, clamped so it is never negative. A max of 100
					// with 30 earned shows 70.
					this.nextExpLabel.text = Mathf.Clamp(this.next_exp_max - this.next_exp, 0, int.MaxValue).ToString();
				}
				if (this.onFinished != null) this.onFinished();
			}

        }
        else
		{
			int lv;
			if (int.TryParse(this.levelLabel.text, out lv))
			{
				lv++;
				this.levelLabel.text = lv.ToString();
			}
		}
	}

	public void OnFriendProgressFinished()
	{
        if (!this.UpdateProgress(this.friendSlider))
		{
			if (this.next_level < this.level_max)
			{
				this.nextExpLabel.gameObject.SetActive(true);
				this.nextExpLabel.text = Mathf.Clamp(this.next_exp_max - this.next_exp, 0, int.MaxValue).ToString();
			}
            if (this.onFinished != null) this.onFinished();
        }
        else
		{
			// Empties the own bar whenever a friend level-up segment begins.
			if (this.popup)
			{
				this.slider.value = 0.0f;
			}
		}
	}

	/// <summary>
	/// Jumps both bars to their final values. With no friendInfo only the character's own end
	/// state is shown.
	/// </summary>
	public void Skip()
	{
		// Each branch disables the tweens so they stop driving the bars. The level label is not
		// updated here and onFinished is not called.
		if (this.friendInfo != null && this.friendInfo.prev_level < this.friendInfo.next_level)
		{
			slider.value  = 0;
			slider.enabled = false;

			this.friendSlider.value  = Mathf.Clamp01(this.friendInfo.next_exp_max != 0 ? this.friendInfo.next_exp/(float)this.friendInfo.next_exp_max : 0);
			this.friendSlider.enabled = false;
			if (this.friendInfo.next_level < this.friendInfo.max_level)
			{
				this.nextExpLabel.gameObject.SetActive(true);
				this.nextExpLabel.text = Mathf.Clamp(this.friendInfo.next_exp_max - this.friendInfo.next_exp, 0, int.MaxValue).ToString();
			}
		}
		else if (this.friendInfo != null && this.friendInfo.prev_exp < this.friendInfo.next_exp)
		{
			slider.value = Mathf.Clamp01(this.info.next_exp_max != 0 ? this.info.next_exp/(float)this.info.next_exp_max : 0);
			slider.enabled = false;

			this.friendSlider.value  = Mathf.Clamp01(this.friendInfo.next_exp_max != 0 ? this.friendInfo.next_exp/(float)this.friendInfo.next_exp_max : 0);
			this.friendSlider.enabled = false;
			if (this.friendInfo.next_level < this.friendInfo.max_level)
			{
				this.nextExpLabel.gameObject.SetActive(true);
				this.nextExpLabel.text = Mathf.Clamp(this.friendInfo.next_exp_max - this.friendInfo.next_exp, 0, int.MaxValue).ToString();
			}
		}
		else
		{
			this.friendSlider.value = 0;
			this.friendSlider.enabled = false;

			slider.value  = Mathf.Clamp01(this.info.next_exp_max != 0 ? this.info.next_exp/(float)this.info.next_exp_max : 0);
			slider.enabled = false;
			if (this.info.next_level < this.info.max_level)
			{
				this.nextExpLabel.gameObject.SetActive(true);
				this.nextExpLabel.text = Mathf.Clamp(this.info.next_exp_max - this.info.next_exp, 0, int.MaxValue).ToString();
			}
		}
	}
}
