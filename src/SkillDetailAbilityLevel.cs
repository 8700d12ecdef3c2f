/*
 * Fills one ability level row from a master skill: the large rarity sprite, a "Lv." label and the
 * description text.
 */
using UnityEngine;

public class SkillDetailAbilityLevel : MonoBehaviour
{
	[SerializeField] private UISprite raritySprite;
	[SerializeField] private UILabel levelLabel;
	[SerializeField] private UILabel descLabel;

	public void Init(MasterData.Skill master)
	{
		this.raritySprite.spriteName = CommonAtlasSprite.SkillRareSpriteName(master.rare, false) + "_l";
		this.levelLabel.text = string.Format("Lv.{0}" , master.level);
		this.descLabel.text = master.info;
	}
}
