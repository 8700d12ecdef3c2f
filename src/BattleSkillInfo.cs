/*
 * Shows a skill banner over an acting character. SetSkill fills the labels and sprites from skill
 * master data, moves the title under the character's popup panel and the lights into the given
 * panel, and restarts their tweens. Reposition keeps the title aligned while it is shown. The
 * tween-finish handlers put the lights and background back, and ClearSkill fades out before
 * OnAlphaAnimFinished returns the title to its container and hides the object.
 */
using UnityEngine;

public class BattleSkillInfo : MonoBehaviour {
	public UISprite	bg;
	public UISprite	type;
	public UISprite	rare;

	public UILabel	name;
	public UILabel	name2;
	public UILabel	detail;

	public GameObject	title;
	public GameObject	titleContainer;
	public TweenPosition	position;
	public TweenAlpha		alpha;
	public TweenAlpha		typeAlpha;
	public GameObject	lights;
	public UIAnimation		crossAnim;
	public UIAnimation		successAnim;

	/// <summary>
	/// Taken in Awake before any reparenting; used as the lights' offset and to restore them.
	/// </summary>
	private Vector3		defaultPos;
	private BattleCharacter		current;

	//----------------------------------------------------------------
	void Awake()
	{
		defaultPos = lights.transform.localPosition;
	}

	//----------------------------------------------------------------
	public void SetSkill(BattleData.BattleAction action, BattleCharacter cur, UIPanel parent)
	{
		current = cur;

		// Puts the fade tween back to opaque and stops it, so a fade started by an earlier
		// ClearSkill does not keep running.
		alpha.value = 1f;
		alpha.enabled = false;

		MasterData.Skill skill = MonoSingleton<DataManager>.instance.GetSkill(action.skillID);
		// With no skill found or no character, nothing is shown, though current is still replaced.
		if (skill != null && current != null)
		{
			string name = skill.name;
			this.name.text = name;
			this.name2.text = name;
			this.detail.text = skill.info;

			this.bg.spriteName = "skill_blur";
			this.type.spriteName = "type_" + CommonAtlasSprite.ConvertAttr(skill.attr).ToString();
			this.rare.spriteName = CommonAtlasSprite.SkillRareSpriteName(skill.rare, false);

			gameObject.SetActive(true);

			// Inverse of the battle's global scale keeps the title at a constant size, e.g.
			// globalScale 2 gives 0.5.
			float scale = 1f / current.battle.globalScale;
			title.transform.parent = current.popupPanel.transform;
			title.transform.localPosition = new Vector3(0, current.pos_c);
			title.transform.localScale = new Vector3(scale, scale, 0f);

			position.ResetToBeginning();
			position.PlayForward();


			lights.gameObject.SetActive(true);

			// Character's local y plus its pos_c plus the lights' default y, e.g. 100 + 50 + 20 =
			// 170.
			float y = current.transform.localPosition.y + current.pos_c + defaultPos.y;

			lights.transform.parent = parent.transform;
			lights.transform.localPosition = new Vector3(defaultPos.x, y, 0f);
			lights.transform.localScale = new Vector3(scale, scale, 0f);

			foreach (UITweener tween in lights.GetComponents<UITweener>()) {
				tween.ResetToBeginning();
				tween.PlayForward();
			}

			typeAlpha.ResetToBeginning();
			typeAlpha.PlayForward();

			// Success and cancel markers are chosen independently, so both can show together.
			if (action.success) {
				successAnim.gameObject.SetActive(true);
				successAnim.Play();
			} else {
				successAnim.gameObject.SetActive(false);
			}
			if (action.cancel) {
				crossAnim.gameObject.SetActive(true);
				crossAnim.Play();
			} else {
				crossAnim.gameObject.SetActive(false);
			}
		}
	}

	public void Reposition()
	{
		// Recomputes only while shown with a character, e.g. after the global scale changes.
		if (gameObject.activeSelf && current != null)
		{
			float scale = 1f / current.battle.globalScale;
			title.transform.localPosition = new Vector3(0, current.pos_c);
			title.transform.localScale = new Vector3(scale, scale, 0f);
		}
	}

	//----------------------------------------------------------------
	public void OnLightsAnimFinished()
	{
		// Returns the lights to the title container at their default placement, ready for the next
		// SetSkill.
		lights.gameObject.SetActive(false);
		lights.transform.parent = titleContainer.transform;
		lights.transform.localPosition = defaultPos;
		lights.transform.localScale = Vector3.one;
	}

	public void OnPositionAnimFinished()
	{
		// Replaces the blur background set in SetSkill once the slide-in ends.
		bg.spriteName = "skill_bg";
	}


	//----------------------------------------------------------------
	public void ClearSkill()
	{
		// When inactive the fade tween cannot run, so cleanup is called directly.
		if (gameObject.activeSelf) {
			alpha.ResetToBeginning();
			alpha.PlayForward();
		} else {
			OnAlphaAnimFinished();
		}
	}

	public void OnAlphaAnimFinished()
	{
		title.transform.parent = titleContainer.transform;
		// Keeps x and resets only y and z.
		title.transform.localPosition = new Vector3(title.transform.localPosition.x, 0f, 0f);
		title.transform.localScale = Vector3.one;
		current	= null;
		gameObject.SetActive(false);
	}
}
