/*
 * Shows a reward popup on the arena result. A Data object parsed from a dictionary supplies the
 * bonus item, an optional delay and an optional sound ID. AddAssets queues the bonus, backlight
 * and sound bundles, and OnLoadAssets fills the icon and labels and loads the sound. Show displays
 * the popup and reveals the tap hint immediately or after the delay. A tap is accepted only once
 * the hint is visible; it then hides the popup and calls the callback passed to Show.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

//===============================================================================================
/** 闘技場結果の出現イベントポップアップ
*/
//===============================================================================================
public class ColosseumResultEventPopup : MonoBehaviour
{
	public delegate void OnFinishedCallback();

	//-----------------------------------------------------------------------------------------
	/** 外部データ
	 */
	public class Data
	{
		public BonusData.Item bonus;
		public float delayTime = 0f;
		public string seid = null;

		/** 外部データ
		*/
		public Data(IDictionary<string, object> data)
		{
			// Missing keys keep the defaults (bonus null, delay 0, seid null); a missing "bonus"
			// makes AddAssets fail on data.bonus.
			object item_obj;
			if (data.TryGetValue("bonus",	out item_obj)) {
				bonus = new BonusData.Item(null, item_obj as IDictionary<string, object>);
			}
			if (data.TryGetValue("delay",	out item_obj)) {
				// Parsed from the value's string form, so "1.5" gives 1.5 seconds; a non-numeric
				// value throws FormatException.
				delayTime = float.Parse(item_obj.ToString());
			}
			if (data.TryGetValue("seid",	out item_obj)) {
				seid = item_obj.ToString();
			}
		}
	}

	//-----------------------------------------------------------------------------------------
	/** メンバ変数
	 */
	[SerializeField] private MultiTypeIcon	icon		= null;
	[SerializeField] private UILabel		numLabel	= null;	//< 配布数
	[SerializeField] private UILabel		bonusNameLabel	= null;		//< ボーナス名
	[SerializeField] private UILabel		commentLabel	= null;		//< コメント
	[SerializeField] private SpineUtility	spineBackLight	= null;	//< バックの光
	[SerializeField] private UISprite		touchSprite		= null;		//< タップ指示スプライト

	OnFinishedCallback			onFinished = null;			//< 完了時コールバック
	BonusData.Loaders			loaders  = null;				//< ローダー
	AudioClip					seClip	 = null;				//< SE

	//-----------------------------------------------------------------------------------------
	/** 読み込みすべきアセットの追加
	*/
	public void AddAssets(AssetBundleLoader loader, Data data)
	{
		//ローダー
		if (this.loaders == null) {
			// Created once and reused on later calls; OnLoadAssets passes it to the icon, so
			// AddAssets must run first.
			this.loaders = new BonusData.Loaders(loader);
		}
		//ボーナス
		data.bonus.AddAssets(loaders);
		//背景の光
		loader.Add("quest/result/first_bonus");
		//SE
		if (!string.IsNullOrEmpty(data.seid)) {
			// OnLoadAssets reads the clip from this same "se/" + seid path.
			loader.Add("se/"+data.seid);
		}
	}
	//-----------------------------------------------------------------------------------------
	/** データの読み込み完了時の処理
	*/
	public void OnLoadAssets(AssetBundleLoader loader, Data data)
	{
		icon.Init(this.loaders, data.bonus, false);

		// A count-only label and a name-with-count label are both built from the same num.
		this.numLabel.text = Localization.Format("CMN_NO_NAME_COUNT_FORMAT", data.bonus.num);
		this.bonusNameLabel.text = Localization.Format("CMN_ITEMS_FORMAT", data.bonus.name, data.bonus.num);
		this.commentLabel.text = data.bonus.comment;

		SpineUtility.SpineAssetDirect asset = new SpineUtility.SpineAssetDirect(
			"quest/result/first_bonus", "radiation");
		SpineUtility.SpineAsset spineAsset = SpineUtility.Load(asset, loader);
		spineBackLight.Create(spineAsset);

		if (!string.IsNullOrEmpty(data.seid)) {
			seClip = loader.LoadObject("se/"+data.seid, data.seid) as AudioClip;
		}

	}
	//-----------------------------------------------------------------------------------------
	/** 表示
	*/
	public void Show(OnFinishedCallback callback, Data data)
	{
		this.onFinished = callback;
		this.gameObject.SetActive(true);
		this.spineBackLight.SetAnimation("radiation", true);

		// A positive delay postpones the tap hint, and taps are ignored until it appears; zero or
		// negative shows the hint now with its alpha tween disabled.
		if (0 < data.delayTime) {
			// Invoke looks the method up by name, so ShowTouch must keep its name.
			Invoke("ShowTouch", data.delayTime);
		}
		else {
			this.touchSprite.gameObject.GetComponent<TweenAlpha>().enabled = false;
			ShowTouch();
		}
		if (this.seClip != null) {
			MonoSingleton<SoundManager>.instance.PlaySE(this.seClip);
		}
	}
	//-----------------------------------------------------------------------------------------
	/** タップを表示
	*/
	void ShowTouch()
	{
		this.touchSprite.gameObject.SetActive(true);
	}
	//-----------------------------------------------------------------------------------------
	/** タップ
	*/
	public void OnTap()
	{
		// Ignores taps while the hint is hidden, that is, before the delay has passed.
		if (this.touchSprite.gameObject.activeSelf) {
			this.gameObject.SetActive(false);
			if (this.onFinished != null) {
				this.onFinished();
			}
		}

	}
}
