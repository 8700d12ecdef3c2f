/*
 * Slide-in panel that lists a character's abilities and skills. Show fills each fixed item slot,
 * activates the panel and tweens it forward. Hide tweens it back. When a tween ends,
 * OnFinishedTween deactivates the panel and raises onClose, but only when the panel is hidden, so
 * the finish of the opening tween does nothing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PartyEditSkillPanel : MonoBehaviour
{
	public delegate void OnCloseCallback();

	public PartyEditSkillPanel.OnCloseCallback onClose;

	[SerializeField]
	private TweenPosition tweenPos;

	private bool isEnable;

	[SerializeField]
	private List<PartyEditSkillPanelItem> abiliItems = new List<PartyEditSkillPanelItem>();

	[SerializeField]
	private List<PartyEditSkillPanelItem> skillItems = new List<PartyEditSkillPanelItem>();

	public void Show(List<MasterData.Skill> abilis, List<MasterData.Skill> skills)
	{
		this.isEnable = true;
		for (int i = 0; i < this.abiliItems.Count; i++)
		{
			// Slots past the end of the list get null, which the item draws as an empty
			// placeholder.
			this.abiliItems[i].Setup((i >= abilis.Count) ? null : abilis[i]);
		}
		for (int j = 0; j < this.skillItems.Count; j++)
		{
			this.skillItems[j].Setup((j >= skills.Count) ? null : skills[j]);
		}
		base.gameObject.SetActive(true);
		this.tweenPos.PlayForward();
	}

	public void Hide()
	{
		// This guard stops a second Hide from playing the reverse tween again.
		if (this.isEnable)
		{
			this.isEnable = false;
			this.tweenPos.PlayReverse();
		}
	}

	private void OnClick()
	{
		this.Hide();
	}

	public void OnFinishedTween()
	{
		if (!this.isEnable)
		{
			base.gameObject.SetActive(false);
			if (this.onClose != null)
			{
				this.onClose();
			}
		}
	}
}
