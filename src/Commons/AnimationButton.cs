/*
 * Gives a button a press animation. On tap down it tweens the target's scale up by scaleX and
 * scaleY from its base size, and on release it tweens back; a color tween runs alongside when
 * configured. Awake hooks OnDown and OnUp into the required LongTap component once each. Init then
 * captures the base scale and default widget color and, with useDefault set, replaces the
 * inspector tuning with built-in values. The disable flag swaps the widget color to disableColor,
 * and the color tween's finish callback reapplies that state's color.
 */
using Commons;
using System;
using System.Linq;
using UnityEngine;

/// @file AnimationButton.cs
namespace Commons {
///
/// @ingroup Common
/// @brief ボタンアニメーション制御クラス
///
[RequireComponent(typeof(LongTap))]
public class AnimationButton : MonoBehaviour {

	#region Member variables
	private TweenScale _scale;
	private TweenColor _color;


	[SerializeField]
	private GameObject scaleTarget = null;		// ボタンアニメーションを適用するスケール対象オブジェクト
	[SerializeField]
	private GameObject colorTarget = null;		// ボタンアニメーションを適用するカラー対象オブジェクト

	/// 無効状態
	private bool _disable = false;

	private UIWidget _widget;

	// 押下時のスケール調整値
	[SerializeField]
	private float scaleX = 1.1f;
	[SerializeField]
	private float scaleY = 1.1f;
	/// <summary>
	/// Scale captured in Init; the press tween grows from it and release returns to it.
	/// </summary>
	private Vector3 _baseScale = Vector3.one;

	// 無効化、ロック状態のカラー
	[SerializeField]
	private Color disableColor = new Color(0.5f, 0.5f, 0.5f, 1.0f);

	private Color _defaultColor = Color.white;

	/// <summary>
	/// Ensures base scale and color are captured once, so a later call cannot record a mid-tween
	/// scale or a disabled color as the base.
	/// </summary>
	private bool _init = false;

	/// <summary>
	/// Resolved once from scaleTarget when set, otherwise from this object; colorTarget is not used
	/// here, so disabled coloring follows the scale target.
	/// </summary>
	private UIWidget widget {
		get {
			return _widget ?? (_widget = (scaleTarget != null ? scaleTarget.GetComponent<UIWidget>() : gameObject.GetComponent<UIWidget>()));
		}
	}

	// アニメーションカーブ
	[SerializeField, Header("Down")]
	private AnimationCurve downCurve = AnimationCurve.EaseInOut(0.0f, 0.0f, 1.0f, 1.0f);
	[SerializeField]
	private Color downColorFrom = new Color(1.0f, 1.0f, 1.0f, 0.0f);
	[SerializeField]
	private Color downColorTo = new Color(1.0f, 1.0f, 1.0f, 0.0f);
	[SerializeField]
	private AnimationCurve downColorCurve = AnimationCurve.EaseInOut(0.0f, 0.0f, 1.0f, 1.0f);
	[SerializeField]
	private float downDuration = 0.1f;	// 押下直後のボタンアニメーション時間
	[SerializeField, Header("Up")]
	private AnimationCurve upCurve = AnimationCurve.EaseInOut(0.0f, 0.0f, 1.0f, 1.0f);
	[SerializeField]
	private Color upColorFrom = new Color(1.0f, 1.0f, 1.0f, 1.0f);
	[SerializeField]
	private Color upColorTo = new Color(0.8f, 0.8f, 0.8f, 1.0f);
	[SerializeField]
	private AnimationCurve upColorCurve = AnimationCurve.EaseInOut(0.0f, 0.0f, 1.0f, 1.0f);
	[SerializeField]
	private float upDuration = 0.14f;	// 押下終了直後のボタンアニメーション時間

	[SerializeField]
	private bool useDefault = true;	// デフォルトのアニメーションカーブ値が適用されるか

	[SerializeField]
	private bool autoRegister = true;
	#endregion

	#region Methods
	///
	/// @brief	開始処理
	///
	private void Awake () {
		if (autoRegister) {
			LongTap longTap = GetComponent<LongTap> ();
			// onDown 重複チェック
			bool exist = false;
			// Equality is checked against a fresh callback for the same method, so entries already
			// added in the inspector or by other code are not registered twice.
			foreach (EventDelegate callback in longTap.onDown) {
				if (callback.Equals (new EventDelegate.Callback (this.OnDown))) {
					exist = true;
				}
			}
			if (!exist) {
				longTap.onDown.Add (new EventDelegate (this.OnDown));
			}
			// onUp 重複チェック
			exist = false;
			foreach (EventDelegate callback in longTap.onUp) {
				if (callback.Equals (new EventDelegate.Callback (this.OnUp))) {
					exist = true;
				}
			}
			if (!exist) {
				longTap.onUp.Add (new EventDelegate (this.OnUp));
			}
		}
		Init ();
	}

