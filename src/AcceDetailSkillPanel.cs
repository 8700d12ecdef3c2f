using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Skill tab of the accessory detail: the skills that come with the accessory (the skills whose
/// acceMid is its mid), each opening the skill info popup.
/// </summary>
public class AcceDetailSkillPanel : MonoBehaviour
{
	[SerializeField] List<CharacterDetailBaseSkillPlate> plates = new List<CharacterDetailBaseSkillPlate>();
	[SerializeField] CharacterDetailSkillInfo skillInfo;

	public void Init(long mid)
	{
		List<MasterData.Skill> skills = DataManager.instance.GetAccessorySkillList(mid);
		// Plates beyond the skills are blanked.
		for (int i = 0; i < plates.Count; i++) {
			plates[i].Init(i < skills.Count ? skills[i] : null);
			plates[i].onClickSkillDetail = OnClickSkillDetail;
		}
	}

	void OnClickSkillDetail(MasterData.Skill data)
	{
		skillInfo.Show(data);
	}
}
