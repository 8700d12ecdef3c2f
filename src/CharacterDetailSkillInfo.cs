/*
 * Skill detail popup with three entry points that set latent_type and then share _Show. A latent
 * skill becomes RELEASE when the character is the user's and the skill is locked, and REFERENCE
 * otherwise; a book latent skill is always REFERENCE, and a regular skill is NONE. _Show fills
 * sprites and labels from the master skill, turns on one of four button groups, raises OPEN and
 * activates the object. The button handlers report TOBOOK, RELEASE or CLOSE with the skill id
 * through onEvent.
 */
using UnityEngine;

public class CharacterDetailSkillInfo : MonoBehaviour
{
	public enum EVENT {
		NONE = 0,
		OPEN = 1,
		CLOSE = 2,
		TOBOOK = 3,
		RELEASE = 4,
	}
	/// <summary>
	/// Receives the event kind and the master skill id; every call in this class passes null as
	/// param.
	/// </summary>
	public delegate void EventCallback(EVENT ev, int skid, object param);

	[SerializeField] UISprite	bgSprite;
	[SerializeField] UISprite	typeSprite;		// スキルアビリティの書き文字
	[SerializeField] UISprite	attrSprite;
	[SerializeField] UISprite	rareSprite;
	[SerializeField] UILabel	nameLabel;
	[SerializeField] UILabel	attrLabel;
	[SerializeField] UILabel	descLabel;
	[SerializeField] GameObject	userOwnUI;
	[SerializeField] GameObject	bookDetailUI;
	[SerializeField] GameObject	releaseUI;
	[SerializeField] GameObject	nobuttonUI;
	[SerializeField] AssetBundleLoader loader;
	public EventCallback onEvent;

	/// <summary>
	/// The last shown skill; each click handler reports its id.
	/// </summary>
	MasterData.Skill data;
	CharacterDetailData.BooklizeData booklizeData;
	int slot_index;

	public enum LATENTSKILLTYPE {
		NONE = 0,
		RELEASE = 1,
		REFERENCE = 2,
	};
	LATENTSKILLTYPE latent_type;

	//	潜在解放スキルはDetailが無い
	public void ShowLatentSkill(CharacterDetailData.LatentSkill skill, bool isThisCharacterMine)
	{
		if (skill == null) { return; }
		if( isThisCharacterMine && skill.is_lock == true )
			latent_type = LATENTSKILLTYPE.RELEASE;
		else
			latent_type = LATENTSKILLTYPE.REFERENCE;

		_Show(skill.master);
	}
	public void ShowBookLatentSkill(MasterData.Skill data)
	{
		latent_type = LATENTSKILLTYPE.REFERENCE;
		_Show(data);
	}
	public void Show(MasterData.Skill data, CharacterDetailData.Detail detail = null, int slot_index = -1)
	{
		latent_type = LATENTSKILLTYPE.NONE;
		_Show(data, detail, slot_index);
	}
	void _Show(MasterData.Skill data, CharacterDetailData.Detail detail = null, int slot_index = -1)
	{
		// A null skill returns before anything changes, so the previous contents and visibility
		// stay.
		if (data == null) { return; }
		this.data = data;

		Color color = new Color();
		// Type 2 gets one background tint and every other type gets the other; the tint is left
		// unchanged if parsing fails.
		if (ColorUtility.TryParseHtmlString(data.type == 2 ? "#FF00D8C4" : "#00C81AC4", out color)) {
			bgSprite.color = color;
		}

		if( latent_type == LATENTSKILLTYPE.NONE ) {
			// Latent skills use the potential text sprite whatever their type.
			typeSprite.spriteName = data.type == 2 ? "text_ability_l" : "text_skill_l";
		} else {
			typeSprite.spriteName = "img_txt_potential_2";
		}
		typeSprite.MakePixelPerfect();
		attrSprite.spriteName = CommonAtlasSprite.GetAttrMarkSpriteName(data.attr);
		attrSprite.MakePixelPerfect();
		rareSprite.spriteName = CommonAtlasSprite.SkillRareSpriteName(data.rare);
		nameLabel.text = data.name;
		descLabel.text = data.info;
		// Attributes 1 to 6 map to localized colored names; any other value shows a dash.
		string attrText = "-";
		switch (data.attr) {
			case 1: attrText = Localization.Get("CMN_ATTR_FIRE_COLOR"); break;
			case 2: attrText = Localization.Get("CMN_ATTR_WATER_COLOR"); break;
			case 3: attrText = Localization.Get("CMN_ATTR_TREE_COLOR"); break;
			case 4: attrText = Localization.Get("CMN_ATTR_LIGHT_COLOR"); break;
			case 5: attrText = Localization.Get("CMN_ATTR_DRAK_COLOR"); break;
			case 6: attrText = Localization.Get("CMN_ATTR_GOD_COLOR"); break;
		}
		attrLabel.text = Localization.Format("CHR_DETAIL_ATTR_FORMAT", attrText);

		// Latent modes take precedence; in NONE, passing a Detail shows the user-owned controls
		// and passing none shows the book-detail controls, so exactly one group is active.
		if (latent_type == LATENTSKILLTYPE.RELEASE) {
			this.userOwnUI.SetActive(false);
			this.bookDetailUI.SetActive(false);
			this.releaseUI.SetActive(true);
			this.nobuttonUI.SetActive(false);
		}
		else if( latent_type == LATENTSKILLTYPE.REFERENCE ){
			this.userOwnUI.SetActive(false);
			this.bookDetailUI.SetActive(false);
			this.releaseUI.SetActive(false);
			this.nobuttonUI.SetActive(true);
		}
		else if (detail == null) {
			this.userOwnUI.SetActive(false);
			this.bookDetailUI.SetActive(true);
			this.releaseUI.SetActive(false);
			this.nobuttonUI.SetActive(false);
		}
		else {
			this.userOwnUI.SetActive(true);
			this.bookDetailUI.SetActive(false);
			this.releaseUI.SetActive(false);
			this.nobuttonUI.SetActive(false);
		}

		// OPEN fires before the object is activated.
		if (this.onEvent != null && this.data != null) {
			this.onEvent(EVENT.OPEN, this.data.id, null);
		}

		gameObject.SetActive(true);
	}

	public void OnClickCollider()
	{
	}
	public void OnClickBookButton()
	{
		if (this.onEvent != null && this.data != null) {
			this.onEvent(EVENT.TOBOOK, this.data.id, null);
		}
	}
	public void OnClickRelease()
	{
		if (this.onEvent != null && this.data != null) {
			this.onEvent(EVENT.RELEASE, this.data.id, null);
		}
	}
	public void OnClickClose()
	{
		// The panel is hidden before CLOSE fires, so the listener already sees it inactive.
		gameObject.SetActive(false);
		if (this.onEvent != null && this.data != null) {
			this.onEvent(EVENT.CLOSE, this.data.id, null);
		}
	}
}
