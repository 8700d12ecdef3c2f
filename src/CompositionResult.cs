/*
 * Shows the result of an enhancement or awakening run: the base card's art, its stats with their
 * increases, the medal reward, and the ability and skill slots. It then walks the user through
 * choosing which new abilities and skills to keep. Show fills the view, then runs
 * OnContinueConfirm either directly or after the continue popup. Outside awake mode,
 * ShowSkillSelect then steps through skills, abilities and confirmation. OnSetSkills posts the
 * choice, and OnReceiveComposeSkillSet rebuilds the lists and slots from the server reply.
 * popupMask stays active from Show until that chain ends.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class CompositionResult : CompositionContents
{
	public override void Init(Composition comp)
	{
		base.Init(comp);
		// The selection popup reports back through OnSelectedSkill and the confirm popup through
		// OnSelectConfirm; together they drive the selection chain.
		this.skillSelectPopup.onSelected = new CompositionAbilitySelect.OnSelectedCallback(this.OnSelectedSkill);
		this.skillSelectConfirmPopup.onConfirm = new CompositionSkillSelectConfirm.OnConfirmCallback(this.OnSelectConfirm);
	}

	public override void AddAsset(AssetBundleLoader loader)
	{
		this.backTextureAssetName = "char_illust_bg/char_illust_bg_1";
		// Show reads the illustration back through charTextureAssetName, so AddAsset must run on
		// the same loader first.
		this.charTextureAssetName = "char_illust/" + base.exeData.baseChara.mid.ToString();
		base.charaAsset.AddLoadMasterId(base.exeData.baseChara.mid);
		loader.Add(this.charTextureAssetName);
		loader.Add("common/char_bg_effect_1");
	}

	/// <summary>
	/// Only NORMAL characters get an effect name, built from the card's attribute and rarity as
	/// detail_&lt;attr&gt;_&lt;rarity&gt;. Other types or missing master data give null, which
	/// makes Show hide the effect and its mask.
	/// </summary>
	private string BackEffectAnimationName()
	{
		MasterData.Character character = MonoSingleton<DataManager>.instance.GetCharacter(base.exeData.baseChara.mid);
		if (character != null && character.type == MasterData.Character.TYPE.NORMAL)
		{
			string attrName = CommonAtlasSprite.AttrName(base.exeData.baseChara.attr);
			// The second argument is true when the card's rarity differs from its master's.
			string rarityName = CommonAtlasSprite.CharRarityName(base.exeData.baseChara.rare, base.exeData.baseChara.rare != character.rare);
			return string.Format("detail_{0}_{1}", attrName, rarityName);
		}
		return null;
	}

	public override void Show(AssetBundleLoader loader, CompositionContents.OnFinishCallback callback)
	{
		base.Show(loader, callback);
		this.nextLabel.text = ((this.awakeMode != Composition.AWAKE.ON) ? Localization.Get("CMPS_CONTINUE_ENHANCE") : Localization.Get("CMPS_CONTINUE_AWAKE"));
		// Achievement counters rise only outside the tutorial, and the second one needs a
		// non-awake character composition.
		if (!MonoSingleton<ProtocolManager>.instance.isTutorial)
		{
			GPGSAchievement.CountPlus(GPGSAchievement.AchieveType.CARD_LV_MAX);
			if (this.awakeMode == Composition.AWAKE.OFF && this.cmpMode == Composition.MODE.CHARACTER)
			{
				GPGSAchievement.CountPlus(GPGSAchievement.AchieveType.COMPOSITE_CARD_3_TIMES);
			}
		}
		string animationName = this.BackEffectAnimationName();
		if (!string.IsNullOrEmpty(animationName))
		{
			this.spine.gameObject.SetActive(true);
			// The effect is built from the motion asset of the bundle added in AddAsset, drawn at
			// sorting order 3, and its animation loops.
			this.spine.Create(SpineUtility.Load(new SpineUtility.SpineAssetDirect("common/char_bg_effect_1", "motion"), loader), string.Empty, SpineUtility.spineShaderame, 1);
			this.spine.sortingOrder = 3;
			this.spine.SetAnimation(animationName, true);
			this.maskSprite.gameObject.SetActive(true);
			// A new mask material is made on each call, and stencilNumber is set to 1 only when
			// the shader has that property.
			this.maskSprite.material = new Material(Shader.Find(SpineUtility.spriteMaskShaderame));
			if (this.maskSprite.material.HasProperty("stencilNumber"))
			{
				this.maskSprite.material.SetInt("stencilNumber", 1);
			}
		}
		else
		{
			this.spine.gameObject.SetActive(false);
			this.maskSprite.gameObject.SetActive(false);
		}
		this.charTexture.mainTexture = (loader.LoadObject(this.charTextureAssetName, "N.png") as Texture2D);
		this.charIcon.Init(new CharacterIconBase.Data(base.exeData.baseChara), base.charaAsset, null);
		// A zero medal hides the whole panel; otherwise the bonus label shows only when
		// medal_hit_flg is nonzero.
		if (base.exeData.medal != 0)
		{
			this.medalPanel.gameObject.SetActive(true);
			this.medalLabel.text = string.Format("+{0}", base.exeData.medal);
			this.bonusLabel.gameObject.SetActive(base.exeData.medal_hit_flg != 0);
		}
		else
		{
			this.medalPanel.gameObject.SetActive(false);
		}
		MasterData.Character character = MonoSingleton<DataManager>.instance.GetCharacter(base.exeData.baseChara.mid);
		if (character != null)
		{
			this.titleName.text = character.byword;
			this.charName.text = character.name;
		}
		else
		{
			this.titleName.text = "--";
			this.charName.text = "--";
		}
		this.hp.text = base.exeData.baseChara.hp.ToString();
		this.atk.text = base.exeData.baseChara.offense.ToString();
		this.def.text = base.exeData.baseChara.defense.ToString();
		this.agi.text = base.exeData.baseChara.agility.ToString();
		this.lv.text = string.Format("Lv.{0}/", base.exeData.baseChara.level.ToString());
		this.maxLv.text = base.exeData.baseChara.maxlevel.ToString();
		// Only positive increases are shown: up_lv 3 gives (+3) and 0 gives nothing. With no
		// up_info, every increase label is cleared.
		if (base.exeData.up_info != null)
		{
			this.upLv.text = ((base.exeData.up_info.up_lv > 0) ? string.Format("(+{0})", base.exeData.up_info.up_lv) : string.Empty);
			this.hpPlus.text = ((base.exeData.up_info.up_hp > 0) ? string.Format("(+{0})", base.exeData.up_info.up_hp) : string.Empty);
			this.atkPlus.text = ((base.exeData.up_info.up_atk > 0) ? string.Format("(+{0})", base.exeData.up_info.up_atk) : string.Empty);
			this.defPlus.text = ((base.exeData.up_info.up_def > 0) ? string.Format("(+{0})", base.exeData.up_info.up_def) : string.Empty);
			this.agiPlus.text = ((base.exeData.up_info.up_agi > 0) ? string.Format("(+{0})", base.exeData.up_info.up_agi) : string.Empty);
		}
		else
		{
			this.upLv.text = string.Empty;
			this.hpPlus.text = string.Empty;
			this.atkPlus.text = string.Empty;
			this.defPlus.text = string.Empty;
			this.agiPlus.text = string.Empty;
		}
		// Ability slots beyond the result list are hidden, while spare skill slots stay active
		// with null data.
		for (int i = 0; i < this.abilities.Count; i++)
		{
			if (i < base.exeData.abilities.Count)
			{
				this.abilities[i].gameObject.SetActive(true);
				this.abilities[i].data = base.exeData.abilities[i];
			}
			else
			{
				this.abilities[i].gameObject.SetActive(false);
			}
		}
		for (int j = 0; j < this.skills.Count; j++)
		{
			if (j < base.exeData.skills.Count)
			{
				this.skills[j].data = base.exeData.skills[j];
			}
			else
			{
				this.skills[j].data = null;
			}
		}
		// The mask blocks the screen until the selection chain reaches a step that turns it off.
		this.popupMask.SetActive(true);
		// When skillSetContinue is set, it is cleared and the continue popup is shown first, with
		// OnContinueConfirm as its close callback.
		if (!this.skillSetContinue)
		{
			this.OnContinueConfirm();
			return;
		}
		this.skillSetContinue = false;
		this.continueConfirm.Show(base.exeData.baseChara, base.charaAsset, new CompositionContinueConfirm.OnClosePopup(this.OnContinueConfirm));
	}

	private void OnContinueConfirm()
	{
		// initSelect is cleared before CreateInitialSelect runs, and InitSelectStatus then decides
		// which lists still need a choice.
		base.exeData.initSelect = false;
		base.exeData.CreateInitialSelect();
		this.InitSelectStatus();
		// Awake mode skips selection: it shows the book popup when books are pending, or else just
		// drops the mask.
		if (this.awakeMode != Composition.AWAKE.ON)
		{
			this.ShowSkillSelect();
			return;
		}
		if (base.exeData.ability_books.Count > 0 || base.exeData.skill_books.Count > 0)
		{
			this.skillBooktConfirmPopup.Show(this, new CompositionSkillBookConfirm.OnSkillBookCallback(this.OnSkillBookConfirmFinished));
			return;
		}
		this.popupMask.SetActive(false);
	}

	private void OnSkillBookConfirmFinished()
	{
		this.skillBooktConfirmPopup.Hide();
		this.popupMask.SetActive(false);
	}

	private void InitSelectStatus()
	{
		this.skillSelectPopup.Hide();
		this.skillSelectConfirmPopup.Hide();
		// A list counts as already chosen when it is empty or its skip flag is nonzero, so
		// ShowSkillSelect passes over it.
		if (base.exeData.abilities.Count == 0 || base.exeData.ability_skip != 0)
		{
			base.exeData.abilitySelected = true;
		}
		else
		{
			base.exeData.abilitySelected = false;
		}
		if (base.exeData.skills.Count == 0 || base.exeData.skill_skip != 0)
		{
			base.exeData.skillSelected = true;
		}
		else
		{
			base.exeData.skillSelected = false;
		}
	}

	/// <summary>
	/// Moves one step per call: skills first, then abilities, with the popup hidden before each
	/// reshow. Once both are chosen, two nonzero skip flags confirm at once; otherwise the confirm
	/// popup asks.
	/// </summary>
	private void ShowSkillSelect()
	{
		if (!base.exeData.skillSelected)
		{
			this.skillSelectPopup.Hide();
			this.skillSelectPopup.Show(Composition.TYPE.SKILL, base.exeData);
			return;
		}
		if (!base.exeData.abilitySelected)
		{
			this.skillSelectPopup.Hide();
			this.skillSelectPopup.Show(Composition.TYPE.ABILITY, base.exeData);
			return;
		}
		if (base.exeData.ability_skip != 0 && base.exeData.skill_skip != 0)
		{
			this.OnSelectConfirm(true);
			return;
		}
		this.skillSelectConfirmPopup.Show();
	}

	public void OnSelectedSkill()
	{
		this.ShowSkillSelect();
		// In the tutorial, the outside onSelectItem hook fires after each step when one is set.
		if (MonoSingleton<ProtocolManager>.instance.isTutorial)
		{
			CompositionAbilitySelect.OnSelectItem onSelectItem = this.skillSelectPopup.onSelectItem;
			if (onSelectItem == null)
			{
				return;
			}
			onSelectItem();
		}
	}

	public void OnSelectConfirm(bool ok)
	{
		if (ok)
		{
			// Collects entries that have master data but were not selected. Any such entry routes
			// through the warning popup, which answers through OnSetSkills with its own ok value
			// and ids.
			List<CompositionData.CompositionExecute.Skill_and_New> unselectedAbilities = new List<CompositionData.CompositionExecute.Skill_and_New>();
			List<CompositionData.CompositionExecute.Skill_and_New> unselectedSkills = new List<CompositionData.CompositionExecute.Skill_and_New>();
			foreach (CompositionData.CompositionExecute.Skill_and_New ability in base.exeData.abilities)
			{
				if (!base.exeData.selectedAbilities.Contains(ability) && ability.master != null)
				{
					unselectedAbilities.Add(ability);
				}
			}
			foreach (CompositionData.CompositionExecute.Skill_and_New skill in base.exeData.skills)
			{
				if (!base.exeData.selectedSkills.Contains(skill) && skill.master != null)
				{
					unselectedSkills.Add(skill);
				}
			}
			if (unselectedAbilities.Count > 0 || unselectedSkills.Count > 0)
			{
				this.skillSelectConfirmPopup.Hide();
				this.skillWarningPopup.Show(base.exeData, unselectedAbilities, unselectedSkills, new Action<bool, int[]>(this.OnSetSkills));
				return;
			}
		}
		// Reached when nothing was left unselected or the user declined; a decline restarts
		// selection in OnSetSkills.
		this.OnSetSkills(ok, null);
	}

	private void OnSetSkills(bool ok, int[] salvageIds)
	{
		if (ok)
		{
			this.skillWarningPopup.Hide();
			ProtocolService.DefaultService defaultService = new ProtocolService.DefaultService();
			// The request carries the card cid, the selected master ids as strings, and blanks
			// only when the warning popup supplied ids.
			defaultService.request.param.Add("cid", base.exeData.baseChara.cid);
			List<string> abilityIds = new List<string>();
			List<string> skillIds = new List<string>();
			foreach (CompositionData.CompositionExecute.Skill_and_New ability in base.exeData.selectedAbilities)
			{
				if (ability.master != null)
				{
					abilityIds.Add(ability.master.id.ToString());
				}
			}
			foreach (CompositionData.CompositionExecute.Skill_and_New skill in base.exeData.selectedSkills)
			{
				if (skill.master != null)
				{
					skillIds.Add(skill.master.id.ToString());
				}
			}
			defaultService.request.param.Add("abilities", abilityIds);
			defaultService.request.param.Add("skills", skillIds);
			if (salvageIds != null)
			{
				defaultService.request.param.Add("blanks", salvageIds);
			}
			if (MonoSingleton<ProtocolManager>.instance.isTutorial)
			{
				defaultService.url = "tutorial/composition/setskill/";
			}
			else
			{
				defaultService.url = "composition/setskill/";
			}
			defaultService.onRecieveResponse += new ProtocolService.ProtocolServiceBase.OnRecieveResponse(this.OnReceiveComposeSkillSet);
			// The service's own loading display is off; the connect loading shown here is hidden
			// in OnReceiveComposeSkillSet.
			defaultService.isLoading = false;
			ProtocolManager.Request(defaultService);
			MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0f);
			return;
		}
		// On a decline, the selection flags are reset and the first unchosen list is offered
		// again.
		this.InitSelectStatus();
		this.ShowSkillSelect();
	}

	public void OnClickRestart()
	{
		// Restart passes the base card's cid to OnFinish, while OnClickTop passes null.
		base.OnFinish(base.exeData.baseChara.cid);
	}

	public void OnClickTop()
	{
		base.OnFinish(null);
	}

	public void OnReceiveComposeSkillSet(ProtocolService.ProtocolServiceBase service)
	{
		// The server reply replaces both lists outright, so a missing key leaves that list empty.
		base.exeData.abilities.Clear();
		base.exeData.skills.Clear();
		object value;
		if (service.responseObject.param.TryGetValue("abilities", out value))
		{
			foreach (object abilityData in (value as object[]))
			{
				base.exeData.abilities.Add(new CompositionData.CompositionExecute.Skill_and_New(abilityData as IDictionary<string, object>));
			}
		}
		if (service.responseObject.param.TryGetValue("skills", out value))
		{
			foreach (object skillData in (value as object[]))
			{
				base.exeData.skills.Add(new CompositionData.CompositionExecute.Skill_and_New(skillData as IDictionary<string, object>));
			}
		}
		// Books are replaced only when the reply has a books key. Each id is parsed from its
		// string form and goes to skill_books when its master type is SKILL, or else to
		// ability_books.
		if (service.responseObject.param.TryGetValue("books", out value))
		{
			base.exeData.skill_books.Clear();
			base.exeData.ability_books.Clear();
			foreach (int id in from o in value as object[]
			select int.Parse(o.ToString()))
			{
				MasterData.Skill skill = MonoSingleton<DataManager>.instance.GetSkill(id);
				if (skill.type == (int)MasterData.Skill.TYPE.SKILL)
				{
					base.exeData.skill_books.Add(new CompositionData.SkillBookInfo(skill));
				}
				else
				{
					base.exeData.ability_books.Add(new CompositionData.SkillBookInfo(skill));
				}
			}
		}
		// Slots are refreshed by the same rules as in Show.
		for (int i = 0; i < this.abilities.Count; i++)
		{
			if (i < base.exeData.abilities.Count)
			{
				this.abilities[i].gameObject.SetActive(true);
				this.abilities[i].data = base.exeData.abilities[i];
			}
			else
			{
				this.abilities[i].gameObject.SetActive(false);
			}
		}
		for (int j = 0; j < this.skills.Count; j++)
		{
			if (j < base.exeData.skills.Count)
			{
				this.skills[j].data = base.exeData.skills[j];
			}
			else
			{
				this.skills[j].data = null;
			}
		}
		MonoSingleton<SceneManager>.instance.HideLoading(0f, false);
		this.skillSelectPopup.Hide();
		this.skillSelectConfirmPopup.Hide();
		// Pending books keep the mask up behind their popup until OnSkillBookConfirmFinished drops
		// it.
		if (base.exeData.skill_books.Count > 0 || base.exeData.ability_books.Count > 0)
		{
			this.skillBooktConfirmPopup.Show(this, new CompositionSkillBookConfirm.OnSkillBookCallback(this.OnSkillBookConfirmFinished));
		}
		else
		{
			this.popupMask.SetActive(false);
		}
		if (MonoSingleton<ProtocolManager>.instance.isTutorial)
		{
			CompositionAbilitySelect.OnSelectItem onSelectItem = this.skillSelectPopup.onSelectItem;
			if (onSelectItem == null)
			{
				return;
			}
			onSelectItem();
		}
	}

	/// <summary>
	/// These accessors give outside code the selection popup's objects and hooks, such as the
	/// onSelectItem hook fired after selection steps in the tutorial.
	/// </summary>
	public void SetOnSelectCallback(CompositionAbilitySelect.OnSelectItem callback)
	{
		this.skillSelectPopup.onSelectItem = callback;
	}

	public void MoveSkillList(CompositionAbilitySelect.OnFinishedMove callback)
	{
		this.skillSelectPopup.MoveSkillList(callback);
	}

	public GameObject GetSelectSkill()
	{
		return this.skillSelectPopup.GetSelectSkill();
	}

	public GameObject SkillSetOKButton()
	{
		return this.skillSelectPopup.GetOKButton();
	}

	public GameObject ConfirmOKButton()
	{
		return this.confirmOKButton;
	}

	[SerializeField]
	private UITexture backTexture;

	[SerializeField]
	private UITexture charTexture;

	[SerializeField]
	private UILabel titleName;

	[SerializeField]
	private UILabel charName;

	[SerializeField]
	private CharacterIconBase charIcon;

	[SerializeField]
	private UILabel hp;

	[SerializeField]
	private UILabel hpPlus;

	[SerializeField]
	private UILabel atk;

	[SerializeField]
	private UILabel atkPlus;

	[SerializeField]
	private UILabel def;

	[SerializeField]
	private UILabel defPlus;

	[SerializeField]
	private UILabel agi;

	[SerializeField]
	private UILabel agiPlus;

	[SerializeField]
	private UILabel lv;

	[SerializeField]
	private UILabel maxLv;

	[SerializeField]
	private UILabel upLv;

	[SerializeField]
	private UILabel medalLabel;

	[SerializeField]
	private GameObject medalPanel;

	[SerializeField]
	private List<CompositionResultItem> abilities;

	[SerializeField]
	private List<CompositionResultItem> skills;

	[SerializeField]
	private GameObject popupMask;

	[SerializeField]
	private CompositionAbilitySelect skillSelectPopup;

	[SerializeField]
	private CompositionSkillSelectConfirm skillSelectConfirmPopup;

	[SerializeField]
	private CompositionSkillBookConfirm skillBooktConfirmPopup;

	[SerializeField]
	private CompositionSkillBookWarning skillWarningPopup;

	[SerializeField]
	private UI2DSprite maskSprite;

	[SerializeField]
	private SpineUtility spine;

	[SerializeField]
	private UILabel nextLabel;

	[SerializeField]
	private GameObject confirmOKButton;

	[SerializeField]
	private CompositionContinueConfirm continueConfirm;

	[SerializeField]
	private UILabel bonusLabel;

	private string backTextureAssetName;

	private string charTextureAssetName;

	private static int rareThreshold = 40;
}
