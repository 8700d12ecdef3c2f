using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Guild member sort page: a guild sort key and an order. It edits one Result and hands it back
/// through onClickSortMenu when OK is pressed.
/// </summary>
public class SortMenuGuildView : MonoBehaviour
{
	public delegate void onClickSortMenuDelegate(SortMenu.Result result = null);

	public onClickSortMenuDelegate onClickSortMenu;

	#region Variables

	// ソートメニュー(ギルド)
	[SerializeField]
	private List<UIToggle> guildToggles = new List<UIToggle>();

	// ソートの種類
	[SerializeField]
	private List<UIToggle> orderToggles = new List<UIToggle>();

	private SortMenu.Result result;

	#endregion

	public void Show(SortMenu.Result initStatus)
	{
		// A null initStatus creates a fresh Result with the Result defaults (join date, descending).
		this.result = (initStatus != null) ? initStatus : new SortMenu.Result(SortMenu.MODE.GUILD);

		// ギルドソート種別
		foreach(UIToggle toggle in guildToggles)
		{
			SortMenu.GUILD_TYPE type = toggle.gameObject.GetComponent<SortMenuGuildButtonType>().type;
			foreach(UILabel label in toggle.GetComponentsInChildren<UILabel>())
				label.text = type.ToText();

			if(result.guildType == type)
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

	// ソートの条件を取得
	public SortMenu.Result GetResult()
	{
		return result;
	}

	#region Callbacks

	/// <summary>
	/// ギルドソート種別の設定
	/// </summary>
	public void OnClickGuildBtn(GameObject obj)
	{
		result.guildType = obj.GetComponent<SortMenuGuildButtonType>().type;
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
