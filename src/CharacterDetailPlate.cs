/*
 * Shows one skill as a plate sprite, a rarity sprite and a name through the write-only skill
 * property; assigning null hides the whole object.
 */
using UnityEngine;

public class CharacterDetailPlate : MonoBehaviour {
	public TYPE type;
	public UISprite plateSprite;
	public UISprite rareSprite;
	public UILabel nameLabel;

	public enum TYPE {
		LARGE = 0,
		SMALL = 1,
	}

	public MasterData.Skill skill { set {
			if (value != null) {
				gameObject.SetActive(true);
				rareSprite.spriteName = CommonAtlasSprite.SkillRareSpriteName(value.rare, true);
				plateSprite.spriteName = CommonAtlasSprite.AbilityPlateName(value.attr, true);
				nameLabel.text = value.name;
			} else {
				gameObject.SetActive(false);
			}
		}
	}
}
