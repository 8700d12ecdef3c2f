/*
 * Lists the owned titles in a recycled scroll view. Show stores the parent, the fixed type mask
 * and the preference key, loads saved sort settings, then builds the list. Init filters the
 * parent's sorted titles into contents and creates up to 16 item objects bound by index. The sort
 * popup's ok result saves the new settings and rebuilds, and a title data update rebuilds the same
 * way.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class PopupTitleList : TitlePopup {
	[SerializeField] protected UILabel titleLabel;
	[SerializeField] protected UIScrollView scrollView;
	[SerializeField] protected GameObject itemPrefab;
	[SerializeField] UISlider slider;
	[SerializeField] protected UILabel itemCount;
	[SerializeField] protected UILabel filterLabel;
	[SerializeField] protected PopupTitleDetail titleDetail;
	[SerializeField] protected PopupTitleShop titleShop;
	[SerializeField] protected PopupTitleConfirm titleConfirm;
	[SerializeField] protected PopupTitleSort titleSort;

	protected CharacterTitle parent;
	protected UIPopup.Callback callback;
	protected List<CharacterTitle.UserTitle> contents = new List<CharacterTitle.UserTitle>();
	/// <summary>
	/// Set once per Show; it is ANDed with the player's filterParam, so a title must match both.
	/// </summary>
	protected TitleData.TYPE filterMask;

	protected string prefKey = string.Empty;
	/// <summary>
	/// Returns the key given to Show, so that this list reads and saves its own sort settings
	/// through the inherited prefix.
	/// </summary>
	public override string prefix {
		get {
			return prefKey;
		}
	}

	public void Show(CharacterTitle _parent, UIPopup.Callback _callback,
	                          TitleData.TYPE _mask, string _key)
	{
		parent = _parent;
		callback = _callback;
		filterMask = _mask;
		prefKey = _key;

		LoadSortParam();
		Init();

		Show(callback);
	}

	public override void OnTitleDataUpdate() {
		Init();
	}

	// 一覧表示
	protected virtual void CreateList()
	{
		List<CharacterTitle.UserTitle> list = parent.GetUserTitle(sortParam, sortDir);
		contents.Clear();
		int count = 0;
		foreach(CharacterTitle.UserTitle uTitle in list)
		{
			// Titles with a count of zero or less are skipped and not counted.
			if (uTitle.count <= 0) {
				continue;
			}

			// Listed when the type shares a bit with both filters; for example type 0b0110, filter
			// 0b0010 and mask 0b0011 give 0b0010, so it is listed.
			if((uTitle.title.type & (int)filterParam & (int)filterMask) != 0){
				contents.Add(uTitle);
			}
			// Counted even when filtered out, so the label shows every owned title and not only
			// the listed ones.
			count++;
		}
		itemCount.text = Localization.Format("ITEM_HAVE_FORMAT", count);
	}


	protected static Color diableColor = new Color32(153,149,102,255);	 // 無所持タイトル

	protected void Init()
	{
		gameObject.SetActive(true);
		CreateList();

		filterLabel.text = GetFilterString(filterParam & filterMask);

		UIScrollContent scrollContent = scrollView.GetComponent<UIScrollContent>();
		scrollContent.ResetAll();
		scrollView.restrictWithinPanel = true;
		
		scrollContent.onInitializeItem = OnInitializeItem;
		scrollContent.minIndex = 0;
		// For an empty list maxIndex becomes -1 and no items are created.
		scrollContent.maxIndex = contents.Count - 1;
		// At most 16 item objects are created; the scroll content binds further rows through the
		// onInitializeItem callback set above.
		int num = Math.Min(contents.Count, 16);
		for(int i = 0; i < num; ++i)
		{
			GameObject obj = NGUITools.AddChild(scrollView.gameObject, itemPrefab);
			obj.GetComponent<TitleItem1>().onItemTap = OnItemTap;

			OnInitializeItem(obj, 0, i);
		}
		scrollContent.SortBasedOnScrollMovement();
		scrollView.ResetPosition();
		slider.value = 0;
	}
	
	protected virtual void OnInitializeItem(GameObject obj, int wrapIdx, int realIdx)
	{
		obj.GetComponent<TitleItem1>().data = contents[realIdx];
	}
	
	protected virtual void OnItemTap(TitleItem1 item)
	{
		titleDetail.Show(parent, null, item.data);
	}

	public void OnPressSort() {
		titleSort.Show(parent, new UIPopup.Callback(OnSortCallback), sortDir, sortParam, filterParam, filterMask);
	}

	private void OnSortCallback(object obj) {
		// Only an ok result copies and saves the sort popup's choices and rebuilds; filterMask
		// keeps the value given to Show.
		if(obj.ToString() == "ok"){
			sortDir = titleSort.sortDir;
			sortParam = titleSort.sortParam;
			filterParam = titleSort.filterParam;
			SaveSortParam();

			Init();
		}
	}
}
