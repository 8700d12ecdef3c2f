using UnityEngine;

/// <summary>
/// One row of the skill book list: a skill plate, masked when the list's SkillChecker says the
/// skill is not obtained yet.
/// </summary>
public class SkillInfoContainer : MonoBehaviour
{
	/// <summary>
	/// Decides which skills a list shows as disabled; nothing is disabled by default.
	/// </summary>
	public class SkillChecker
	{
		public virtual bool isDisable(MasterData.Skill data)
		{
			return false;
		}
	}

	public SkillInfo.OnClickCallback onSelect;

	[SerializeField] SkillInfo skillInfo;
	[SerializeField] GameObject disableMask;

	public void SetData(MasterData.Skill data, SkillChecker checker)
	{
		skillInfo.Init(data);
		skillInfo.onClick = OnClickSkill;
		disableMask.SetActive(data != null && checker != null && checker.isDisable(data));
	}

	void OnClickSkill(SkillInfo skill)
	{
		if (onSelect != null) {
			onSelect(skill);
		}
	}
}
