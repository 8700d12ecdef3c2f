/*
 * Drives the composition result animation by keeping its state in Animator parameters. Play loads
 * the base character, fills the material icons, and works out which stages will play: awakening,
 * newly opened skill slots, ability, ultimate skill, ability/skill evolution or inheritance, and
 * god skill. It writes each of these as an animator parameter. As the animation reaches each
 * stage, WaitTap checks whether a later stage remains and sets isWhiteout on the last one. OnClick
 * releases the tap wait, and WhiteoutEnd and End finish the sequence, hide the view and call
 * onFinished.
 */
using UnityEngine;
using System.Collections.Generic;
using CompositionData;
using System.Linq;

public class CompositionDirection : MonoBehaviour {

	public delegate void OnFinished();

	public Composition composition;
	public CompositionMaterialSelect matrSelect;

	public int material_num=1;
	public Animator animator;
	public SpineUtility creator;
	public CharacterIconBase baseIcon;
	public List<CharacterIconBase> materialIcons;
	public UILabel srcAwake;
	public UILabel destAwake;
	public UILabel srcMLv;
	public UILabel destMLv;
	public List<CompositionDirectionSkill> skills;
	public List<UISprite> abilitySkillText;
	public UITexture cutin;

	/// <summary>
	/// These properties have no backing fields. Reading or writing them goes straight to the
	/// Animator parameter, so the animation controller and this script share one state.
	/// </summary>
	private bool isAwakening
	{
		get{ return animator.GetBool("isAwakening"); }
		set{ animator.SetBool("isAwakening",value); }
	}
	private int minSlot
	{
		get{ return animator.GetInteger("minSlot"); }
		set{ animator.SetInteger("minSlot",value); }
	}
	private int maxSlot
	{
		get{ return animator.GetInteger("maxSlot"); }
		set{ animator.SetInteger("maxSlot",value); }
	}
	private bool isAbility
	{
		get{ return animator.GetBool("isAbility"); }
		set{ animator.SetBool("isAbility",value); }
	}
	/// <summary>
	/// Plain fields, used only within Play to work out abilitySkillNum and which title sprites to
	/// show.
	/// </summary>
	private bool isAbilityEvo;
	private bool isAbilityInherit;
	private bool isSkillEvo;
	private bool isSkillInherit;
	private bool isUSkill
	{
		get{ return animator.GetBool("isUSkill"); }
		set{ animator.SetBool("isUSkill",value); }
	}
	private int abilitySkillNum
	{
		get{ return animator.GetInteger("AbilitySkillNum"); }
		set{ animator.SetInteger("AbilitySkillNum",value); }
	}
	private bool isGodSkill
	{
		get{ return animator.GetBool("isGodSkill"); }
		set{ animator.SetBool("isGodSkill",value); }
	}

