/*
 * Plays the end-of-battle result effect, then hands off to an optional ending sequence before
 * reporting completion through a callback. AddAssets must run first: it stores the battle type and
 * result data and registers one asset path with the loader. LoadAssets builds the skeleton from
 * that same path, and StartAnimation picks the clip names, plays the jingle and starts the intro
 * clip. A Spine event, clip completion, a touch, or a missing animation all lead to
 * OnResultAnimFinished, and the isFinished flag lets only the first of these continue.
 */
using UnityEngine;

public class BattleFinish : MonoBehaviour {

	public delegate void OnFinished();

	/// <summary>
	/// Replaced by the callback given to StartAnimation and invoked from OnEndingFinished.
	/// </summary>
	public OnFinished onFinished;

	[SerializeField] private SpineUtility	spineEffect = null;

	private bool		enableTouch = false;
	private Battle.BATTLETYPE		battleType;
	private BattleData.BattleDirection	battleDirection;
	private BattleEnding	battleEnding;
	private bool		isRec;
	private bool		autoSkip;

	private string		assetName = string.Empty;
	private string		effectAnimIn = string.Empty;
	private string		effectAnimLoop = string.Empty;

	/// <summary>
	/// Guards OnResultAnimFinished so the ending is started at most once per StartAnimation,
	/// however many triggers fire.
	/// </summary>
	private bool		isFinished = false;
	//----------------------------------------------------------------
	/// <summary>
	/// 演出に必要なアセットを追加する
	/// </summary>
	/// <param name="type">Battle type.</param>
	/// <param name="direct">Direction data</param>
	/// <param name="loader">Asset Bundle Loader.</param>
	public void AddAssets(Battle.BATTLETYPE type, BattleData.BattleDirection direct, AssetBundleLoader loader)
	{
		battleType = type;
		battleDirection = direct;

		// Cleared first so names from an earlier battle cannot carry over.
		assetName		= string.Empty;
		effectAnimIn	= string.Empty;
		effectAnimLoop	= string.Empty;

		// A loss with resultType 5 selects the time-up asset whatever the battle type; otherwise
		// the type and win/loss decide, e.g. BOSS with a non-zero result gives bosswin_1, and any
		// loss gives lose_2.
		if (battleDirection.result == 0 && battleDirection.resultType == 5) {
			assetName	= "battle/result/timeup";
		} else {
			switch (battleType) {
			case Battle.BATTLETYPE.BOSS:
				assetName	= (battleDirection.result != 0) ? "battle/result/bosswin_1" : "battle/result/lose_2";
				break;
			case Battle.BATTLETYPE.ENEMY:
				assetName	= (battleDirection.result != 0) ? "battle/result/enemywin_1" : "battle/result/lose_2";
				break;
			default:
				assetName	= (battleDirection.result != 0) ? "battle/result/win_2" : "battle/result/lose_2";
				break;
			}
		}
		loader.Add(assetName);
	}

	//----------------------------------------------------------------
	/// <summary>
	/// アセットを読み込む
	/// </summary>
	/// <param name="loader">Asset Bundle Loader.</param>
	public void LoadAssets(AssetBundleLoader loader)
	{
		// Uses the assetName chosen in AddAssets, so AddAssets must have run on this instance
		// before loading.
		SpineUtility.SpineAssetDirect	spineAsset = new SpineUtility.SpineAssetDirect(assetName, "skeleton");
		spineEffect.Create(SpineUtility.Load(spineAsset, loader));
	}

