/*
 * Shows the user part of the experience result: Show makes the plus-value label and the view
 * visible, Hide deactivates the view, and the done tap calls onDone, which the parent view uses to
 * move on to the character view.
 */
using UnityEngine;

//===============================================================================================
/** 経験値-マスタービュー
*/
//===============================================================================================
public class ColosseumResultExpUserView : MonoBehaviour
{
	public delegate void OnDoneCallback();
	public OnDoneCallback	onDone  = null;			//< 完了コールバック

	[SerializeField] private UILabel plusValue	= null;	//< プラス値

	//-----------------------------------------------------------------------------------------
	/** 初期化
	*/
	public void Init()
	{

	}
	//-----------------------------------------------------------------------------------------
	/** 表示
	*/
	public void Show()
	{
		// The label is activated before the view, so it is visible as soon as the view appears.
		this.plusValue.gameObject.SetActive(true);
		this.gameObject.SetActive(true);
	}
	//-----------------------------------------------------------------------------------------
	/** 非表示
	*/
	public void Hide()
	{
		this.gameObject.SetActive(false);
	}
	//-----------------------------------------------------------------------------------------
	/** 完了タップ
	*/
	public void OnClickDone()
	{
		if (onDone != null) {
			onDone();
		}
	}





}//class
