/*
 * Shows the book sort page. Show takes the caller's Result, or a default with rare and descending,
 * labels the BOO_KTYPE sort toggles, sets the sort, order and skill/ability toggles from it, then
 * repositions the table. Sort and order clicks edit the Result directly. GetResult rebuilds the
 * skill and ability bits from the two toggles and forces the book mode, and OnClickOk sends that
 * Result to onClickSortMenu.
 */
using System.Collections.Generic;
using UnityEngine;

public class SortMenuBookView : MonoBehaviour
{
	public delegate void onClickSortMenuDelegate(SortMenu.Result result = null);

	public onClickSortMenuDelegate onClickSortMenu;

	#region Variables
	// ボタンテーブル
	[SerializeField]
	private UITable sortToggleTable;

	// スキル
	[SerializeField]
	private UIToggle skillTarget;

	// アビリティ
	[SerializeField]
	private UIToggle abilityTarget;
		
	private SortMenu.Result result;

	[SerializeField]
	private List<UIToggle> sortToggles = new List<UIToggle>();

	// ソートの種類
	[SerializeField]
	private List<UIToggle> orderToggles = new List<UIToggle>();

	#endregion

	public void Show(SortMenu.Result initStatus)
	{
		this.result = (initStatus != null) ? initStatus : new SortMenu.Result(SortMenu.MODE.BOOK) {
			bookType = SortMenu.BOO_KTYPE.RARE,
			orderType = SortMenu.ORDER_TYPE.DESC
		};
		foreach(UIToggle toggle in sortToggles)
		{
			SortMenu.BOO_KTYPE type =  toggle.gameObject.GetComponent<SortMenuBookButtonType>().type;
			foreach(UILabel label in toggle.GetComponentsInChildren<UILabel>())
				label.text = type.ToText();
			
			// When bookType is NONE, the sort toggles keep their current state. Otherwise each
			// active toggle is switched on only if it holds the current key.
			if(result.bookType != SortMenu.BOO_KTYPE.NONE && toggle.gameObject.activeSelf)
				toggle.value = (result.bookType == type);
		}

		// ソートの種類
		foreach(UIToggle toggle in orderToggles)
		{
			if(toggle.gameObject.GetComponent<SortMenuOrderButtonType>().type == result.orderType)
			{
				toggle.value = true;
				break;
			}
		}

		// Each toggle shows its own bit, e.g. a filter of 3 turns both on and 0 turns both off.
		skillTarget.value = ((result.bookfilter & SortMenu.BOOKTYPE.SKILL) != 0);
		abilityTarget.value = ((result.bookfilter & SortMenu.BOOKTYPE.ABILITY) != 0);

		sortToggleTable.Reposition();

		this.gameObject.SetActive(true);
	}

	/// <summary>
	/// 非表示
	/// </summary>
	public void Hide()
	{
		this.gameObject.SetActive(false);
	}

	// スキルの条件を取得
	public SortMenu.Result GetResult()
	{
		if(result != null)
		{
			result.attrFilterList.Clear();
			result.filterList.Clear();
			// The mode is forced to BOOK, so getSortString takes the book branch whatever mode the
			// Result came in with.
			result.mode = SortMenu.MODE.BOOK;
			// Starting from NONE drops old bits. For example, only skill ticked gives 1, and both
			// ticked give 3.
			result.bookfilter = SortMenu.BOOKTYPE.NONE;
			
			result.bookfilter |= skillTarget.value ? SortMenu.BOOKTYPE.SKILL : SortMenu.BOOKTYPE.NONE;
			result.bookfilter |= abilityTarget.value ? SortMenu.BOOKTYPE.ABILITY : SortMenu.BOOKTYPE.NONE;
		}
		
		return result;
	}

	#region Callbacks

	/// <summary>
	/// ソート種別の設定
	/// </summary>
	public void OnClickSortMenu(GameObject obj)
	{
		result.bookType = obj.GetComponent<SortMenuBookButtonType>().type;
	}

	/// <summary>
	/// OKボタン押下時のイベント
	/// </summary>
	public void OnClickOk()
	{	
		if(onClickSortMenu != null)
		{
			onClickSortMenu(GetResult());
		}
	}

	/// <summary>
	/// ソート選択時のイベント
	/// </summary>
	public void OnClickSortOrder(GameObject obj)
	{
		result.orderType = obj.GetComponent<SortMenuOrderButtonType>().type;
	}

	#endregion
}
