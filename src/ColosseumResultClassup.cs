/*
 * Plays the arena result class-up sequence. Loading first queues the class-up Spine bundle, plus a
 * navigator voice when the group changes. OnLoadAssets then prepares the sprites, floor images and
 * labels from the before and after class info. Play runs "classup_in", and its completion either
 * runs the "gradeup" animation when the group changed or swaps the floor images and loops. Either
 * path then unlocks tapping through OnIdle, directly or via onIdle and a later Continue, and a tap
 * plays "classup_out" and fires onFinished. isGradeup, currentFloor and classupFloor are set in
 * OnLoadAssets and read by the later callbacks, so OnLoadAssets must run before Play.
 */
using UnityEngine;
using System.Collections.Generic;

//===============================================================================================
/** 闘技場結果クラスアップ
*/
//===============================================================================================
public class ColosseumResultClassup : MonoBehaviour
{
	public delegate void OnEventCallback();
	/// <summary>
	/// Invoked after the "classup_out" animation that a tap starts; left null, the sequence ends
	/// without notifying anyone.
	/// </summary>
	public OnEventCallback	onFinished = null;	//< 終了コールバック
	/// <summary>
	/// When set, it is called instead of Continue once the idle loop starts, and the owner must
	/// then call Continue for taps to be accepted.
	/// </summary>
	public OnEventCallback	onIdle = null;		//< Idleコールバック

	[SerializeField] private SpineUtility	spine = null;
	[SerializeField] private TweenAlpha		uiTween = null;
	[SerializeField] private UISprite		classNamePlate = null;	//< クラス名プレート
	[SerializeField] private UISprite		towerSprite = null;	//< タワー画像
	/// <summary>
	/// Floor slots are indexed by (class_id - 1) % 5, so five entries are needed for every class to
	/// find its slot.
	/// </summary>
	[SerializeField] private List<UISprite>	towerFloor = new List<UISprite>();	//< フロア画像
	[SerializeField] private GameObject		floorTexts = null;	//< フロアテキスト類のオブジェクト
	[SerializeField] private UILabel		prevFloor = null;	//< 前のフロアテキスト
	[SerializeField] private UILabel		aftrFloor = null;	//< 後のフロアテキスト
	[SerializeField] private UILabel		singleText = null;	//< 単一テキスト

	SpineUtility.SpineAsset	spineAsset = null;	//< Spine取得用
	ColosseumData.ClassInfo	afterInfo = null;	//< フロアアップ後のクラス情報テーブル
	bool					isGradeup = false;	//< グレードアップしたかどうか
	/// <summary>
	/// Set only by Continue and cleared by the first accepted tap, so the exit animation starts at
	/// most once per unlock.
	/// </summary>
	bool					enableNextTap = false;	//< 次へタップ有効
	/// <summary>
	/// Both floor references stay null when no slot index matches, and OnComplete or OnGradeupEvent
	/// would then fail on them.
	/// </summary>
	UISprite				currentFloor =  null;	//< 現在のフロアの画像
	UISprite				classupFloor =  null;	//< クラスアップ後の階層の画像
	string					afterGroupName =  null;	//< アップクラス名
	string					nextTowerName =  null;	//< 次タワー名

	AudioClip	gradeupVoice = null;	//< グレードアップしたときのボイス

