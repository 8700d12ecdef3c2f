/*
 * Shows a skill's detail record: two base skills when available, strips of the characters that own
 * the skill, and one evolution row per EvoInfo. Taps on any base or evolution SkillInfo funnel
 * through OnSelect to the onSelect delegate set by the owner. The base panel is shown and hidden
 * by the animation hooks.
 */
using UnityEngine;

public class SkillDetailSkillView : MonoBehaviour {
	// used by director.
	public SkillInfo.OnClickCallback onSelect;

	// these panel use for detailSkill animation
	[SerializeField]
	GameObject basePanel = null;

	// base skill 1&2
	[SerializeField]
	SkillInfo baseSkill1 = null;
	[SerializeField]
	SkillInfo baseSkill2 = null;

	[SerializeField]
	SkillDetailHorizontalScrollViewPrefab firstSkillOwned = null;
	[SerializeField]
	SkillDetailHorizontalScrollViewPrefab ultimateSkillOwned = null;

	[SerializeField]
	Commons.LongTap baseButton = null;

	[SerializeField]
	UIScrollView evoScrollView = null;

	[SerializeField]
	UITable evoTable = null;

	[SerializeField]
	GameObject evoPrefab = null;


	public void Init(SkillDetailData.Detail data,CharacterIconAsset iconAsset, CharacterIconBase.OnClickCallback callback) {
		// init detail base skills
		if( 2<=data.baseSkills.Count ) {
			baseButton.isEnabled = true;
			baseSkill1.Init(data.baseSkills[0]);
			baseSkill1.onClick = OnSelect;
			baseSkill2.Init(data.baseSkills[1]);
			baseSkill2.onClick = OnSelect;
		} else {
			baseButton.isEnabled = false;
		}

		// init detail skill owned by 1st chara
		firstSkillOwned.Init( Localization.Get("BOOK_SKILL_FIRST_CHARA"), data.chars, iconAsset, callback );
		// init detail skill owned by ultimate chara
		ultimateSkillOwned.Init( Localization.Get("BOOK_SKILL_ULTIMATE_CHARA"), data.uchars, iconAsset, callback );

		// init detail evo infos
		foreach( SkillDetailData.EvoInfo evo in data.evos ) {
			var grid = NGUITools.AddChild( evoTable.gameObject, evoPrefab ).GetComponent<SkillEvoInfo>();
			grid.onSelect = OnSelect;
			// data.id is passed so each row can turn off taps on entries that are the skill being
			// shown.
			grid.Init(evo, data.id);
		}
		evoTable.Reposition();
		evoScrollView.ResetPosition();
	}
	private void OnSelect(SkillInfo skill){
		// When onSelect is unset, taps are ignored.
		if(onSelect!=null){
			onSelect(skill);
		}
	}
	#region animation used panels
	public void OnOpenBasePanel(){
		basePanel.SetActive(true);
	}
	public void OnCloseBasePanel(){
		basePanel.SetActive(false);
	}
	#endregion

}
