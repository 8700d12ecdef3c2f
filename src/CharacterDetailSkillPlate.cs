/*
 * One selectable skill or ability slot: Init shows either the filled info or the empty background,
 * and stores the skill, detail and slot index that OnTap passes back. Selection and the disabled
 * band exist only as the active state of child objects, read back through isSelected and
 * isDisabled.
 */
using UnityEngine;

public class CharacterDetailSkillPlate : MonoBehaviour
{
	public delegate void OnClickSkillDetail(MasterData.Skill data, CharacterDetailData.Detail detail, int slot_index);
	public OnClickSkillDetail onClickSkillDetail;

	[SerializeField] GameObject emptyBg; // 空きスロット
	[SerializeField] GameObject skillInfo; // 有りスロット
	[SerializeField] UISprite attrSprite; // 属性表記を変更
	[SerializeField] UISprite raritySprite;
	[SerializeField] UILabel nameLabel;
	[SerializeField] GameObject selected; // 選択バー
	[SerializeField] GameObject disable; // 編成済み帯(アビリティ用)

	private MasterData.Skill data;
	private CharacterDetailData.Detail detail;
	private int slot_index;

	/// <summary>
	/// Index -1 is the default and marks an empty slot for callers.
	/// </summary>
	public void Init(MasterData.Skill data, CharacterDetailData.Detail detail = null, int slot_index = -1)
	{
		this.data = data;
		this.detail = detail;
		this.slot_index = slot_index;
		if (data != null) {
			skillInfo.SetActive(true);
			emptyBg.SetActive(false);
			attrSprite.spriteName = CommonAtlasSprite.GetAttrMarkSpriteName(data.attr);
			raritySprite.spriteName = CommonAtlasSprite.SkillRareSpriteName(data.rare);
			nameLabel.text = data.name;
		}
		else {
			emptyBg.SetActive(true);
			skillInfo.SetActive(false);
		}
	}

	public void SelectMark(bool on)
	{
		selected.SetActive(on);
	}

	public void DisableMark(bool on)
	{
		// The disable band is optional; a plate without it ignores DisableMark and never reports
		// disabled.
		if (disable != null) {
			disable.SetActive(on);
		}
	}

	public bool isSelected {
		get { return selected.activeSelf; }
	}

	public bool isDisabled {
		get { return disable != null ? disable.activeSelf : false; }
	}

	public int index {
		get { return this.slot_index; }
	}

	public MasterData.Skill master {
		get { return this.data; }
	}

	public void OnTap()
	{
		// A disabled plate swallows taps, so a used ability can't be toggled.
		if (disable != null && disable.activeSelf) {
			return;
		}
		if (onClickSkillDetail != null) {
			onClickSkillDetail(this.data, this.detail, this.slot_index);
		}
	}
}
