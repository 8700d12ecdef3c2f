/*
 * Builds a popup that lists the material icons for a character or accessory composition and
 * decides which warnings to show before the user may go on. Either Show method resets the per-run
 * state, fills the icon grid and computes the checks, then calls Init to write the warning text
 * and show the popup. Setting attentionCheckFlg also sets userCheckFlg, so while any warning
 * applies the Yes button stays guarded until the user toggles the check mark.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class CompositionRareConfirmPopup : MonoBehaviour
{
	/// <summary>
	/// Setting this shows the check button and warning label only when a warning applies. It also
	/// sets userCheckFlg to the opposite, so a popup with no warnings can be confirmed at once.
	/// </summary>
	private bool attentionCheckFlg
	{
		get
		{
			return this._attentionCheck;
		}
		set
		{
			this._attentionCheck = value;
			this.rareCheckButton.SetActive(this._attentionCheck);
			this.AttentionLabel.gameObject.SetActive(this._attentionCheck);
			this.userCheckFlg = !this._attentionCheck;
		}
	}

	/// <summary>
	/// When true, this hides the click guard over the Yes button and shows the check mark;
	/// OnPressYes does nothing while it is false.
	/// </summary>
	private bool userCheckFlg
	{
		get
		{
			return this._userCheck;
		}
		set
		{
			this._userCheck = value;
			this.yesBtnClickGuard.SetActive(!this._userCheck);
			this.userCheckMark.SetActive(this._userCheck);
		}
	}

	public GameObject okButtonObj
	{
		get
		{
			return this.yesBtn;
		}
	}

	public void ShowMaterialCharacters(CompositionData.Char baseChar, List<CharacterIcon.Data> materials, CharacterIconAsset iconAsset, bool book, Composition.AWAKE awake, MasterData.Skill[] materialAbilities)
	{
		this.isChar = true;
		this.isBook = book;
		this.awakeMode = awake;
		this.notEvolutionCount = 0;
		this.sameGroupAbilitiesCount = 0;
		// An empty material list returns before the grid is cleared or Init runs, so the popup is
		// not shown and its earlier icons stay.
		if (materials.Count <= 0)
		{
			return;
		}
		NGUITools.DestroyChildren(this.iconGrid.transform);
		using (List<CharacterIcon.Data>.Enumerator enumerator = materials.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				CharacterIcon.Data data = enumerator.Current;
				CharacterIconBase component = NGUITools.AddChild(this.iconGrid.gameObject, this.charBase).GetComponent<CharacterIconBase>();
				component.enbableCollider = false;
				CharacterIconBase.Data data2 = new CharacterIconBase.Data(data);
				data2.flock = 0;
				data2.select = 0;
				data2.disable = false;
				component.Init(data2, iconAsset, null);
			}
		}
		// For books, the rarity comes from the material's skill looked up by skillid, and a
		// missing skill counts as no match. Otherwise the material's own rarity is used. Both
		// tests include the border of 40.
		this.rareCheckFlg = (materials.Where(delegate(CharacterIcon.Data s)
		{
			if (this.isBook)
			{
				MasterData.Skill skill = MonoSingleton<DataManager>.instance.GetSkill(s.skillid);
				return skill != null && skill.rare >= CompositionRareConfirmPopup.borderRaritySkill;
			}
			return s.rare >= CompositionRareConfirmPopup.borderRarityChar;
		}).FirstOrDefault<CharacterIcon.Data>() != null);
		this.awakeCheckFlg = (this.awakeMode == Composition.AWAKE.OFF && materials.Where((CharacterIcon.Data s) => s.mid == baseChar.mid).FirstOrDefault<CharacterIcon.Data>() != null);
		// For each base pskill above level 4 with a nonzero group, the first material ability in
		// the same group decides which count rises. If the group list has no higher level, e.g.
		// base level 5 with a group maximum of 5, notEvolutionCount rises; otherwise
		// sameGroupAbilitiesCount does.
		using (IEnumerator<MasterData.Skill> enumerator2 = (from ability in baseChar.pskills
		where ability.level > 4 && ability.@group != 0
		select ability).GetEnumerator())
		{
			while (enumerator2.MoveNext())
			{
				MasterData.Skill baseSkill = enumerator2.Current;
				foreach (MasterData.Skill skill2 in materialAbilities)
				{
					if (baseSkill.group == skill2.group)
					{
						if ((from s in MonoSingleton<DataManager>.instance.GetGroupSkillList(baseSkill.@group)
						where s.level > baseSkill.level
						select s).FirstOrDefault<MasterData.Skill>() == null)
						{
							this.notEvolutionCount++;
						}
						else
						{
							this.sameGroupAbilitiesCount++;
						}
						// Each base skill is counted at most once, even when several materials
						// share its group.
						break;
					}
				}
			}
		}
		// True when no material resolves to a non-awake character, and a mid with no master data
		// does not count against it. Materials that are all AWAKE or all unknown give true, which
		// suppresses the warning text in Init.
		this.isAwakeMaterialOnly = (materials.Where(delegate(CharacterIcon.Data m)
		{
			MasterData.Character character = MonoSingleton<DataManager>.instance.GetCharacter(m.mid);
			return character != null && character.type != MasterData.Character.TYPE.AWAKE;
		}).FirstOrDefault<CharacterIcon.Data>() == null);
		this.Init();
	}

	public void ShowMaterialAccessories(CompositionData.Accessory baseAccs, List<CompositionData.Accessory> materials, AccessoryIconAsset iconAsset, Composition.AWAKE awake)
	{
		this.isChar = false;
		this.awakeMode = awake;
		// Resetting attention here, before the early return, leaves the Yes button unguarded even
		// for an empty list.
		this.attentionCheckFlg = false;
		this.notEvolutionCount = 0;
		this.sameGroupAbilitiesCount = 0;
		this.isAwakeMaterialOnly = false;
		if (materials.Count <= 0)
		{
			return;
		}
		NGUITools.DestroyChildren(this.iconGrid.transform);
		using (List<CompositionData.Accessory>.Enumerator enumerator = materials.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				CompositionData.Accessory accessory = enumerator.Current;
				AccessoryIconBase component = NGUITools.AddChild(this.iconGrid.gameObject, this.accsBase).GetComponent<AccessoryIconBase>();
				component.enableCollider = false;
				AccessoryIconBase.Data data = new AccessoryIconBase.Data(accessory);
				data.flock = 0;
				data.select = 0;
				data.disable = false;
				component.Init(data, iconAsset, null);
			}
		}
		// Unlike characters, accessories need a rarity strictly above the border, so a rare of
		// exactly 40 raises no warning.
		this.rareCheckFlg = (materials.Where((CompositionData.Accessory s) => s.rare > CompositionRareConfirmPopup.borderRarityAccs).FirstOrDefault<CompositionData.Accessory>() != null);
		this.awakeCheckFlg = (this.awakeMode == Composition.AWAKE.OFF && materials.Where((CompositionData.Accessory s) => s.mid == baseAccs.mid).FirstOrDefault<CompositionData.Accessory>() != null);
		this.Init();
	}

	/// <summary>
	/// Gives the rarity name put into the rare warning: awake mode and non-book runs give UR, and
	/// book runs outside awake mode give S.
	/// </summary>
	private string GetRareString()
	{
		if (this.awakeMode == Composition.AWAKE.ON)
		{
			return "UR";
		}
		if (this.isBook)
		{
			return "S";
		}
		return "UR";
	}

	private void Init()
	{
		// Any of the four checks raises attention whatever isAwakeMaterialOnly is; that flag only
		// controls the label text below.
		this.attentionCheckFlg = (this.rareCheckFlg || this.awakeCheckFlg || this.notEvolutionCount > 0 || this.sameGroupAbilitiesCount > 0);
		this.TitleLabel.text = ((this.awakeMode == Composition.AWAKE.ON) ? Localization.Get("CMPS_MATERIAL_VIEW_AWAKE") : Localization.Get("CMPS_MATERIAL_VIEW"));
		this.AttentionLabel.text = string.Empty;
		// Warnings are appended in a fixed order: rarity, same id, same-group ability, then no
		// evolution. A newline is added only when text already comes before.
		if (!this.isAwakeMaterialOnly)
		{
			if (this.rareCheckFlg)
			{
				this.AttentionLabel.text += Localization.Format("CMPS_ATTENTION_RARE_FORMAT", new object[]
				{
					this.GetRareString()
				});
			}
			if (this.awakeCheckFlg)
			{
				if (!string.IsNullOrEmpty(this.AttentionLabel.text))
				{
					this.AttentionLabel.text += "\n";
				}
				UILabel attentionLabel = this.AttentionLabel;
				attentionLabel.text += Localization.Get("CMPS_ATTENTION_AWAKE");
			}
			if (this.sameGroupAbilitiesCount > 0)
			{
				if (!string.IsNullOrEmpty(this.AttentionLabel.text))
				{
					this.AttentionLabel.text += "\n";
				}
				UILabel attentionLabel2 = this.AttentionLabel;
				attentionLabel2.text += Localization.Get("CMPS_ATTENTION_LV5");
			}
			if (this.notEvolutionCount > 0)
			{
				if (!string.IsNullOrEmpty(this.AttentionLabel.text))
				{
					this.AttentionLabel.text += "\n";
				}
				UILabel attentionLabel3 = this.AttentionLabel;
				attentionLabel3.text += Localization.Get("CMPS_ATTENTION_LV5_NO_EVO");
			}
		}
		// The title sits higher, at y 340 instead of 200, when the warning area is shown.
		if (this.attentionCheckFlg)
		{
			this.TitleLabel.transform.localPosition = new Vector3(0f, 340f, 0f);
		}
		else
		{
			this.TitleLabel.transform.localPosition = new Vector3(0f, 200f, 0f);
		}
		this.iconGrid.Reposition();
		base.gameObject.SetActive(true);
		this.mask.gameObject.SetActive(true);
		this.attentionScrollView.ResetPosition();
	}

	public void OnPressUserOK()
	{
		this.userCheckFlg = !this.userCheckFlg;
	}

	/// <summary>
	/// Ignored until userCheckFlg is set, which Init does by itself when no warning applies.
	/// </summary>
	public void OnPressYes()
	{
		if (!this.userCheckFlg)
		{
			return;
		}
		if (this.toEndCallback != null)
		{
			this.toEndCallback();
		}
		base.gameObject.SetActive(false);
		this.mask.gameObject.SetActive(false);
	}

	public void OnPressPopupClose(GameObject obj)
	{
		obj.SetActive(false);
		this.mask.gameObject.SetActive(false);
	}

	private const int borderRarityChar = 40;

	private const int borderRarityAccs = 40;

	private const int borderRaritySkill = 40;

	public CompositionRareConfirmPopup.ToEndCallback toEndCallback;

	[SerializeField]
	private GameObject mask;

	[SerializeField]
	private UILabel TitleLabel;

	[SerializeField]
	private UIScrollView attentionScrollView;

	[SerializeField]
	private UILabel AttentionLabel;

	[SerializeField]
	private UIGrid iconGrid;

	[SerializeField]
	private GameObject yesBtn;

	[SerializeField]
	private GameObject yesBtnClickGuard;

	[SerializeField]
	private GameObject rareCheckButton;

	[SerializeField]
	private GameObject userCheckMark;

	[SerializeField]
	private GameObject charBase;

	[SerializeField]
	private GameObject accsBase;

	private bool isChar;

	private bool isBook;

	private bool rareCheckFlg;

	private bool awakeCheckFlg;

	private int sameGroupAbilitiesCount;

	private int notEvolutionCount;

	private bool isAwakeMaterialOnly;

	private bool _attentionCheck;

	private bool _userCheck;

	private Composition.AWAKE awakeMode;

	public delegate void ToEndCallback();
}
