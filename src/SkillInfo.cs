using UnityEngine;

/// <summary>
/// A skill plate: attribute, rarity and name of one skill master. A tap hands the plate to onClick.
/// </summary>
public class SkillInfo : MonoBehaviour
{
	public delegate void OnClickCallback(SkillInfo skill);
	public OnClickCallback onClick;

	[SerializeField] UISprite attrSprite;
	[SerializeField] UISprite raritySprite;
	[SerializeField] UILabel nameLabel;

	private MasterData.Skill _data;

	public MasterData.Skill data {
		get { return _data; }
	}

	/// <summary>
	/// Null data hides the plate's contents.
	/// </summary>
	public void Init(MasterData.Skill data)
	{
		_data = data;
		if (data != null) {
			attrSprite.gameObject.SetActive(true);
			attrSprite.spriteName = CommonAtlasSprite.GetAttrMarkSpriteName(data.attr);
			raritySprite.gameObject.SetActive(true);
			raritySprite.spriteName = CommonAtlasSprite.SkillRareSpriteName(data.rare);
			nameLabel.gameObject.SetActive(true);
			nameLabel.text = data.name;
		}
		else {
			attrSprite.gameObject.SetActive(false);
			raritySprite.gameObject.SetActive(false);
			nameLabel.gameObject.SetActive(false);
		}
	}

	void OnClick()
	{
		if (_data != null && onClick != null) {
			onClick(this);
		}
	}
}
