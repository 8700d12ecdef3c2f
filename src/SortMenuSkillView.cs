using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Skill filter page. It edits one Result and hands it back through onClickSortMenu when OK is
/// pressed.
/// </summary>
public class SortMenuSkillView : MonoBehaviour
{
	public delegate void onClickSortMenuDelegate(SortMenu.Result result = null);

	public onClickSortMenuDelegate onClickSortMenu;

	#region Variables

	// 単体対象
	[SerializeField]
	private UIToggle singleTarget;

	// 複数対象
	[SerializeField]
	private UIToggle multipleTarget;

	private SortMenu.Result result;

	// ソートの種類
	[SerializeField]
	private List<UIToggle> orderToggles = new List<UIToggle>();
		
	// ソートメニュー(スキル)
	[SerializeField]
	private List<UIToggle> skillToggles = new List<UIToggle>();
		

	#endregion

	public void Show(SortMenu.Result initStatus)
	{
		// A null initStatus creates a fresh Result with descending order and no skill filter.
		this.result = (initStatus != null) ? initStatus : new SortMenu.Result(SortMenu.MODE.SKILL) {
			orderType = SortMenu.ORDER_TYPE.DESC,
			skillType = SortMenu.SKILL_TYPE.NONE,
		};
		
		// ソートの種類
		foreach(UIToggle toggle in orderToggles)
		{
			// Every order toggle needs a SortMenuOrderButtonType component, or this line throws.
			// Only the first matching toggle is set.
			if(toggle.gameObject.GetComponent<SortMenuOrderButtonType>().type == result.orderType)
			{
				toggle.value = true;
				break;
			}
		}

		// 単体対象だけ
		singleTarget.value = result.isSelected_SingleTarget;
		// 複数対象
		multipleTarget.value = result.isSelected_MultipleTarget;
		
		// スキル
		foreach(UIToggle toggle in skillToggles)
		{
			SortMenu.SKILL_TYPE type =  toggle.gameObject.GetComponent<SortMenuSkillButtonType>().type;
			// Labels are written on every Show, taken from the type on each button.
			foreach(UILabel label in toggle.GetComponentsInChildren<UILabel>())
				label.text = type.ToText();
			
			// Only the matching toggle is switched on here. Switching the others off is left to
			// the toggle group.
			if(result.skillType == type)
				toggle.value = true;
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

	// スキルの条件を取得
	public SortMenu.Result GetResult()
	{
		// The target toggles are copied in only at OK time; the order and skill fields are set
		// as each click happens.
		if(result != null)
		{
			result.filterList.Clear();
			
			result.isSelected_SingleTarget = singleTarget.value;
			result.isSelected_MultipleTarget = multipleTarget.value;
		}
		
		return result;
	}

	#region Callbacks

	/// <summary>
	/// ソート選択時のイベント
	/// </summary>
	public void OnClickSortOrder(GameObject obj)
	{
		result.orderType = obj.GetComponent<SortMenuOrderButtonType>().type;
	}

	#endregion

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
}
