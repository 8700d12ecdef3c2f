/*
 * Draws one row of the skill panel. The serialized type chooses between ability and skill drawing.
 * A null entry or one with id 0 shows a "nothing" plate with a gray-gradient label and no rarity
 * icon. A real entry shows its attribute plate, name, rarity sprite and info text. The two kinds
 * differ only in their placeholder text and in how the name label is tinted.
 */
using UnityEngine;

public class PartyEditSkillPanelItem : MonoBehaviour
{
	public enum TYPE
	{
		SKILL,
		ABILITY
	}

	[SerializeField]
	private UISprite plate;

	[SerializeField]
	private UILabel name;

	[SerializeField]
	private UISprite rarity;

	[SerializeField]
	private UILabel desc;

	[SerializeField]
	private PartyEditSkillPanelItem.TYPE type;

	public void Setup(MasterData.Skill data)
	{
		// The row's kind comes from the inspector, not from the data, so the same Skill object can
		// be drawn either way.
		if (this.type == PartyEditSkillPanelItem.TYPE.ABILITY)
		{
			this.SetupAbility(data);
		}
		else
		{
			this.SetupSkill(data);
		}
	}

	private void SetupAbility(MasterData.Skill data)
	{
		// An id of 0 is treated the same as a missing entry.
		if (data == null || data.id == 0)
		{
			this.plate.spriteName = "ability_nothing_l";
			this.rarity.gameObject.SetActive(false);
			this.name.applyGradient = true;
			this.name.gradientBottom = Color.gray;
			this.name.text = "NO ABILITY";
			this.desc.text = string.Empty;
		}
		else
		{
			this.plate.spriteName = CommonAtlasSprite.AbilityPlateName(data.attr, true);
			// Ability names use no gradient, while skill names get a gradient in the attribute's
			// color.
			this.name.applyGradient = false;
			this.name.text = data.name;
			this.rarity.gameObject.SetActive(true);
			this.rarity.spriteName = CommonAtlasSprite.SkillRareSpriteName(data.rare, true);
			this.desc.text = data.info;
		}
	}

	private void SetupSkill(MasterData.Skill data)
	{
		if (data == null || data.id == 0)
		{
			this.plate.spriteName = "skill_nothing_l";
			this.rarity.gameObject.SetActive(false);
			this.name.applyGradient = true;
			this.name.gradientBottom = Color.gray;
			this.name.text = "NO SKILL";
			// An empty skill slot describes the normal attack instead of leaving the text blank.
			this.desc.text = Localization.Get("CMN_NORMAT_ATTACK");
		}
		else
		{
			this.plate.spriteName = CommonAtlasSprite.SkillPlateName(data.attr, true);
			this.name.applyGradient = true;
			this.name.gradientBottom = CommonAtlasSprite.GetAttrColor(data.attr);
			this.name.text = data.name;
			this.rarity.gameObject.SetActive(true);
			this.rarity.spriteName = CommonAtlasSprite.SkillRareSpriteName(data.rare, true);
			this.desc.text = data.info;
		}
	}
}
