/*
 * Fills one skill-book row in the composition list with a character icon, name, description,
 * rarity mark and a coloured attribute label. The owning list must set the asset field before it
 * assigns data, because the data setter passes asset to the icon's Init. Assigning data is the
 * only way content changes, so a recycled row is refreshed by reassigning it.
 */
using UnityEngine;

public class CompositionItemBook : MonoBehaviour
{
	[SerializeField]
	private CharacterIconBase _icon;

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

	[HideInInspector]
	public CharacterIconAsset asset;

	private CompositionData.SkillBookInfo _data;

	/// <summary>
	/// Write-only; the list sets this once per created row, and it is not touched when data is
	/// reassigned.
	/// </summary>
	public Color lineColor {
		set {
			_lineSprite.color = value;
		}
	}

	public CompositionData.SkillBookInfo data {
		get {
			return _data;
		}
		set {
			_data = value;
			// A book without master data has no iconData built by the list, so the icon and master
			// fields are skipped and only the name and description text are cleared.
			if (_data != null && _data.master != null) {
				_icon.Init(_data.iconData, asset, null);
				_icon.detail = CharacterIconBase.DETAIL.TAP;
				_icon.charaID = _data.iconData.cid;

				_nameLabel.text = _data.master.name;
				_descLabel.text = _data.master.info;
				_rareSprite.spriteName = CommonAtlasSprite.SkillRareSpriteName(data.master.rare);
				_attrSprite.spriteName = CommonAtlasSprite.GetAttrMarkSpriteName(data.master.attr);

				CommonAtlasSprite.AttrInfo info = CommonAtlasSprite.GetAttrInfo(data.master.attr);
				// The attribute colour's r, g and b go out as two-digit lowercase hex, so 255,
				// 128, 0 becomes "ff8000" for the localized colour-tag format.
				_attrLabel.text = Localization.Format("CMPS_ATTR_COLOR_TAG_FORMAT", string.Format("{0:x2}{1:x2}{2:x2}", info.col.r, info.col.g, info.col.b), info.name);
			}
			else {
				_nameLabel.text = string.Empty;
				_descLabel.text = string.Empty;
			}
		}
	}
}