	public OnFinished onFinished;
	/// <summary>
	/// Stages run in this order: Start, Awakening, Slot1 to Slot5, Ability, UltimateSkill,
	/// AbilitySkill, GodSkill. Each case checks only the flags of later stages, so isWhiteout is
	/// set on the last stage that plays. A name with no case just waits for a tap.
	/// </summary>
	public void WaitTap(string name="")
	{
		switch (name)
		{
		// Returns before isWaitTap is set, so the Start stage never waits for a tap. When no later
		// stage plays, it goes straight to whiteout.
		case "Start":
			if( ! isAwakening
				&& minSlot == 0
				&& ! isAbility
				&& ! isUSkill
				&& abilitySkillNum == 0
				&& ! isGodSkill
			){
				animator.SetBool("isWhiteout",true);
			}
			return;
		case "Awakening":
			if( minSlot == 0
				&& ! isAbility
				&& ! isUSkill
				&& abilitySkillNum == 0
				&& ! isGodSkill
			){
				animator.SetBool("isWhiteout",true);
			}
			break;
		// When maxSlot is above this slot number, more slots still need to animate, so it returns
		// with no tap wait and no whiteout. For example, maxSlot 3 skips the wait at Slot1 and
		// Slot2 and waits at Slot3.
		case "Slot1":
			if( maxSlot > 1
			){
				return;
			}
			if( ! isAbility
				&& ! isUSkill
				&& abilitySkillNum == 0
				&& ! isGodSkill
			){
				animator.SetBool("isWhiteout",true);
			}
			break;
		case "Slot2":
			if( maxSlot > 2
			){
				return;
			}
			if( ! isAbility
				&& ! isUSkill
				&& abilitySkillNum == 0
				&& ! isGodSkill
			){
				animator.SetBool("isWhiteout",true);
			}
			break;
		case "Slot3":
			if( maxSlot > 3
			){
				return;
			}
			if( ! isAbility
				&& ! isUSkill
				&& abilitySkillNum == 0
				&& ! isGodSkill
			){
				animator.SetBool("isWhiteout",true);
			}
			break;
		case "Slot4":
			if( maxSlot > 4
			){
				return;
			}
			if( ! isAbility
				&& ! isUSkill
				&& abilitySkillNum == 0
				&& ! isGodSkill
			){
				animator.SetBool("isWhiteout",true);
			}
			break;
		case "Slot5":
			if( ! isAbility
				&& ! isUSkill
				&& abilitySkillNum == 0
				&& ! isGodSkill
			){
				animator.SetBool("isWhiteout",true);
			}
			break;
		case "Ability":
			if( ! isUSkill
				&& abilitySkillNum == 0
				&& ! isGodSkill
			){
				animator.SetBool("isWhiteout",true);
			}
			break;
		case "UltimateSkill":
			if( abilitySkillNum == 0
				&& ! isGodSkill
			){
				animator.SetBool("isWhiteout",true);
			}
			break;
		case "AbilitySkill":
			if( ! isGodSkill
			){
				animator.SetBool("isWhiteout",true);
			}
			break;
		// GodSkill is the final stage, so it always triggers whiteout.
		case "GodSkill":
			animator.SetBool("isWhiteout",true);
			break;
		default :
			break;
		}
		animator.SetBool("isWaitTap",true);
	}
	public void OnClick()
	{
		animator.SetBool ("isWaitTap",false);
	}
	public void ActiveSlot(int index)
	{
		skills [index].Active ();
	}
	public void UnitEffectStart(int no=1)
	{
		animator.SetInteger ("UnitEffect", no);
	}
	/// <summary>
	/// material_num is 1 until Play sets it, so the second effect plays only for material numbers
	/// no larger than the real material count.
	/// </summary>
	public void UnitEffectStart2(int num=0)
	{
		if (num <= material_num)
			animator.SetInteger ("UnitEffect", 2);
	}
	public void UnitEffectEnd()
	{
		animator.SetInteger ("UnitEffect", 0);
	}
	/// <summary>
	/// Every parameter that WaitTap reads is set here, so Play has to run before the animation
	/// reaches its first stage.
	/// </summary>
	public void Play(CompositionExecute data, AssetBundleLoader loader)
	{
		NGUITools.SetActive (gameObject, true);
		creator.SetAsset("char", data.baseChara.mid, "motion");
		creator.LoadAsset(loader);
		creator.Create("idle");
		baseIcon.Init(data.baseChara, composition.GetCharacterIconAsset(), null);
		List<CharacterIcon.Data> materials = matrSelect.GetMultiSelected2 ();
		material_num = materials.Count;
		for (int i = 0; i < material_num; i++) {
			NGUITools.SetActive (materialIcons [i].gameObject, true);
			materialIcons [i].Init (materials [i], composition.GetCharacterIconAsset (), null);
			materialIcons [i].ResetSelect (false);
		}
		// Hides the unused icons out of five material positions.
		for (int i = material_num; i < 5; i++) {
			NGUITools.SetActive (materialIcons [i].gameObject, false);
		}
		// Source values are the current value minus the gain. For example, awake 5 with awake_cnt
		// 2 shows 3 to 5. With no gain, both labels show the current value.
		isAwakening = data.awake_cnt > 0 || data.maxlevel_cnt > 0;
		if (data.awake_cnt > 0) {
			srcAwake.text = (data.baseChara.awake - data.awake_cnt).ToString ();
			destAwake.text = data.baseChara.awake.ToString ();
		} else {
			destAwake.text = srcAwake.text = data.baseChara.awake.ToString ();
		}
		if (data.maxlevel_cnt > 0) {
			srcMLv.text = (data.baseChara.maxlevel - data.maxlevel_cnt).ToString ();
			destMLv.text = data.baseChara.maxlevel.ToString ();
		} else {
			destMLv.text = srcMLv.text =  data.baseChara.maxlevel.ToString ();
		}
		// Converts the first and last opened slot indexes to 1-based numbers, keeping 0 to mean no
		// slot opened. For example, opened slots {1,2} give minSlot 2 and maxSlot 3.
		if (data.open_skill_slot.Count > 0) {
			minSlot = data.open_skill_slot.First () + 1;
			maxSlot = data.open_skill_slot.Last () + 1;
		} else {
			minSlot = 0;
			maxSlot = 0;
		}
		isAbility = data.open_ability_slot.Count > 0;
		isAbilityEvo = false;
		isAbilityInherit = false;
		foreach (var abi in data.abilities) {
			if (abi.type == 1)
				isAbilityEvo = true;
			else if (abi.type == 2)
				isAbilityInherit = true;
		}

		// SLOT_TYPE
		isSkillEvo = false;
		isSkillInherit = false;
		isUSkill = false;
		// Bounded by both the data's skill list and the slot views, so extra entries on either
		// side are ignored.
		for (int i = 0; i < data.skills.Count && i < skills.Count; i++) {
			var info = data.skills [i];
			skills [i].SetSkill (info);
			// Slots before the first newly opened slot count as already open before the animation.
			if (i < minSlot - 1)
				skills [i].Active ();
			else
				skills [i].Deactive ();

			// SLOT_TYPE
			if (info.type == 1)
				isSkillEvo = true;
			else if (info.type == 2)
				isSkillInherit = true;
			else if (info.type == 4)
				isUSkill = true;
		}

		// ABILITY_SKILL_TYPE
		abilitySkillNum = 0;
		// Each set flag takes the next title sprite in this fixed order, and abilitySkillNum ends
		// as the count of flags set, 0 to 4. For example, ability evolution plus skill inheritance
		// fill sprites 0 and 1 and give 2.
		if (isAbilityEvo) {
			abilitySkillText [abilitySkillNum].spriteName = "title_abi_shinka";
			abilitySkillText [abilitySkillNum].MakePixelPerfect ();
			abilitySkillNum++;
		}
		if (isAbilityInherit) {
			abilitySkillText [abilitySkillNum].spriteName = "title_abi_keisyou";
			abilitySkillText [abilitySkillNum].MakePixelPerfect ();
			abilitySkillNum++;
		}
		if (isSkillEvo) {
			abilitySkillText [abilitySkillNum].spriteName = "title_skill_shinka";
			abilitySkillText [abilitySkillNum].MakePixelPerfect ();
			abilitySkillNum++;
		}
		if (isSkillInherit) {
			abilitySkillText [abilitySkillNum].spriteName = "title_skill_keisyou";
			abilitySkillText [abilitySkillNum].MakePixelPerfect ();
			abilitySkillNum++;
		}

		// GOD_SKILL
		isGodSkill = data.god_flg;
		// The cut-in texture is loaded only for a god skill, and cleared otherwise so an earlier
		// run's image does not linger.
		if (isGodSkill) {
			cutin.mainTexture = loader.LoadObject ("cutin_char/" + data.baseChara.mid, "char.png") as Texture2D;
		} else {
			cutin.mainTexture = null;
		}
	}
	public void WhiteoutEnd()
	{
		animator.SetBool ("isEnd",true);
	}
	/// <summary>
	/// Hides the view before calling onFinished, so the callback sees the view already hidden.
	/// </summary>
	public void End()
	{
		Hide ();
		if (onFinished != null) {
			onFinished ();
		}
	}
	public void Start()
	{
		// Uses minSlot-1, the same bound as Play, which activates every index below minSlot-1.
		for (int i = 0; i < minSlot-1; i++)
			skills [i].Active ();
	}
	/// <summary>
	/// Deactivates the same already-open slots that Start and Play activate, then deactivates the
	/// whole object.
	/// </summary>
	public void Hide()
	{
		for (int i = 0; i < minSlot-1; i++)
			skills [i].Deactive ();
		NGUITools.SetActive (gameObject, false);
	}
}
