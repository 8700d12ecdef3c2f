using System.Collections.Generic;
using UnityEngine;
using CompositionData;

/// <summary>
/// Lists the base's skills that the chosen materials can evolve and asks
/// whether to evolve them. "No" clears their evo_check marks; either answer closes the popup and
/// runs the callback, which recalculates the price.
/// </summary>
public class CompositionSkillEvolutionCheckPopup : MonoBehaviour
{
	public delegate void OnCloseCallback();

	[SerializeField]
	private UILabel skillLabel;

	private List<BaseSkillInfo> skills;
	private OnCloseCallback onClose;

	public void Show(List<BaseSkillInfo> skills, OnCloseCallback callback)
	{
		this.skills = skills;
		onClose = callback;

		List<string> names = new List<string>();
		foreach (BaseSkillInfo skill in skills)
		{
			if (skill.master != null)
			{
				names.Add(skill.master.name);
			}
		}
		skillLabel.text = string.Join("\n", names.ToArray());
		gameObject.SetActive(true);
	}

	/// <summary>
	/// The buttons are told apart by name: "yes" keeps the marks, any other clears them.
	/// </summary>
	public void OnPressButton(GameObject go)
	{
		if ("yes" != go.name)
		{
			foreach (BaseSkillInfo skill in skills)
			{
				skill.evo_check = 0;
			}
		}
		gameObject.SetActive(false);
		if (onClose != null)
		{
			onClose();
		}
	}
}