	private void Init() {
		if (_init) {
			return;
		}

		_baseScale = (scaleTarget != null ? scaleTarget.transform : transform).localScale;

		if (widget != null) {
			_defaultColor = widget.color;
		}

		// デフォルト値設定
		if (useDefault) {
			// These overwrite any inspector values, so the tuning fields only take effect with
			// useDefault off.
			scaleX = 1.05f;
			scaleY = 1.05f;
			disableColor = new Color(0.5f, 0.5f, 0.5f, 1.0f);

			downCurve = AnimationCurve.EaseInOut(0.0f, 0.0f, 1.0f, 1.0f);
			downColorCurve = AnimationCurve.EaseInOut(0.0f, 0.0f, 1.0f, 1.0f);
			downColorFrom = new Color(1.0f, 1.0f, 1.0f, 0.0f);
			downColorTo = new Color(1.0f, 1.0f, 1.0f, 0.0f);
			downDuration = 0.1f;

			upCurve = AnimationCurve.EaseInOut(0.0f, 0.0f, 1.0f, 1.0f);
			// The key at 0.6 with value 2 overshoots the release. With base 1 and scale 1.05, the
			// tween runs from 1.05 to 1, and at that key it reaches 1.05 + (1 − 1.05) × 2 = 0.95
			// before settling at 1.
			upCurve.AddKey (new Keyframe (0.6f, 2.0f, 0.0f, 0.0f));
			// The curve ends at 0 and holds 1 between 0.5 and 0.7, so the tint moves toward
			// upColorTo mid-tween and returns to upColorFrom at the end.
			upColorCurve = AnimationCurve.EaseInOut(0.0f, 0.0f, 1.0f, 0.0f);
			upColorCurve.AddKey (new Keyframe (0.5f, 1.0f, 0.0f, 0.0f));
			upColorCurve.AddKey (new Keyframe (0.7f, 1.0f, 0.0f, 0.0f));
			upColorFrom = new Color(1.0f, 1.0f, 1.0f, 1.0f);
			upColorTo = new Color(0.8f, 0.8f, 0.8f, 1.0f);
			upDuration = 0.14f;
		}
		_init = true;
	}

	/// <summary>
	/// ボタンの無効状態の取得
	/// </summary>
	public bool disable {
		get { return _disable; }
		set {
			// Init runs before the color change, so the default color is captured before
			// disableColor can replace it.
			_disable = value;
			Init ();
			if (widget != null) {
				widget.color = _disable ? disableColor : _defaultColor;
			}
		}
	}

	/// <summary>
	/// TweenScaleコンポーネントの取得
	/// </summary>
	/// <value>The tween scale.</value>
	private TweenScale tweenScale {
		get {
			if (_scale == null)
			{
				// Found on scaleTarget or this object, or added if absent. It is left disabled so
				// it only plays when OnDown or OnUp starts it, and it follows Time.timeScale.
				_scale = scaleTarget != null ? scaleTarget.GetComponent<TweenScale>() : gameObject.GetComponent<TweenScale>();
				if (_scale == null)
				{
					_scale = scaleTarget != null ? scaleTarget.AddComponent<TweenScale>() : gameObject.AddComponent<TweenScale>();
				}
				_scale.enabled = false;
				_scale.ignoreTimeScale = false;
			}
			return _scale;
		}
	}

	/// <summary>
	/// TweenColorコンポーネントの取得
	/// </summary>
	/// <value>The tween color.</value>
	private TweenColor tweenColor
	{
		get {
			if (_color == null)
			{
				_color = colorTarget != null ? colorTarget.GetComponent<TweenColor>() : gameObject.GetComponent<TweenColor>();
				if (_color == null)
				{
					_color = colorTarget != null ? colorTarget.AddComponent<TweenColor>() : gameObject.AddComponent<TweenColor>();
				}
				_color.enabled = false;
				_color.ignoreTimeScale = false;
				// TweenColor終了後に元色を適用させる様にする
				EventDelegate.Set(_color.onFinished, ResetColor);
			}
			return _color;
		}
	}

	/// <summary>
	/// 無効状態化
	/// </summary>
	private void OnDisable()
	{
		// Stops both tweens and snaps back to the base scale and the disable-state color, so a
		// press interrupted by deactivation doesn't leave the button enlarged or tinted.
		tweenScale.enabled = false;
		tweenColor.enabled = false;
		tweenScale.value = _baseScale;
		ResetColor ();
	}

	/// <summary>
	/// カラーを反映させます
	/// </summary>
	private void ResetColor() {
		disable = _disable;
	}

	/// <summary>
	/// 押下中
	/// </summary>
	public void OnDown() {
		TweenScale scale = tweenScale;
		scale.from = _baseScale;
		scale.to = new Vector3(_baseScale.x * scaleX, _baseScale.y * scaleY, _baseScale.z);
		scale.duration = downDuration;
		scale.animationCurve = downCurve;
		scale.ResetToBeginning ();
		scale.PlayForward ();
		// The color tween runs only when either endpoint has nonzero alpha; with the defaults both
		// down colors have alpha 0, so pressing changes scale only.
		if (downColorFrom.a != 0.0f || downColorTo.a != 0.0f) {
			TweenColor color = tweenColor;
			color.from = downColorFrom;
			color.to = downColorTo;
			color.duration = downDuration;
			color.animationCurve = downColorCurve;
			color.ResetToBeginning ();
			color.PlayForward ();
		}
	}

	/// <summary>
	/// 押下終了
	/// </summary>
	public void OnUp() {
		TweenScale scale = tweenScale;
		// Release starts from the fully pressed scale even if the down tween had not finished.
		scale.from = new Vector3(_baseScale.x * scaleX, _baseScale.y * scaleY, _baseScale.z);
		scale.to = _baseScale;
		scale.duration = upDuration;
		scale.animationCurve = upCurve;
		scale.ResetToBeginning ();
		scale.PlayForward ();
		if (upColorFrom.a != 0.0f || upColorTo.a != 0.0f) {
			TweenColor color = tweenColor;
			color.from = upColorFrom;
			color.to = upColorTo;
			color.duration = upDuration;
			color.animationCurve = upColorCurve;
			color.ResetToBeginning ();
			color.PlayForward ();
		}
	}
	#endregion
}
}
