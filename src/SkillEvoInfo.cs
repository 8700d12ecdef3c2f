/*
 * Displays one evolution recipe: two base skills, the result, and the rate as a percentage, so a
 * rate of 30 shows "30%". All three tiles forward taps to onSelect, except that a base tile whose
 * id equals the detail skill's id has its collider switched off.
 */
using UnityEngine;

public class SkillEvoInfo : MonoBehaviour {
	public SkillInfo.OnClickCallback onSelect;

	[SerializeField]
	SkillInfo base1 = null;
	[SerializeField]
	SkillInfo base2 = null;
	[SerializeField]
	SkillInfo result = null;

	[SerializeField]
	UILabel rate = null;

	public void Init(SkillDetailData.EvoInfo data, int detailId) {
		base1.Init(data.base1);
		base1.onClick = OnTap;
		base2.Init(data.base2);
		base2.onClick = OnTap;
		result.Init(data.result);
		result.onClick = OnTap;

		rate.text = data.rate.ToString() + "%";
		// disable self-selving for detail skill.
		if (data.base1.id == detailId) {
			base1.gameObject.GetComponent<BoxCollider>().enabled = false;
		}
		if (data.base2.id == detailId) {
			base2.gameObject.GetComponent<BoxCollider>().enabled = false;
		}
	}
	void OnTap(SkillInfo skill){
		if(onSelect!=null){
			onSelect(skill);
		}
	}
}
