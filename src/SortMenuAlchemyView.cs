/*
 * Shows the alchemy sort page, which sorts by the same BOO_KTYPE keys as the book view and filters
 * on normal and event entries. Show takes the caller's Result, or a default with rare and
 * descending, labels the sort toggles, sets the sort, order and filter toggles from it, then
 * repositions the table. Sort and order clicks edit the Result directly. GetResult rebuilds the
 * filter bits from the two toggles, and OnClickOk sends its output to onClickSortMenu.
 */
using System.Collections.Generic;
using UnityEngine;

public class SortMenuAlchemyView : MonoBehaviour
{
	public delegate void onClickSortMenuDelegate(SortMenu.Result result = null);

	public onClickSortMenuDelegate onClickSortMenu;

	#region Variables
	// ボタンテーブル
	[SerializeField]
	private UITable sortToggleTable;

	[SerializeField]
	private UIToggle normalTarget;

	[SerializeField]
	private UIToggle eventTarget;

	private SortMenu.Result result;
		

	[SerializeField]
	private List<UIToggle> sortToggles = new List<UIToggle>();

	// ソートの種類
	[SerializeField]
	private List<UIToggle> orderToggles = new List<UIToggle>();

	#endregion

	public void Show(SortMenu.Result initStatus)
	{
		this.result = (initStatus != null) ? initStatus : new SortMenu.Result(SortMenu.MODE.ALCHEMY) {
			bookType = SortMenu.BOO_KTYPE.RARE,
			orderType = SortMenu.ORDER_TYPE.DESC
		};

		foreach(UIToggle toggle in sortToggles)
		{
			SortMenu.BOO_KTYPE type =  toggle.gameObject.GetComponent<SortMenuBookButtonType>().type;
			foreach(UILabel label in toggle.GetComponentsInChildren<UILabel>())
				label.text = type.ToText();
			
			// When bookType is NONE, the sort toggles keep their current state. Otherwise each
			// active toggle is switched on for the matching key and off for the rest.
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
		this.normalTarget.value = ((result.alchemyfilter & SortMenu.ALCHEMYTYPE.NORMAL) != 0);
		this.eventTarget.value = ((result.alchemyfilter & SortMenu.ALCHEMYTYPE.EVENT) != 0);

		// Called after labels and toggle states are set.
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
			// The mode is forced to ALCHEMY, so getSortString takes the alchemy branch whatever
			// mode the Result came in with.
			result.mode = SortMenu.MODE.ALCHEMY;
			// Starting from NONE drops bits left by an earlier call. For example, only event
			// ticked gives 2, and both ticked gives 3.
			result.alchemyfilter = SortMenu.ALCHEMYTYPE.NONE;
			
			result.alchemyfilter |= this.normalTarget.value ? SortMenu.ALCHEMYTYPE.NORMAL : SortMenu.ALCHEMYTYPE.NONE;
			result.alchemyfilter |= this.eventTarget.value ? SortMenu.ALCHEMYTYPE.EVENT : SortMenu.ALCHEMYTYPE.NONE;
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
