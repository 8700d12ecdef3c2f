/*
 * Confirmation screen for awakening a character or an accessory. Show picks a branch by cmpMode
 * and fills the base icon, name, level, a grid of material icons, the held gran and the cost. The
 * execute button is enabled only when the price fits the held gran. It then builds itemData, a
 * list of localized lines, and drives a UIScrollContent list from it through OnInitializeItem.
 * OnClickExec passes control on by calling OnFinish.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class CompositionAwakeConfirm : CompositionContents
{
	public CharacterIconBase baseCharaItem;
	public AccessoryIconBase baseAccsItem;
	public GameObject charaPrefab;
	public GameObject accsPrefab;
	public GameObject textPrefab;
	public UIGrid iconGrid;
	public UIScrollView scrollView;
	public UISlider slider;
	public UILabel basename;
	public UILabel baselevel;
	public UILabel need_gran;
	public UILabel granNum;
	public Commons.LongTap execButton;

	private List<string> itemData = new List<string>();

	/// <summary>
	/// The scroll position is saved once at Awake, before any Show calls ResetAll on the content.
	/// </summary>
	private void Awake()
	{
		this.scrollView.GetComponent<UIScrollContent>().SaveCurrentPosition();
	}

	public override void Init(Composition comp)
	{
		base.Init(comp);
	}
	public override void Show(AssetBundleLoader loader, OnFinishCallback callback)
	{
		base.Show(loader, callback);

		// アイコン表示
		NGUITools.DestroyChildren(this.iconGrid.transform);
		// Cleared, like the grid above it, so a repeated Show doesn't pile up old lines.
		this.itemData.Clear();

		CompositionData.AwakeInfo awake = null;
		if (this.cmpMode == Composition.MODE.ACCESSORY)
		{
			this.baseCharaItem.gameObject.SetActive(false);
			this.baseAccsItem.gameObject.SetActive(true);
			this.baseAccsItem.Init(accsConfirmData.baseAccs, accsAsset);

			foreach (var card in accsConfirmData.accessories)
			{
				var icon = NGUITools.AddChild(this.iconGrid.gameObject, this.accsPrefab).GetComponent<AccessoryIcon>();
				icon.enableCollider = false;

				AccessoryIcon.Data data = new AccessoryIcon.Data(card);
				data.flock = 0;
				data.select = 0;
				data.disable = false;
				icon.Init(data, accsAsset);

				// Shows level over cap, e.g. "LV.10/50".
				icon.label.text = string.Format("LV.{0}/{1}", card.level, card.maxlevel);
			}

			this.baselevel.text = string.Format("LV.{0}/{1}", accsConfirmData.baseAccs.level, accsConfirmData.baseAccs.maxlevel);
			awake = this.accsConfirmData.awakeInfo;

			MasterData.Equipment accsMaster = MonoSingleton<DataManager>.instance.GetEquipment(accsConfirmData.baseAccs.mid);
			// The name falls back to empty when no master entry exists for the mid.
			this.basename.text = accsMaster != null ? accsMaster.name : string.Empty;

			this.granNum.text = this.accsConfirmData.gran.ToString("#,0");
			// Equal amounts still enable the button, e.g. price 5000 with gran 5000, while gran
			// 4999 disables it.
			this.execButton.isEnabled = awake.price <= this.accsConfirmData.gran;

			// The cap change from the current maxlevel to awake.maxlevel is always the first line.
			itemData.Add(Localization.Format("CMPS_LV_LIMIT_FORMAT", accsConfirmData.baseAccs.maxlevel, awake.maxlevel));
		}
		else
		{
			this.baseCharaItem.gameObject.SetActive(true);
			this.baseAccsItem.gameObject.SetActive(false);
			this.baseCharaItem.Init(this.confirmData.baseChara, charaAsset);

			foreach (var card in this.confirmData.materials)
			{
				var icon = NGUITools.AddChild(this.iconGrid.gameObject, this.charaPrefab).GetComponent<CharacterIcon>();
				icon.enbableCollider = false;

				CharacterIcon.Data data = new CharacterIcon.Data(card);
				data.flock = 0;
				data.select = 0;
				data.disable = false;
				icon.Init(data, charaAsset);

				icon.label.text = string.Format("LV.{0}/{1}", card.level, card.maxlevel);
			}

			this.baselevel.text = string.Format("LV.{0}/{1}", confirmData.baseChara.level, confirmData.baseChara.maxlevel);
			awake = this.confirmData.awakeInfo;

			MasterData.Character charaMaster = MonoSingleton<DataManager>.instance.GetCharacter(confirmData.baseChara.mid);
			this.basename.text = charaMaster != null ? charaMaster.name : string.Empty;

			this.granNum.text = this.confirmData.gran.ToString("#,0");
			this.execButton.isEnabled = awake.price <= this.confirmData.gran;

			itemData.Add(Localization.Format("CMPS_LV_LIMIT_FORMAT", confirmData.baseChara.maxlevel, awake.maxlevel));
		}

		// The cost line is shared by both branches, because awake was set in whichever one ran.
		this.need_gran.text = awake.price.ToString("#,0");
		foreach (CompositionData.EvoAbility evoAbility in awake.evo_abilities)
		{
			// An evolution is listed only when both its before and after entries are present.
			if (evoAbility.m_before != null && evoAbility.m_after != null)
				itemData.Add(Localization.Format("CMN_FROM_ARROW_TO_FORMAT", evoAbility.m_before.name, evoAbility.m_after.name));
		}
		foreach (CompositionData.SkillBookInfo skill in awake.skill_books)
		{
			// Skill and ability book lines are skipped when their master is null.
			if(skill.master != null)
				itemData.Add(Localization.Format("CMPS_GET_SKILL_FORMAT", skill.name));
		}
		foreach (CompositionData.SkillBookInfo ability in awake.ability_books)
		{
			if(ability.master!= null)
				itemData.Add(Localization.Format("CMPS_GET_ABILITY_FORMAT", ability.name));
		}

		//スクロールリストの位置リセット
		this.iconGrid.Reposition();
		UIScrollContent scrollContent = this.scrollView.GetComponent<UIScrollContent>();
		scrollContent.ResetAll();
		scrollContent.onInitializeItem = OnInitializeItem;
		scrollContent.minIndex = 0;
		// itemData always holds at least the cap line, so maxIndex is its last index.
		scrollContent.maxIndex = itemData.Count > 0 ? itemData.Count - 1 : 0;

		// At most eight label objects are made, e.g. 12 lines give labels for realIndex 0 to 7.
		// Later indices are filled through onInitializeItem.
		int labelNum = Math.Min(itemData.Count, 8);
		for (int i = 0; i < labelNum; i++)
		{
			GameObject itemObj = NGUITools.AddChild(this.scrollView.gameObject, this.textPrefab);
			// wrapIndex is passed as 0 because OnInitializeItem reads only realIndex.
			OnInitializeItem(itemObj, 0, i);
		}
		scrollContent.SortBasedOnScrollMovement();
		this.scrollView.ResetPosition();

		this.slider.value = 0;
		this.UpdateCompStatus();
	}
	public void OnInitializeItem(GameObject obj, int wrapIndex, int realIndex)
	{
		CompositionAwakeItem item = obj.GetComponent<CompositionAwakeItem>();
		item.text = itemData[realIndex];
		// Only the last line hides its separator, e.g. with 3 lines realIndex 2 shows none.
		item.enableLine = !(itemData.Count - 1 == realIndex);
	}
	/// <summary>
	/// Sums matrexp over the selected entries in compData.accessories and picks the entry whose eid
	/// matches the base accessory icon.
	/// </summary>
	private void UpdateCompStatus()
	{
		int num = 0;
		CompositionData.Accessory accsCard = null;
		foreach (CompositionData.Accessory compCard in this.compData.accessories)
		{
			if (compCard.select > 0)
				num += compCard.matrexp;
			if (this.baseAccsItem.data.eid == compCard.eid)
				accsCard = compCard;
		}
	}
	/// <summary>
	/// The execute button only ends this screen, and the next step is left to whatever OnFinish
	/// hands control to.
	/// </summary>
	public void OnClickExec()
	{
		OnFinish();
	}
}
