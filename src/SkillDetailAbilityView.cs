using UnityEngine;

/// <summary>
/// Ability page of the skill detail: the ability's levels, the characters that have it, the skill
/// books it grows and breaks its limit with, and the items that release it.
/// </summary>
public class SkillDetailAbilityView : MonoBehaviour
{
	[SerializeField] UITable table;

	// レベル毎の効果
	[SerializeField] UITable levelTable;
	[SerializeField] GameObject levelPrefab;

	[SerializeField] SkillDetailHorizontalScrollViewPrefab firstAbilityOwned;
	[SerializeField] SkillDetailHorizontalScrollViewPrefab ultimateAbilityOwned;
	[SerializeField] SkillDetailHorizontalScrollViewPrefab evoMaterials;
	[SerializeField] SkillDetailHorizontalScrollViewPrefab limitMaterials;
	[SerializeField] ReleaseMaterials releaseMaterials;

	/// <summary>
	/// Character icons open the character, skill book icons (the materials) open the book.
	/// </summary>
	public void Init(SkillDetailData.Detail data, CharacterIconAsset iconAsset, ItemIconAsset itemAsset,
		CharacterIconBase.OnClickCallback onTapCharacter, CharacterIconBase.OnClickCallback onTapBook)
	{
		foreach (MasterData.Skill skill in data.abilities) {
			NGUITools.AddChild(levelTable.gameObject, levelPrefab).GetComponent<SkillDetailAbilityLevel>().Init(skill);
		}
		levelTable.Reposition();

		firstAbilityOwned.Init(Localization.Get("BOOK_SKILL_FIRST_CHARA"), data.chars, iconAsset, onTapCharacter);
		ultimateAbilityOwned.Init(Localization.Get("BOOK_SKILL_ULTIMATE_CHARA"), data.uchars, iconAsset, onTapCharacter);
		evoMaterials.Init(Localization.Get("BOOK_ABILITY_EVO_MATERIAL"), data.evo_materials, iconAsset, onTapBook);
		limitMaterials.Init(Localization.Get("BOOK_ABILITY_LIMIT_MATERIAL"), data.limit_materials, iconAsset, onTapBook);
		releaseMaterials.Init(itemAsset, data.rel_materials);

		table.Reposition();
	}
}
