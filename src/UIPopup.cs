using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// ポップアップウィンドウの基礎クラス
/// </summary>
public class UIPopup : MonoBehaviour 
{
	/// <summary>
	/// 閉じた時のコールバックデリゲート
	/// </summary>
	public delegate void Callback(object param);

	/// <summary>
	/// 閉じた時のコールバック
	/// </summary>
	protected Callback onClose = null;

	/// <summary>
	/// 閉じた時のコールバックパラメータ
	/// </summary>
	protected object param;

	/// <summary>
	/// ポップアップに使用する Tween
	/// </summary>
	[SerializeField]
	protected List<UITweener> tweens = new List<UITweener>();

	/// <summary>
	/// 表示
	/// </summary>
	public virtual void Show (Callback callback) 
	{
		// Clear the parameter left by the previous close so a callback fired without Close does
		// not receive an old value.
		onClose = callback;
		param = null;

		this.gameObject.SetActive( true );
		foreach( UITweener t in tweens )
		{
			if( t != null )
				t.enabled = false;
		}
		
	}

	/// <summary>
	/// ウィンドウを閉じる
	/// </summary>
	public void Hide (GameObject obj) 
	{
		// The close parameter is the pressed object's name, or null when no object is given.
		Close( obj != null ? obj.name : null );
	}
	
	/// <summary>
	/// ウィンドウを閉じる
	/// </summary>
	public void Close( object obj ) 
	{
		param = obj;
		// An inactive popup is only given the parameter and the callback, so SetActive is never
		// called again.
		if( !this.gameObject.activeSelf ) {

			// 非表示のときは閉じる処理が走らないので、ここでコールバックを呼ぶ.
			if ( onClose != null ) onClose(param);

			return;
		}

		OnPopupFinished();
	}

	/// <summary>
	/// ウィンドウを閉じた
	/// </summary>
	protected virtual void OnPopupFinished()
	{
		// Deactivate before the callback, so a callback that calls Show again leaves the popup
		// visible.
		this.gameObject.SetActive( false );
		
		if( onClose != null )
			onClose( param );
	}
}
