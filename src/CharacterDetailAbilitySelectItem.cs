/*
 * One selectable entry in an ability list. Init fills the plate, rarity and name from a skill or,
 * given null, hides them and disables the collider so the empty slot cannot be tapped. OnTap
 * passes the item itself to the onTap callback.
 */
using UnityEngine;

public class CharacterDetailAbilitySelectItem : MonoBehaviour
{
	public delegate void OnTapCallback(CharacterDetailAbilitySelectItem item);
	public OnTapCallback onTap;

	// 背景
	[SerializeField]
	UISprite plate;
	// レアリティ
	[SerializeField]
	UISprite rarity;
	// 名称
	[SerializeField]
	UILabel name;
	// 選択中
	[SerializeField]
	UISprite selected;

	[SerializeField]
	BoxCollider collider;

	CharacterDetailData.Skill data;

	/// <summary>
	/// False when there is no selected sprite, and setting it then does nothing.
	/// </summary>
	public bool Selected {
		get {
			return (selected != null) && (selected.gameObject.activeSelf);
		}
		set {
			if (selected != null) {
				selected.gameObject.SetActive (value);
			}
		}
	}

	public CharacterDetailData.Skill Data {
		get {
			return data;
		}
	}

	public void Init(CharacterDetailData.Skill data)
	{
		this.data = data;

		if (data != null) {
			if (collider != null) {
				collider.enabled = true;
			}

			plate.gameObject.SetActive (true);
			// Both sprite names add the "_l" suffix to the shared atlas names.
			plate.spriteName = CommonAtlasSprite.GetAbilityPlateName (data.master.attr) + "_l";

			rarity.gameObject.SetActive (true);
			rarity.spriteName = CommonAtlasSprite.SkillRareSpriteName(data.master.rare, false) + "_l";

			name.gameObject.SetActive(true);
			name.text = data.master.name;

			if (selected != null) {
				// The selected mark starts from the skill's used flag.
				selected.gameObject.SetActive (data.used);
			}
		} else {
			if (collider != null) {
				collider.enabled = false;
			}

			plate.gameObject.SetActive (false);
			rarity.gameObject.SetActive (false);
			name.gameObject.SetActive (false);

			if (selected != null) {
				selected.gameObject.SetActive (false);
			}
		}
	}

	public void OnTap()
	{
		if (onTap != null) {
			onTap (this);
		}
	}
}