	//----------------------------------------------------------------
	/// <summary>
	/// 終了演出開始
	/// </summary>
	/// <param name="ending">Ending Animation.</param>
	/// <param name="isRec">Determines whether this instance is rec.</param>
	/// <param name="autoSkip">If set to <c>true</c> auto skip.</param>
	/// <param name="callback">Callback.</param>
	public void StartAnimation(BattleEnding ending, bool isRec, bool autoSkip, OnFinished callback)
	{
		onFinished	= callback;
		battleEnding = ending;
		this.isRec	= isRec;
		this.autoSkip = autoSkip;

		// Reset so a new run can pass the guard in OnResultAnimFinished again.
		isFinished	= false;

		// Lets the first press skip ahead (see OnPress).
		enableTouch	= true;

		if (battleDirection.result != 0) {
			switch (battleType) {
			case Battle.BATTLETYPE.BOSS:
				effectAnimIn	= "win01_in";
				effectAnimLoop	= "win01_loop";
				break;
			case Battle.BATTLETYPE.ENEMY:
				effectAnimIn	= "win01_in";
				// No loop clip for ENEMY, so OnCompleteEffect only advances without switching
				// animation.
				effectAnimLoop	= string.Empty;
				break;
			default:
				// resultType is formatted with two digits, e.g. 3 gives "win03_in" and
				// "win03_loop"; 0 falls back to the win01 clips.
				if (battleDirection.resultType != 0 ) {
					effectAnimIn	= string.Format("win{0:00}_in", battleDirection.resultType);
					effectAnimLoop	= string.Format("win{0:00}_loop", battleDirection.resultType);
				} else {
					effectAnimIn	= "win01_in";
					effectAnimLoop	= "win01_loop";
				}
				break;
			}
		} else {
			effectAnimIn	= "lose01_in";
			effectAnimLoop	= "lose01_loop";
		}

		gameObject.SetActive(true);


		// SE、BGM開始
		MonoSingleton<SoundManager>.instance.StopBGM(true, 1f);
		MonoSingleton<SoundManager>.instance.PlayJingle(battleDirection.result != 0 ? "17" : "18");

		// アニメ開始
		if (spineEffect.isValid) {
			Spine.TrackEntry play = spineEffect.SetAnimation(effectAnimIn, false);
			if (play != null) {
				// Wins may advance early through the event handler; losses wait for completion or
				// a touch.
				play.Event		+= OnEffectEvent;
				play.Complete	+= OnCompleteEffect;

				spineEffect.sortingOrder = 1;
			} else {
				// With no track entry or no valid skeleton, the flow advances at once so the
				// callback is still reached.
				OnResultAnimFinished();
			}
		} else {
			OnResultAnimFinished();
		}
	}

	/// <summary>
	/// エフェクトのEvent受け取り
	/// </summary>
	/// <param name="state">State.</param>
	/// <param name="trackIndex">Track index.</param>
	/// <param name="e">Event</param>
	private void OnEffectEvent(Spine.AnimationState state, int trackIndex, Spine.Event e)
	{
		// Only wins react, to an event whose string form is "UI_in"; the ending can then start
		// while the intro clip is still playing.
		if (battleDirection.result != 0 && e.ToString() == "UI_in")
		{
			OnResultAnimFinished();
		}
	}

	/// <summary>
	/// 終演出終了
	/// </summary>
	/// <param name="state">State.</param>
	/// <param name="trackIndex">Track index.</param>
	/// <param name="loopCount">Loop count.</param>
	private void OnCompleteEffect(Spine.AnimationState state, int trackIndex, int loopCount)
	{
		// Switches to the looping clip, then advances; if the UI_in event already advanced, the
		// isFinished guard makes this call do nothing.
		if (string.IsNullOrEmpty(effectAnimLoop) == false) {
			spineEffect.SetAnimation(effectAnimLoop, true);
		}
		OnResultAnimFinished();
	}

	//----------------------------------------------------------------
	/// <summary>
	/// 終了演出終了
	/// </summary>
	private void OnResultAnimFinished()
	{
		if (isFinished == false)
		{
			isFinished = true;

			// The ending sequence runs only when maxDamages has entries and an ending object was
			// supplied; otherwise the callback fires directly.
			if (battleDirection.maxDamages.Count > 0) {
				if (battleEnding != null) {
					battleEnding.StartAnimation(OnEndingFinished, isRec, autoSkip);
				} else {
					OnEndingFinished();
				}
			} else {
				OnEndingFinished();
			}
		}
	}

	private void OnEndingFinished()
	{
		if (onFinished != null) {
			onFinished();
		}
	}


	//----------------------------------------------------------------
	/// <summary>
	/// タッチ
	/// </summary>
	/// <param name="isDown">If set to <c>true</c> is down.</param>
	private void OnPress(bool isDown)
	{
		// NGUI press handler: only the first press-down counts, since enableTouch is cleared; it
		// cancels the jingle and advances, but leaves the Spine effect playing.
		if (enableTouch && isDown) {
			enableTouch = false;

			MonoSingleton<SoundManager>.instance.CancelJingle(1f);
			OnResultAnimFinished();
		}
	}
}
