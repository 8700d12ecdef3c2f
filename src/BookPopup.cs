using System.Collections.Generic;
using UnityEngine;
using BookData;

/// <summary>
/// bookポップアップアダプター
/// </summary>
public class BookPopup : MonoBehaviour {

	/// <summary>
	/// ポップアップのトゥイーン
	/// </summary>
	/// <value>The tween.</value>
	public TweenPosition Tween
	{
		// Returns null when this object has no TweenPosition.
		get { return this.gameObject.GetComponent<TweenPosition>(); }
	}

	/// <summary>
	/// 受信して、以降の処理をするかを判定する
	/// </summary>
	/// <returns><c>true</c>, if receive was oned, <c>false</c> otherwise.</returns>
	/// <param name="loader">Loader.</param>
	/// <param name="data">Data.</param>
	public virtual bool OnReceive(AssetBundleLoader loader, IDictionary<string, object> data){ return false; }

	/// <summary>
	/// アセット配置
	/// </summary>
	/// <param name="loader">Loader.</param>
	public virtual void OnLoadAsset(AssetBundleLoader loader){}

	/// <summary>
	/// ポップアップ活性化
	/// </summary>
	public virtual void OnActive(){}
}
