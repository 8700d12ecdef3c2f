using UnityEngine;

/// <summary>
/// One row of the ability/skill choice list after a fusion: the skill's plate, rarity, name and
/// how it came (evolution, inheritance...), with a check mark once it is put in a slot. Tapping
/// the row reports it through onClick.
/// </summary>
public class CompositionSkillSelectItem : MonoBehaviour
{
	public delegate void OnClickCallback(CompositionSkillSelectItem item);

	public OnClickCallback onClick;

	/// <summary>
	/// Ability or skill; picks the plate art.
	/// </summary>
	public Composition.TYPE type = Composition.TYPE.SKILL;

	[SerializeField]
	private UISprite plateSprite;
	[SerializeField]
	private UISprite rareSprite;
	[SerializeField]
	private UISprite markSprite;
	[SerializeField]
	private UILabel nameLabel;
	[SerializeField]
	private UISprite checkSprite;
	[SerializeField]
	private UISprite lineSprite;

	private CompositionData.CompositionExecute.Skill_and_New _data;

	public CompositionData.CompositionExecute.Skill_and_New data
	{
		get { return _data; }
		set
		{
			_data = value;
			if (_data != null && _data.master != null)
			{
				plateSprite.spriteName = type == Composition.TYPE.ABILITY
					? CommonAtlasSprite.AbilityPlateName(_data.master.attr, true)
					: CommonAtlasSprite.SkillPlateName(_data.master.attr, true);
				rareSprite.spriteName = CommonAtlasSprite.SkillRareSpriteName(_data.master.rare, true);
				nameLabel.text = _data.master.name;

				// The same marks as the result plates: 1 evolution, 2 inheritance, 3 god skill,
				// 4 ultimate.
				markSprite.gameObject.SetActive(true);
				switch (_data.type)
				{
				case 1:
					markSprite.spriteName = "party_st_icon_sinka_l";
					break;
				case 2:
					markSprite.spriteName = "party_st_icon_keishou_l";
					break;
				case 3:
					markSprite.spriteName = "party_st_icon_singi_l";
					break;
				case 4:
					markSprite.spriteName = "party_st_icon_kyuukyoku_l";
					break;
				default:
					markSprite.gameObject.SetActive(false);
					break;
				}
			}
			else
			{
				nameLabel.text = string.Empty;
				markSprite.gameObject.SetActive(false);
			}
			check = _data != null && _data.check;
		}
	}

	public bool check
	{
		get { return checkSprite.gameObject.activeSelf; }
		set { checkSprite.gameObject.SetActive(value); }
	}

	public bool enableLine
	{
		get { return lineSprite.gameObject.activeSelf; }
		set { lineSprite.gameObject.SetActive(value); }
	}

	private void OnClick()
	{
		if (onClick != null)
		{
			onClick(this);
		}
	}
}
