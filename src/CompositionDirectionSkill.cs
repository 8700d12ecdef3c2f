/*
 * Shows one skill slot in the composition animation. SetSkill stores the skill and sets its
 * attribute and rarity sprites. Active switches to the filled frame, shows the stored skill's name
 * if one was set, and hides the lock. Deactive shows the empty frame, a localized no-skill label
 * and the lock icon.
 */
using UnityEngine;
using CompositionData;

public class CompositionDirectionSkill : MonoBehaviour {
	public UISprite attr;
	public UISprite rare;
	public UISprite waku;
	public UISprite lockIcon;
	public UILabel skillname;

	private CompositionExecute.Skill_and_New skill;

	public void SetSkill(CompositionExecute.Skill_and_New skill)
	{
		this.skill = skill;
		attr.spriteName = CommonAtlasSprite.SkillAttrSpriteName (skill.master.attr);
		attr.MakePixelPerfect ();
		rare.spriteName = CommonAtlasSprite.SkillRareSpriteName (skill.master.rare, false);
		rare.MakePixelPerfect ();
	}
	public void Active()
	{
		waku.spriteName = "battle_ActionSlot_skillname_frame";
		// When SetSkill has not run, the name label keeps its previous text.
		if (skill != null) {
			skillname.text = skill.master.name;
		}
		NGUITools.SetActive (lockIcon.gameObject, false);
	}
	public void Deactive()
	{
		waku.spriteName = "battle_ActionSlot_skillname_frame_noskill";
		skillname.text = Localization.Get ("CMPS_NO_SKILL_ATK");
		NGUITools.SetActive (lockIcon.gameObject, true);
	}
}
