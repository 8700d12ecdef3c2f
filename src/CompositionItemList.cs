/*
 * Shows a scrolling popup of either skills or skill books for a composition type, reusing a fixed
 * pool of at most ten row objects. ShowSkill or ShowBook records which kind is shown, sets colours
 * and title, and copies the items into this component's own list. Skills are laid out at once
 * through OnLoadAsset; books first queue their icon assets on the loader and start loading, and
 * rows are built only when OnLoadAsset runs. UIScrollContent then calls back OnInitializeSkillItem
 * or OnInitializeBookItem with a real index to refill recycled rows, and a press on the popup
 * hides it and resets the scroll content.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class CompositionItemList : MonoBehaviour
{
	enum TYPE {
		SKILL,
		BOOK,
	}

	[SerializeField]
	private AssetBundleLoader loader;

	[SerializeField]
	private UIScrollView scrollView;

	[SerializeField]
	private UISlider slider;

	[SerializeField]
	private GameObject skillPrefab;

	[SerializeField]
	private GameObject bookPrefab;

	[SerializeField]
	private UISprite bgSprite;

	[SerializeField]
	private UILabel titleLabel;

	/// <summary>
	/// Created on the first ShowBook and kept for later calls; each book row receives it before its
	/// data is set.
	/// </summary>
	private CharacterIconAsset charAsset;

	/// <summary>
	/// Chooses the row prefab and the callback in OnLoadAsset, so it must be set before OnLoadAsset
	/// runs.
	/// </summary>
	private TYPE contentType;
	private List<MasterData.Skill> skillItemData = new List<MasterData.Skill>();
	private List<CompositionData.SkillBookInfo> bookItemData = new List<CompositionData.SkillBookInfo>();

	/// <summary>
	/// Carried from Show* to each row as it is created; rows made earlier keep their old colour.
	/// </summary>
	private Color lineColor = Color.white;
	private static Color SkillColor1 = (Color)(new Color32(10, 255, 85, 255));
	private static Color SkillColor2 = (Color)(new Color32(14, 144, 0, 255));

	private static Color AbilityColor1 = (Color)(new Color32(224, 14, 176, 255));
	private static Color AbilityColor2 = (Color)(new Color32(151, 0, 110, 255));

	private void Awake() {
		// Records the scroll position once so later ResetAll calls have a position to return to.
		scrollView.GetComponent<UIScrollContent>().SaveCurrentPosition();
	}

	public void ShowSkill(Composition.TYPE type, List<MasterData.Skill> skills, string prefix) {
		contentType = TYPE.SKILL;

		if (type == Composition.TYPE.ABILITY) {
			lineColor = AbilityColor1;
			bgSprite.color = AbilityColor2;
			titleLabel.text = prefix + Localization.Get("CMN_ABILITY");
		}
		else {
			lineColor = SkillColor1;
			bgSprite.color = SkillColor2;
			titleLabel.text = prefix + Localization.Get("CMN_SKILL");
		}

		// The caller's list is copied, so later changes to it do not reach the rows; a null list
		// throws here.
		skillItemData.Clear();

		foreach (MasterData.Skill skill in skills) {
			skillItemData.Add(skill);
		}
		OnLoadAsset();
	}

	public void ShowBook(Composition.TYPE type, List<CompositionData.SkillBookInfo> books) {
		contentType = TYPE.BOOK;

		if (type == Composition.TYPE.ABILITY) {
			lineColor = AbilityColor1;
			bgSprite.color = AbilityColor2;
			titleLabel.text = Localization.Get("CMN_ABILITY_BOOK");
		}
		else {
			lineColor = SkillColor1;
			bgSprite.color = SkillColor2;
			titleLabel.text = Localization.Get("CMN_SKILL_BOOK");
		}

		if (charAsset == null) {
			charAsset = new CharacterIconAsset(loader);
		}
		// Clearing before queuing means only this call's book icons are loaded.
		loader.Clear();

		bookItemData.Clear();

		foreach (CompositionData.SkillBookInfo book in books) {
			// Books without master data are dropped, so indexes in bookItemData count only
			// displayable books.
			if (book.master != null) {
				book.iconData = new CharacterIconBase.Data() {
					mid	= book.mid,
					cid = book.cid,
					attr = book.master.attr,
					rare = book.master.rare,
				};
				charAsset.AddLoadMasterId(book.mid);

				bookItemData.Add(book);
			}
		}

		loader.Load();
	}

	public void OnLoadAsset()
	{
		gameObject.SetActive(true);

		var scrollContent = scrollView.GetComponent<UIScrollContent>();
		scrollContent.ResetAll();

		if (contentType == TYPE.BOOK) {
			scrollContent.onInitializeItem = this.OnInitializeBookItem;
			scrollContent.minIndex = 0;
			// With 25 books maxIndex is 24 and an empty list still gives 0; no rows exist then,
			// since the loop below runs zero times.
			scrollContent.maxIndex = (bookItemData.Count > 0) ? (bookItemData.Count-1) : 0;

			// Only the first ten rows are created; the scroll content reuses them and calls
			// OnInitializeBookItem for indexes beyond ten.
			for (int i = 0; i < Math.Min(bookItemData.Count, 10); ++i) {

				var item = NGUITools.AddChild(scrollView.gameObject, bookPrefab);
				var script = item.GetComponent<CompositionItemBook>();
				// The asset must be set before OnInitializeBookItem assigns data, since the row's
				// setter uses it for the icon.
				script.asset = charAsset;
				script.lineColor = lineColor;
				OnInitializeBookItem(item, 0, i);
			}
		} else {
			scrollContent.onInitializeItem = this.OnInitializeSkillItem;
			scrollContent.minIndex = 0;
			scrollContent.maxIndex = (skillItemData.Count > 0) ? (skillItemData.Count-1) : 0;

			for (int i = 0; i < Math.Min(skillItemData.Count, 10); ++i) {
				var item = NGUITools.AddChild(scrollView.gameObject, skillPrefab);
				var script = item.GetComponent<CompositionItemSkill>();
				script.lineColor = lineColor;
				OnInitializeSkillItem(item, 0, i);
			}
		}

		scrollContent.SortBasedOnScrollMovement();
		scrollView.ResetPosition();
		slider.value = 0;
	}

	/// <summary>
	/// wrapIndex is ignored; realIndex picks the item and must lie within minIndex and maxIndex.
	/// </summary>
	public void OnInitializeSkillItem(GameObject obj, int wrapIndex, int realIndex) {
		obj.GetComponent<CompositionItemSkill>().data = skillItemData[realIndex];
	}

	public void OnInitializeBookItem(GameObject obj, int wrapIndex, int realIndex) {
		obj.GetComponent<CompositionItemBook>().data = bookItemData[realIndex];
	}

	public void Hide() {
		gameObject.SetActive(false);
		var scrollContent = scrollView.GetComponent<UIScrollContent>();
		scrollContent.ResetAll();
	}

	/// <summary>
	/// Any press on the popup closes it; the release is ignored.
	/// </summary>
	private void OnPress(bool isDown) {
		if (isDown) {
			Hide();
		}

	}
}
