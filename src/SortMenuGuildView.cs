using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Guild member sort page: shows a guild sort key and an order of one Result.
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

	#endregion

	public void Show(SortMenu.Result initStatus)
	{
		// A null initStatus creates a fresh Result with the Result defaults (join date, descending).
		SortMenu.Result result = (initStatus != null) ? initStatus : new SortMenu.Result(SortMenu.MODE.GUILD);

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
}
