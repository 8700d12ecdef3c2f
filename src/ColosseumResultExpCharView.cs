/*
 * Manages the character part of the experience result. AddAssets queues one character bundle per
 * info, and OnLoadAssets hands the infos to the slots in order. Show activates the view and starts
 * every slot's idle animation, and the done tap forwards to onDone.
 */
using UnityEngine;
using System.Collections.Generic;

//===============================================================================================
/** 経験値キャラビュー
*/
//===============================================================================================
public class ColosseumResultExpCharView : MonoBehaviour
{
	public delegate void OnDoneCallback();
	public OnDoneCallback	onDone  = null;			//< 完了コールバック

	[SerializeField] private UILabel				expLabel	= null;				//< 経験値ラベル
	[SerializeField] private List<ColosseumResultExpCharInfo>	chars = new List<ColosseumResultExpCharInfo>();	//< キャラ情報


	//-----------------------------------------------------------------------------------------
	/** 読み込みすべきアセットの追加
	*/
	public void AddAssets(AssetBundleLoader loader, List<ColosseumData.CharExpInfo> infos)
	{
		foreach (var it in infos) {
			// Adds one bundle per entry, keyed by mid, so duplicate mids add the same path twice.
			loader.Add("char/" + it.mid);
		}
	}
	//-----------------------------------------------------------------------------------------
	/** データの読み込み完了時の処理
	*/
	public void OnLoadAssets(AssetBundleLoader loader, List<ColosseumData.CharExpInfo> infos)
	{
		// Pairs info i with slot i and stops at the shorter list; for example, three infos with
		// five slots initialize only slots 0 to 2.
		for (int i = 0; i < chars.Count; i++) {
			if (infos.Count <= i) {
				return;
			}
			var expInfo = infos[i];
			var charInfo = chars[i];

			charInfo.Init(loader, expInfo);
		}
	}
	//-----------------------------------------------------------------------------------------
	/** 表示
	*/
	public void Show()
	{
		this.gameObject.SetActive(true);
		foreach (var it in this.chars) {
			it.SetAnimation();
		}
	}
	//-----------------------------------------------------------------------------------------
	/** 完了タップ
	*/
	public void OnClickDone()
	{
		// With onDone null, the tap does nothing.
		if (onDone != null) {
			onDone();
		}
	}


}//class
