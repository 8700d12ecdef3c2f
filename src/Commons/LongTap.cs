using System.Collections.Generic;
using UnityEngine;

/// @file LongTap.cs
namespace Commons {
///
/// @ingroup Common
/// @brief タップ・長押し判定ボタン
///
/// Takes the OnPress/OnClick messages that UICamera sends to its object: a press runs onDown, the
/// release runs onUp, and a click runs onTap. Holding for expireTime seconds is a long tap: it sends
/// OnLongTap to the object's components (the icons' OnLongTap), and the click that follows the
/// release is then not a tap.
///
public class LongTap : MonoBehaviour {

	#region Member variables
	public List<EventDelegate> onTap = new List<EventDelegate>();		// タップ
	public List<EventDelegate> onDown = new List<EventDelegate>();		// 押下
	public List<EventDelegate> onUp = new List<EventDelegate>();		// 押下終了

	/// 長押しと判定するまでの時間(秒)
	public float expireTime = 0.5f;
	/// Kept for the icons' button parameters; no caller gives it a meaning to act on.
	public float infoDuration = 0f;
	/// 長押しを無効にする(長く押してもタップになる)
	[HideInInspector]
	public bool disableLongTap = false;
	/// タップ時にSEを鳴らすか
	[HideInInspector]
	public bool isEnableToPlaySE = true;

	// タップ時のSE (Title plays "79" for its own tap-to-start)
	[SerializeField]
	private string tapSE = "79";

	private bool _isEnabled = true;
	private AnimationButton _animationButton;

	private bool pressed = false;
	private bool longTapped = false;
	private float pressTime = 0f;
	private Vector3 touchPos = Vector3.zero;
	private UICamera.MouseOrTouch touch = null;
	#endregion

	#region Properties
	/// <summary>
	/// Off, the button takes no press or tap, and its AnimationButton (if any) shows it disabled.
	/// </summary>
	public bool isEnabled {
		get { return _isEnabled; }
		set {
			_isEnabled = value;
			if (_animationButton == null) {
				_animationButton = GetComponent<AnimationButton>();
			}
			if (_animationButton != null) {
				_animationButton.disable = !value;
			}
		}
	}

	/// 押下した位置(スクリーン座標)
	public Vector3 TouchPos {
		get { return touchPos; }
	}

	/// 押下したタッチ
	public UICamera.MouseOrTouch Touch {
		get { return touch; }
	}
	#endregion

	#region Methods
	private void OnPress(bool isDown) {
		if (isDown) {
			if (!enabled || !_isEnabled) {
				return;
			}
			pressed = true;
			longTapped = false;
			pressTime = Time.realtimeSinceStartup;
			touch = UICamera.currentTouch;
			touchPos = UICamera.lastEventPosition;
			EventDelegate.Execute(onDown);
		} else if (pressed) {
			// A press that began is always ended, so the button animation returns to rest.
			pressed = false;
			EventDelegate.Execute(onUp);
		}
	}

	private void OnClick() {
		if (!enabled || !_isEnabled) {
			return;
		}
		// The release of a long tap is not a tap.
		if (longTapped) {
			longTapped = false;
			return;
		}
		if (isEnableToPlaySE && !string.IsNullOrEmpty(tapSE)) {
			MonoSingleton<SoundManager>.instance.PlaySE(tapSE);
		}
		EventDelegate.Execute(onTap);
	}

	private void Update() {
		if (pressed && !longTapped && !disableLongTap && _isEnabled && expireTime <= Time.realtimeSinceStartup - pressTime) {
			longTapped = true;
			SendMessage("OnLongTap", SendMessageOptions.DontRequireReceiver);
		}
	}

	private void OnDisable() {
		pressed = false;
		longTapped = false;
	}
	#endregion
}
}
