using UnityEngine;

/// <summary>
/// 戦闘演出の終了表示を行う親クラス
/// </summary>
public abstract class BattleEnding : MonoBehaviour
{

	/// <summary>
	/// 終了の通知を行うデリゲータ
	/// </summary>
	public delegate void OnFinishDelegate();

	/// <summary>
	/// 終了の通知を行うデリゲータ
	/// </summary>
	public OnFinishDelegate onFinish;

	/// <summary>
	/// 演出に使うアセットを追加する
	/// </summary>
	/// <param name="direct">戦闘データ</param>
	/// <param name="loader">アセットローダー</param>
	public abstract void AddAssets(BattleData.BattleDirection direct, AssetBundleLoader loader);

	/// <summary>
	/// アセットをロードする。頻度の高いものは先にロードしておく
	/// </summary>
	public abstract void LoadAssets(AssetBundleLoader loader);

	/// <summary>
	/// 戦闘演出の終了アニメーションを開始する
	/// </summary>
	/// <param name="onFinish">終了を通知するデリゲータ</param>
	/// <param name="isRec">オート生成かどうか</param>
	/// <param name="autoSkip">スキップボタンの設定</param>
	public abstract void StartAnimation(OnFinishDelegate onFinish, bool isRec, bool autoSkip);

	/// <summary>
	/// 終了を通知する
	/// </summary>
	protected void OnFinish()
	{
		// The field is public and can be left unset, so finishing without a listener does nothing
		// here rather than throwing a NullReferenceException.
		if (onFinish != null) {
			// Every handler combined into the delegate runs in order, and an exception from one
			// stops the rest.
			onFinish ();
		}
	}
}
