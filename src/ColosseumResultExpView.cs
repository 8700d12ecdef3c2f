/*
 * Runs the arena result experience screen in two steps: the user view first, then the character
 * view after the user view's done tap. AddAssets fills dataList with five fixed character entries,
 * queues the background and their character bundles, and wires the child callbacks. OnLoadAssets
 * applies the background, initializes the characters from the same list and shows the user view.
 * The character view's done tap finally calls onDone.
 */
using UnityEngine;
using System.Collections.Generic;

//===============================================================================================
/** 闘技場結果の経験値ビュー
*/
//===============================================================================================
public class ColosseumResultExpView : MonoBehaviour
{
	public delegate void OnDoneCallback();
	public OnDoneCallback					onDone		= null;			//< 完了コールバック

	[SerializeField] private UITexture					bgTexture	= null;						//< 背景
	[SerializeField] private ColosseumResultExpUserView		userView	= null;		//< 経験値
	[SerializeField] private ColosseumResultExpCharView		charView	= null;		//< キャラビュー

	/// <summary>
	/// Filled by AddAssets and read by OnLoadAssets, so both calls must see the same instance, in
	/// that order.
	/// </summary>
	List<ColosseumData.CharExpInfo> dataList = new List<ColosseumData.CharExpInfo>();	//< テストデータ


	//-----------------------------------------------------------------------------------------
	/** 読み込みすべきアセットの追加
	*/
	public void AddAssets(AssetBundleLoader loader)
	{
		#region TEST
		// Five entries with mids 211000010 to 251000010; only the fourth has fmax set, so its slot
		// shows "MAX".
		ColosseumData.CharExpInfo data = new ColosseumData.CharExpInfo();
		data.mid = 211000010;
		data.attr = 1;
		data.rare = 10;
		data.cawake = 1;
		data.cbreak = 0;
		data.name = "キャラ1";
		data.prevLv = 1;
		data.aftrLv = 2;
		data.lvMax = 10;
		data.prevExp = 0;
		data.aftrExp = 0;
		data.plusValue = 10;
		data.fmax = false;
		dataList.Add(data);

		data = new ColosseumData.CharExpInfo();
		data.mid = 221000010;
		data.attr = 1;
		data.rare = 10;
		data.cawake = 1;
		data.cbreak = 0;
		data.name = "キャラ2";
		data.prevLv = 1;
		data.aftrLv = 2;
		data.lvMax = 10;
		data.prevExp = 0;
		data.aftrExp = 0;
		data.plusValue = 10;
		data.fmax = false;
		dataList.Add(data);

		data = new ColosseumData.CharExpInfo();
		data.mid = 231000010;
		data.attr = 1;
		data.rare = 10;
		data.cawake = 1;
		data.cbreak = 0;
		data.name = "キャラ3";
		data.prevLv = 1;
		data.aftrLv = 2;
		data.lvMax = 10;
		data.prevExp = 0;
		data.aftrExp = 0;
		data.plusValue = 10;
		data.fmax = false;
		dataList.Add(data);

		data = new ColosseumData.CharExpInfo();
		data.mid = 241000010;
		data.attr = 1;
		data.rare = 10;
		data.cawake = 1;
		data.cbreak = 0;
		data.name = "キャラ4";
		data.prevLv = 1;
		data.aftrLv = 2;
		data.lvMax = 10;
		data.prevExp = 0;
		data.aftrExp = 0;
		data.plusValue = 10;
		data.fmax = true;
		dataList.Add(data);

		data = new ColosseumData.CharExpInfo();
		data.mid = 251000010;
		data.attr = 1;
		data.rare = 10;
		data.cawake = 1;
		data.cbreak = 0;
		data.name = "キャラ5";
		data.prevLv = 1;
		data.aftrLv = 2;
		data.lvMax = 10;
		data.prevExp = 0;
		data.aftrExp = 0;
		data.plusValue = 10;
		data.fmax = false;
		dataList.Add(data);
		#endregion

		//画像
		loader.Add("common_bg/common_bg_7");

		//キャラ
		charView.AddAssets(loader, dataList);

		//デリゲートセット
		this.userView.onDone = OnUserDone;
		// Wiring both here lets OnUserDone pass control to the character view and OnCharDone pass
		// it to the owner.
		this.charView.onDone = OnCharDone;
	}
	//-----------------------------------------------------------------------------------------
	/** データの読み込み完了時の処理
	*/
	public void OnLoadAssets(AssetBundleLoader loader, ColosseumResult.BootParam bootParam)
	{
		// Loads "bg.png" from the background bundle queued in AddAssets.
		this.bgTexture.mainTexture = loader.LoadObject("common_bg/common_bg_7", "bg.png") as Texture2D;

		charView.OnLoadAssets(loader, dataList);

		// The user view appears first; the character view waits for its done tap.
		this.userView.Show();
	}
	//-----------------------------------------------------------------------------------------
	/** 表示
	*/
	public void Show()
	{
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
	/** ユーザー完了
	*/
	public void OnUserDone()
	{
		// Swaps the user view out for the character view, which starts the characters' idle
		// animations.
		userView.Hide();
		charView.Show();
	}
	//-----------------------------------------------------------------------------------------
	/** キャラ完了
	*/
	public void OnCharDone()
	{
		// Ends the screen by handing control to the owner.
		if (onDone != null) {
			onDone();
		}
	}

}//class
