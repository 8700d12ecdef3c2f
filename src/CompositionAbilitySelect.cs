/*
 * Runs a picker where the player fills a fixed row of slots with abilities or skills drawn from a
 * scrollable list of candidates. Show picks the ability or skill data of the execute object, sorts
 * the candidates with CreateList, wires the slot and row callbacks, and may schedule PresetSkill
 * to fill free slots with high-rarity entries. Choosing a row (SetSkill) or clicking a filled slot
 * (OnPressButton) edits selectItems, then UpdateCheckState and UpdateSelectItem redraw the rows
 * and slots. OnPressExec marks that type as chosen and raises onSelected, and MoveSkillList lets
 * Update move the slider and call back once it reaches 1.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class CompositionAbilitySelect : MonoBehaviour
{
	public delegate void OnFinishedMove();
	public delegate void OnSelectItem();
	public delegate void OnSelectedCallback();

	public OnSelectedCallback onSelected;

	[SerializeField]
	private UIScrollView scrollView;
	[SerializeField]
	private UISlider slider;
	[SerializeField]
	private GameObject itemPrefab;
	[SerializeField]
	private UISprite titleSprite;
	[SerializeField]
	private UILabel messageLabel;

	// 選択した合成素材
	[SerializeField]
	private List<CompositionResultSkillItem> items = new List<CompositionResultSkillItem> ();

	[SerializeField]
	private Commons.LongTap execButton;

	[SerializeField]
	private GameObject maskPanel;

	private List<CompositionData.CompositionExecute.Skill_and_New> itemData;
	private int maxSlots;
	private CompositionData.CompositionExecute exeData;
	private Composition.TYPE selectType;
	/// <summary>
	/// Holds the same list object as exeData.selectedAbilities or exeData.selectedSkills, so every
	/// Add and Remove here changes the execute data directly.
	/// </summary>
	private List<CompositionData.CompositionExecute.Skill_and_New> selectItems;

	private OnFinishedMove onFinished;

	public OnSelectItem onSelectItem;

	void Awake ()
	{
		scrollView.GetComponent<UIScrollContent> ().SaveCurrentPosition ();
	}

	public void Show (Composition.TYPE t, CompositionData.CompositionExecute ed)
	{
		gameObject.SetActive (true);

		// Stops any slot animation still running from an earlier showing before the data is
		// swapped.
		StopAll ();

		exeData = ed;
		selectType = t;

		if (selectType == Composition.TYPE.ABILITY) {
			titleSprite.spriteName = "text_getability";
			messageLabel.text = Localization.Get ("CMPS_SELECT_ABILITY");
			itemData = CreateList (exeData.abilities);
			maxSlots = exeData.ability_slot_num;
			selectItems = exeData.selectedAbilities;

			// Clearing the flag marks the choice for this type as unconfirmed until OnPressExec
			// sets it again.
			exeData.abilitySelected = false;
		} else {
			titleSprite.spriteName = "text_successionskill";
			messageLabel.text = Localization.Get ("CMPS_SELECT_SKILL");
			itemData = CreateList (exeData.skills);
			maxSlots = exeData.skill_slot_num;
			selectItems = exeData.selectedSkills;

			exeData.skillSelected = false;
		}

		// initSelect is one flag for both types, so the default selection is built only on the
		// first Show for this execute data; after that every candidate with a nonzero index is
		// checked, index 0 is left unchecked, and later Shows keep the player's edits.
		if (!exeData.initSelect) {
			// 自動選択
			exeData.CreateInitialSelect ();

			foreach (CompositionData.CompositionExecute.Skill_and_New item in itemData) {
				item.check = item.index == 0 ? false : true;
			}

			exeData.initSelect = true;
		}

		titleSprite.MakePixelPerfect ();

		// 合成素材スロット
		for (int i = 0; i < items.Count; i++) {
			items [i].type = selectType;
			// Slots at or past maxSlots are locked; with maxSlots 3 and five slots, slots 3 and 4
			// lock.
			items [i].isLock = i >= maxSlots;
			items [i].onClick = OnPressButton;
			items [i].onAnimFinish = OnAnimFinished;
		}
		UpdateSelectItem ();

		// 素材リスト
		UIScrollContent scrollContent = scrollView.GetComponent<UIScrollContent> ();
		scrollContent.ResetAll ();
		scrollContent.onInitializeItem = OnInitializeItem;
		scrollContent.minIndex = 0;
		// An empty list still gets maxIndex 0 rather than -1.
		scrollContent.maxIndex = itemData.Count > 0 ? itemData.Count - 1 : 0;

		// At most ten row objects are created here, and further entries are bound to rows through
		// the onInitializeItem callback registered above.
		int count = System.Math.Min (itemData.Count, 10);
		for (int i = 0; i < count; i++)
		{
			GameObject obj = NGUITools.AddChild (scrollView.gameObject, itemPrefab);
			CompositionSkillSelectItem item = obj.GetComponent<CompositionSkillSelectItem> ();
			item.type = selectType;
			item.onClick = OnPressItem;

			OnInitializeItem (obj, 0, i);
		}
		scrollContent.SortBasedOnScrollMovement ();
		scrollView.ResetPosition ();
		slider.value = 0.0f;

		// 未選択の高レアリティがあれば自動選択
		bool hasSSR = false;
		// Looks for an unchecked candidate of rarity 40 or more while a slot is free; the
		// slot-count test does not change inside the loop, so a full selection leaves hasSSR
		// false.
		foreach ( CompositionData.CompositionExecute.Skill_and_New item in itemData ) {
			if ( selectItems.Count >= maxSlots || item.check ) {
				continue;
			}
			if (item.master.rare >= 40 ) {
				hasSSR = true;
				break;
			}
		}
		if (hasSSR) {
			// PresetSkill runs half a second later, and the mask panel stays up until PresetSkill
			// turns it off.
			Invoke ("PresetSkill", 0.5f);
			maskPanel.gameObject.SetActive (true);
		} else {
			maskPanel.gameObject.SetActive (false);
		}
	}

	// スキルのソート
	private List<CompositionData.CompositionExecute.Skill_and_New> CreateList (List<CompositionData.CompositionExecute.Skill_and_New> org)
	{
		// Builds the display order as groups appended in turn: entries with index above 0 by
		// ascending index, then type 4, type 2 and type 3 entries each sorted by rarity and then
		// master id, both descending, and last every entry not yet placed, in the same rarity
		// order. An entry with index 2 therefore comes ahead of every rarity-sorted group.
		List<CompositionData.CompositionExecute.Skill_and_New> set = new List<CompositionData.CompositionExecute.Skill_and_New> ();

		List<CompositionData.CompositionExecute.Skill_and_New> temp = new List<CompositionData.CompositionExecute.Skill_and_New> ();

		foreach (CompositionData.CompositionExecute.Skill_and_New item in org) {
			if (item.index > 0) {
				temp.Add (item);
			}
		}
		set.AddRange (temp.OrderBy (a => a.index));

		temp.Clear ();
		foreach (CompositionData.CompositionExecute.Skill_and_New item in org) {
			if (item.type == 4) {
				temp.Add (item);
			}
		}
		set.AddRange (temp.OrderByDescending (a => a.master.rare).ThenByDescending (a => a.master.id));

		temp.Clear ();
		foreach (CompositionData.CompositionExecute.Skill_and_New item in org) {
			if (item.type == 2) {
				temp.Add (item);
			}
		}
		set.AddRange (temp.OrderByDescending (a => a.master.rare).ThenByDescending (a => a.master.id));

		temp.Clear ();
		foreach (CompositionData.CompositionExecute.Skill_and_New item in org) {
			if (item.type == 3) {
				temp.Add (item);
			}
		}
		set.AddRange (temp.OrderByDescending (a => a.master.rare).ThenByDescending (a => a.master.id));

		temp.Clear ();
		foreach (CompositionData.CompositionExecute.Skill_and_New item in org) {
			// Contains skips whatever an earlier group already placed, so only leftover entries
			// join this last group.
			if (!set.Contains (item)) {
				temp.Add (item);
			}
		}
		set.AddRange (temp.OrderByDescending (a => a.master.rare).ThenByDescending (a => a.master.id));

		return set;
	}

	/// <summary>
	/// プリセット.
	/// </summary>
	private void PresetSkill ()
	{
		// Collects unchecked candidates while a slot is free, then adds those with rarity 40 or
		// more in list order until selectItems reaches maxSlots; lower-rarity entries are
		// collected but skipped in the second loop.
		List<CompositionData.CompositionExecute.Skill_and_New> unselected = new List<CompositionData.CompositionExecute.Skill_and_New> ();

		foreach (CompositionData.CompositionExecute.Skill_and_New item in itemData) {
			if (selectItems.Count >= maxSlots || item.check) {
				continue;
			}
			unselected.Add (item);
		}

		if (unselected.Count > 0) {
			StopAll();

			foreach (CompositionData.CompositionExecute.Skill_and_New item in unselected) {
				if (selectItems.Count >= maxSlots || item.check || item.master.rare < 40) {
					continue;
				}
				item.check = !item.check;
				item.anim = true;
				selectItems.Add (item);
			}

			UpdateCheckState ();
			UpdateSelectItem ();
		}
		// The mask closes whether or not anything was added.
		maskPanel.gameObject.SetActive (false);
	}

	private void OnAnimFinished (CompositionResultSkillItem item)
	{
	}

	private void StopAll ()
	{
		foreach (CompositionResultSkillItem item in items) {
			item.Stop ();
		}
	}

	private void UpdateSelectItem ()
	{
		// Slot i shows the i-th selected entry and the remaining slots get null, so removing an
		// entry shifts the later ones one slot left.
		for (int index = 0; index < items.Count; index++) {
			if (index < selectItems.Count) {
				items [index].data = selectItems [index];
			} else {
				items [index].data = null;
			}
		}
	}

	private void OnPressButton (CompositionResultSkillItem item)
	{
		// Unchecking before Remove lets UpdateCheckState redraw the matching list row as
		// selectable again.
		item.data.check = false;
		selectItems.Remove (item.data);

		UpdateCheckState ();

		UpdateSelectItem ();
	}

	private void OnPressItem (CompositionSkillSelectItem item)
	{
		SetSkill (item.data);
	}

	private void SetSkill(CompositionData.CompositionExecute.Skill_and_New data)
	{
		// Already-checked entries and a full selection are ignored, so no entry is added twice.
		if (data.check || selectItems.Count >= maxSlots) {
			return;
		}

		StopAll();

		// The guard above means check is false here, so the toggle sets it to true.
		data.check = !data.check;
		data.anim = true;

		selectItems.Add (data);

		UpdateCheckState();

		UpdateSelectItem();

		if (onSelectItem != null) {
			onSelectItem();
		}
	}

	private void UpdateCheckState ()
	{
		Transform parent = scrollView.transform;
		int childCount = parent.childCount;
		// Copies each row's data check flag onto the row's own check display; children without the
		// row component are skipped.
		for (int index = 0; index < childCount; index++) {
			CompositionSkillSelectItem component = parent.GetChild (index).GetComponent<CompositionSkillSelectItem> ();
			if (component != null) {
				component.check = component.data.check;
			}
		}
	}

	// スクロールアイテム初期化 
	public void OnInitializeItem (GameObject obj, int wrapIndex, int realIndex)
	{
		var item = obj.GetComponent<CompositionSkillSelectItem>();

		// realIndex indexes itemData directly, so it must lie within the minIndex and maxIndex set
		// in Show.
		item.data = itemData [realIndex];

		// 最後の項目は線を非表示にする
		item.enableLine = (itemData.Count - 1 == realIndex) ? false : true;
	}

	void Update ()
	{
		if (onFinished != null) {
			// While a callback is pending, the slider gains 0.05 each frame, so it goes from 0 to
			// 1 in about twenty frames.
			slider.value += 0.05f;

			if (1f <= slider.value) {
				slider.value = 1f;
				// The field is cleared before the call, so the callback can start another move
				// through MoveSkillList without that move being wiped.
				OnFinishedMove old = onFinished;
				onFinished = null;
				old ();
			}
		}
	}

	public GameObject GetSelectSkill ()
	{
		// Moves the slider to its end, then returns the last child row in transform order whose
		// entry is unchecked, or null when there are no such rows.
		slider.value = 1;
		var parent = scrollView.transform;
		GameObject target = null;
		int childCount = parent.childCount;
		for (int index = 0; index < childCount; index++) {
			CompositionSkillSelectItem component = parent.GetChild (index).GetComponent<CompositionSkillSelectItem> ();
			if (component != null && !component.data.check) {
				target = component.gameObject;
			}
		}

		return target;
	}

	public void OnPressExec ()
	{
		// Marks the current type as confirmed, reversing the reset made in Show.
		if (selectType == Composition.TYPE.ABILITY) {
			exeData.abilitySelected = true;
		} else {
			exeData.skillSelected = true;
		}

		if (onSelected != null) {
			onSelected ();
		}
	}

	public void Hide ()
	{
		gameObject.SetActive (false);
	}

	public void Back ()
	{
		// Reactivates without rebuilding, so the list and selection from the last Show remain.
		gameObject.SetActive (true);
		scrollView.ResetPosition ();
	}

	public void MoveSkillList (OnFinishedMove callback)
	{
		// Only stores the callback; the slider moves in Update.
		onFinished = callback;
	}

	public GameObject GetOKButton ()
	{
		return execButton.gameObject;
	}
}
