/*
 * Shows a latent skill's attribute, rarity and name, or hides all three when given null. The
 * LongTap on the same object is enabled only when there is a skill, and OnTap hands the stored
 * skill to onClickSkillDetail.
 */
using UnityEngine;

public class CharacterDetailBaseSkillPlate : MonoBehaviour
{
	[SerializeField]
	UISprite attrSprite;
	[SerializeField]
	UISprite raritySprite;
	[SerializeField]
	UILabel nameLabel;

	private MasterData.Skill data;
	internal System.Action<MasterData.Skill> onClickSkillDetail;

	public void Init(MasterData.Skill data)
	{
		this.data = data;

		if (data != null) {
			attrSprite.gameObject.SetActive(true);
			attrSprite.spriteName = CommonAtlasSprite.GetAttrMarkSpriteName(data.attr);

			raritySprite.gameObject.SetActive(true);
			raritySprite.spriteName = CommonAtlasSprite.SkillRareSpriteName(data.rare, false);

			nameLabel.gameObject.SetActive(true);
			nameLabel.text = data.name;
		} else {
			attrSprite.gameObject.SetActive(false);
			raritySprite.gameObject.SetActive(false);
			nameLabel.gameObject.SetActive(false);
		}

		// Looked up on each Init; an object without a LongTap is tolerated.
		Commons.LongTap btn = GetComponent<Commons.LongTap> ();
		if (btn != null) {
			btn.isEnabled = (data != null);
		}

	}

	public void OnTap()
	{
		if (onClickSkillDetail != null) {
			onClickSkillDetail.Invoke(data);
		}
	}
}
