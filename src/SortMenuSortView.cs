using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Sort page of a sort key and an order, shared by the character and accessory pages, which differ
/// only in the mode of a fresh Result. It edits one Result and hands it back through
/// onClickSortMenu when OK is pressed.
/// </summary>
public abstract class SortMenuSortView : MonoBehaviour
{
	public delegate void onClickSortMenuDelegate(SortMenu.Result result = null);

	public onClickSortMenuDelegate onClickSortMenu;

	#region Variables

	// ソートメニュー
	[SerializeField]
	private List<UIToggle> sortToggles = new List<UIToggle>();

	// ソートの種類
	[SerializeField]
	private List<UIToggle> orderToggles = new List<UIToggle>();

	private SortMenu.Result result;

	#endregion

	/// <summary>
	/// The mode of the Result made when Show is given none.
	/// </summary>
	protected abstract SortMenu.MODE mode { get; }

	public void Show(SortMenu.Result initStatus)
	{
		// A null initStatus defaults to rarity order, descending.
		this.result = (initStatus != null) ? initStatus : new SortMenu.Result(mode) {
			sortType = SortMenu.TYPE.RARE,
			orderType = SortMenu.ORDER_TYPE.DESC
		};

		// ソート種別
		foreach(UIToggle toggle in sortToggles)
		{
			SortMenu.TYPE type = toggle.gameObject.GetComponent<SortMenuButtonType>().type;
			foreach(UILabel label in toggle.GetComponentsInChildren<UILabel>())
				label.text = type.ToText();

			if(result.sortType == type)
				toggle.value = true;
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

		this.gameObject.SetActive(true);
	}

	/// <summary>
	/// 非表示
	/// </summary>
	public void Hide()
	{
		this.gameObject.SetActive(false);
	}

	// ソートの条件を取得
	public SortMenu.Result GetResult()
	{
		return result;
	}

	#region Callbacks

	/// <summary>
	/// ソート種別の設定
	/// </summary>
	public void OnClickSortMenu(GameObject obj)
	{
		result.sortType = obj.GetComponent<SortMenuButtonType>().type;
	}

	/// <summary>
	/// ソート選択時のイベント
	/// </summary>
	public void OnClickSortOrder(GameObject obj)
	{
		result.orderType = obj.GetComponent<SortMenuOrderButtonType>().type;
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

	#endregion
}