	//-----------------------------------------------------------------------------------------
	/** 読み込みすべきアセットの追加
	*/
	public void AddAssets(AssetBundleLoader loader, ColosseumResult.BootParam bootParam)
	{
		// OnLoadAssets later builds the Spine asset from this same path.
		loader.Add("battle/result/classup");

		// The voice is queued only on a group change, which is the same condition under which
		// OnLoadAssets loads it.
		if (bootParam.classResultInfo.info_before.group_id != bootParam.classResultInfo.info_after.group_id){
			loader.Add(string.Format("voice/{0}_708", bootParam.navi_id));
		}
	}
	//-----------------------------------------------------------------------------------------
	/** データの読み込み完了時の処理
	*/
	public void OnLoadAssets(AssetBundleLoader loader, ColosseumResult.BootParam bootParam)
	{
		SpineUtility.SpineAssetDirect asset = new SpineUtility.SpineAssetDirect(
			"battle/result/classup", "classup");
		spineAsset = SpineUtility.Load(asset, loader);

		var groupName = bootParam.classResultInfo.info_before.group_name;
		this.classNamePlate.spriteName = string.Format("rank_{0}", groupName);
		this.towerSprite.spriteName = string.Format("colosseum_{0}_00", groupName);

		//現在のフロア
		var currentClassIndex = (bootParam.classResultInfo.info_before.class_id-1) % 5;
		var afterClassIndex = (bootParam.classResultInfo.info_after.class_id-1) % 5;
		afterGroupName = bootParam.classResultInfo.info_after.group_name;
		// Only the current floor is shown here; the after floor gets its sprite now but stays
		// hidden until the animation callbacks switch it on.
		for (int i = 0; i < this.towerFloor.Count; i++)
		{
			if (i == currentClassIndex)
			{
				this.towerFloor[i].spriteName = string.Format("{0}_{1:00}", groupName, currentClassIndex +1);
				this.towerFloor[i].gameObject.SetActive(true);
				currentFloor = this.towerFloor[i];
			}
			else
			{
				this.towerFloor[i].gameObject.SetActive(false);
			}
			if (i == afterClassIndex)
			{
				classupFloor = this.towerFloor[i];
				classupFloor.spriteName = string.Format("{0}_{1:00}", afterGroupName, afterClassIndex +1);
			}

		}

		afterInfo = bootParam.classResultInfo.info_after;
		// Both text groups are hidden first, so each branch below turns on only the one it uses.
		floorTexts.SetActive(false);
		singleText.gameObject.SetActive(false);
		//グレードアップ判定
		if (bootParam.classResultInfo.info_before.group_id != bootParam.classResultInfo.info_after.group_id) {
			isGradeup = true;
			singleText.gameObject.SetActive(true);
			// In the grade-up case one label shows the old floor; OnGradeupEvent later replaces it
			// with the next tower name.
			singleText.text = Localization.Format("CLSM_FLOOR_FORMAT", currentClassIndex + 1);
			nextTowerName = bootParam.classResultInfo.info_after.tower_name;
			var voice_path = string.Format("{0}_708", bootParam.navi_id);
			// Uses the same "{navi}_708" name queued in AddAssets; if the load fails, gradeupVoice
			// stays null and OnGradeupEvent skips the voice.
			gradeupVoice = loader.LoadObject("voice/"+voice_path, voice_path) as AudioClip;
		}
		else {
			isGradeup = false;
			floorTexts.SetActive(true);
			prevFloor.text = Localization.Format("CLSM_FLOOR_FORMAT", currentClassIndex + 1);
			aftrFloor.text = Localization.Format("CLSM_FLOOR_FORMAT", afterClassIndex + 1);
			// The after-floor label stays hidden until OnComplete reveals it together with the new
			// floor image.
			aftrFloor.gameObject.SetActive(false);
		}
	}
	//-----------------------------------------------------------------------------------------
	/** 表示
	*/
	public void Play()
	{
		this.gameObject.SetActive(true);
		this.spine.Create(spineAsset);
		// Handlers are attached to this track entry only, so they fire for "classup_in" and not
		// for later animations.
		var tracEntry = this.spine.SetAnimation("classup_in", false);
		tracEntry.Event += this.OnSpineEvent;
		tracEntry.Complete += this.OnComplete;

		MonoSingleton<SoundManager>.instance.PlayJingle("20");
	}
	//-----------------------------------------------------------------------------------------
	/** 非表示
	*/
	public void Hide()
	{
		this.gameObject.SetActive(false);
	}
	//-----------------------------------------------------------------------------------------
	/** 次へタップ
	*/
	void OnClick()
	{
		if (this.enableNextTap) {
			this.enableNextTap = false;
			// Fades the UI out while the exit animation plays.
			this.uiTween.PlayReverse();
			var tracEntry = this.spine.SetAnimation("classup_out", false);
			tracEntry.Complete += this.OnCompleteFinish;
		}
	}
	//-----------------------------------------------------------------------------------------
	/** スパイン・アニメーションイベント
	*/
	void OnSpineEvent(Spine.AnimationState state, int trackIndex, Spine.Event e)
	{
		// Only "UI_in" is handled; it activates the UI and fades it in during the intro.
		switch (e.ToString())
		{
		case "UI_in":
			this.uiTween.gameObject.SetActive(true);
			this.uiTween.PlayForward();
			break;
		}
	}
	//-----------------------------------------------------------------------------------------
	/** スパイン・アニメーション完了
	*/
	void OnComplete(Spine.AnimationState state, int trackIndex, int loopCount)
	{
		if (this.isGradeup) {
			// The grade-up animation's events and completion go to separate handlers, while the
			// intro's handlers stay on the finished "classup_in" entry.
			var tracEntry = this.spine.SetAnimation("gradeup", false);
			tracEntry.Event += this.OnGradeupEvent;
			tracEntry.Complete += this.OnGradeupComplete;
		}
		else {
			// Normal class-up: shows the new floor label and swaps the floor images.
			this.aftrFloor.gameObject.SetActive(true);
			this.currentFloor.gameObject.SetActive(false);
			this.classupFloor.gameObject.SetActive(true);
			// The following Invoke calls OnIdle by name after 0.5 seconds, so renaming that method
			// stops the unlock.
			this.spine.SetAnimation("classup_loop", true);
			//一定時間後次へ移動できるようにする
			Invoke("OnIdle", 0.5f);
		}
	}
	//-----------------------------------------------------------------------------------------
	/** Idle
	*/
	void OnIdle()
	{
		// With onIdle set, tapping stays disabled until the owner calls Continue.
		if (this.onIdle != null) {
			this.onIdle();
		}
		else {
			Continue();
		}
	}
	//-----------------------------------------------------------------------------------------
	/** 継続
	*/
	public void Continue()
	{
		this.enableNextTap = true;
	}
	//-----------------------------------------------------------------------------------------
	/** スパイン・アニメーション完了
	*/
	void OnCompleteFinish(Spine.AnimationState state, int trackIndex, int loopCount)
	{
		if (this.onFinished != null) {
			this.onFinished();
		}
	}
	//-----------------------------------------------------------------------------------------
	/** スパイン・アニメーションイベント
	*/
	void OnGradeupEvent(Spine.AnimationState state, int trackIndex, Spine.Event e)
	{
		switch (e.ToString())
		{
		// Switches the plate, tower and floor to the new group, replaces the label with the next
		// tower name and fades the UI back in; "UI_out" fades it out.
		case "UI_next":
			if(gradeupVoice != null) {
				// ボイス再生
				MonoSingleton<SoundManager>.instance.PlayVoice( gradeupVoice );
			}
			this.classNamePlate.spriteName = string.Format("rank_{0}", afterGroupName);
			this.towerSprite.spriteName = string.Format("colosseum_{0}_00", afterGroupName);
			this.currentFloor.gameObject.SetActive(false);
			this.classupFloor.gameObject.SetActive(true);
			this.singleText.text = nextTowerName;
			this.uiTween.PlayForward();
			break;
		case "UI_out":
			this.uiTween.PlayReverse();
			break;
		}
	}
	//-----------------------------------------------------------------------------------------
	/** スパイン・アニメーション完了
	*/
	void OnGradeupComplete(Spine.AnimationState state, int trackIndex, int loopCount)
	{
		// Ends like the normal path with the looping idle, but OnIdle runs at once, without the
		// 0.5 second delay.
		this.spine.SetAnimation("classup_loop", true);
		OnIdle();
	}
}//ColosseumResultClassup
