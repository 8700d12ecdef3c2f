/*
 * Fills one skill row in the composition list with name, description, rarity mark and a coloured
 * attribute label taken straight from the skill's master data. Assigning data is the only way
 * content changes, so the list refreshes a recycled row by reassigning it, and null clears the
 * texts.
 */
using UnityEngine;

public class CompositionItemSkill : MonoBehaviour
{
	[SerializeField]
	private UISprite _lineSprite;

	[SerializeField]
	private UISprite _rareSprite;

	[SerializeField]
	private UISprite _attrSprite;

	[SerializeField]
	private UILabel _attrLabel;

	[SerializeField]
	private UILabel _nameLabel;

	[SerializeField]
	private UILabel _descLabel;

	private MasterData.Skill _data;

	public Color lineColor {
		set {
			_lineSprite.color = value;
		}
	}

	public MasterData.Skill data {
		get {
			return _data;
		}
		set {
			_data = value;
			// Unlike the book row, a skill row has no icon, so no asset is needed before this
			// assignment.
			if (_data != null) {
				_nameLabel.text = _data.name;
				_descLabel.text = _data.info;
				_rareSprite.spriteName = CommonAtlasSprite.SkillRareSpriteName(data.rare);
				_attrSprite.spriteName = CommonAtlasSprite.GetAttrMarkSpriteName(data.attr);

				CommonAtlasSprite.AttrInfo info = CommonAtlasSprite.GetAttrInfo(data.attr);
				// Colour channels are written as two-digit hex each, for example 0, 255, 64
				// becomes "00ff40".
				_attrLabel.text = Localization.Format("CMPS_ATTR_COLOR_TAG_FORMAT", string.Format("{0:x2}{1:x2}{2:x2}", info.col.r, info.col.g, info.col.b), info.name);
			}
			else {
				// On null the name, description and attribute texts are emptied; the rarity and
				// attribute sprites are left as they were.
				_nameLabel.text = string.Empty;
				_descLabel.text = string.Empty;
				_attrLabel.text = string.Empty;
			}
		}
	}
}
