/*
 * Turns drags over a panel into swipe callbacks and an icon-drag callback, and slides the panel in
 * or out with a position tween. A press records the pointer in panel-local space. Each drag
 * measures the offset from that point, nudges or squashes the panel in proportion, and fires
 * onPrev, onNext or onDrag once a threshold is crossed. Drags come from the panel itself, with no
 * icon, or from a child IconDragObject. Right and Left lock input through isEnable until
 * OnAnimationFinished unlocks it.
 */
using UnityEngine;
using System.Collections.Generic;

public class IconDragPanel : MonoBehaviour {
	public UIWidget widget { get; private set; }
	public TweenPosition tween { get; private set; }

	/// <summary>
	/// Panel-local distances a drag must cover vertically (dragThreshold) or horizontally
	/// (scrollThreshold) before onDrag or onPrev/onNext fires.
	/// </summary>
	[SerializeField]
	private float dragThreshold = 110f;
	[SerializeField]
	private float scrollThreshold = 110f;
	[SerializeField]
	public bool scaleAnim = false;
	[SerializeField]
	public bool positionAnim = false;
	[Range(0f, 1.5f)]
	public float animRate = 0.05f;
	[SerializeField]
	public List<GameObject> icons = new List<GameObject>();

	public delegate void OnTouchEvent(IconDragPanel panel, IconInterface icon);
	public OnTouchEvent onDrag;
	public OnTouchEvent onPrev;
	public OnTouchEvent onNext;

	/// <summary>
	/// False while a slide tween runs; Drag, DragEnd, Right and Left do nothing until
	/// OnAnimationFinished sets it back.
	/// </summary>
	private bool isEnable = true;
	private Vector3 dragStartPos = Vector3.zero;

	void Awake() {
		widget = gameObject.GetComponent<UIWidget>();
		tween = gameObject.GetComponent<TweenPosition>();
		if (tween == null) {
			tween = gameObject.AddComponent<TweenPosition>();
		}
		tween.enabled = false;
		// Clearing first leaves OnAnimationFinished as the only finish handler of a reused
		// TweenPosition.
		tween.onFinished.Clear();
		EventDelegate.Add(tween.onFinished, OnAnimationFinished);
	}

	public void Right(bool forward = true) {
		if (isEnable == false) return;
		gameObject.SetActive(true);
		isEnable = false;
		if (forward) {
			tween.from = new Vector3(-widget.width, 0, 0);
			tween.to = Vector3.zero;
		} else {
			// Slides out from where a drag left the panel to one full width right; the non-zero
			// target makes OnAnimationFinished deactivate the panel.
			tween.from = transform.localPosition;
			tween.to = new Vector3(widget.width, 0, 0);
		}
		tween.duration = 0.1f;
		tween.ResetToBeginning();
		tween.PlayForward();
	}

	public void Left(bool forward = true) {
		if (isEnable == false) return;
		gameObject.SetActive(true);
		isEnable = false;
		if (forward) {
			tween.from = new Vector3(widget.width, 0, 0);
			tween.to = Vector3.zero;
		} else {
			tween.from = transform.localPosition;
			tween.to = new Vector3(-widget.width, 0, 0);
		}
		tween.duration = 0.1f;
		tween.ResetToBeginning();
		tween.PlayForward();
	}

	public void OnAnimationFinished() {
		isEnable = true;
		transform.localScale = Vector3.one;
		if (tween.to != Vector3.zero) {
			gameObject.SetActive(false);
		}
	}

	private void OnDrag(Vector2 delta) {
		if (gameObject.activeSelf) {
			Drag(null);
		}
	}

	private void OnPress(bool isDown) {
		if (gameObject.activeSelf) {
			if (isDown) {
				DragStart(null);
			} else {
				DragEnd(null);
			}
		}
	}

	public void DragStart(IconDragObject obj) {
		transform.localScale = Vector3.one;
		Vector3 pos = UICamera.currentCamera.ScreenToWorldPoint(UICamera.lastEventPosition);
		dragStartPos = transform.InverseTransformPoint(pos);
	}

	public void Drag(IconDragObject obj) {
		if (!isEnable) return;

		IconInterface icon = (obj != null) ? obj.GetComponent<IconInterface>() : null;
		Vector3 pos = UICamera.currentCamera.ScreenToWorldPoint(UICamera.lastEventPosition);
		pos = transform.InverseTransformPoint(pos) - dragStartPos;
		float rateX = Mathf.Clamp(pos.x / scrollThreshold, -1f, 1f);
		float rateY = Mathf.Clamp(pos.y / dragThreshold, -1f, 1f);
		// With animRate 0.05, a 60-unit drag against threshold 110 gives rateX about 0.545 and
		// rate about 0.027, so w is about 5.5 on a 400-wide widget.
		float rate = Mathf.Lerp(0f, animRate, Mathf.Abs(rateX));
		float w = widget.width * rate / 2f;
		Vector3 off = Vector3.zero;
		if (positionAnim) {
			off.x += (rateX > 0f) ? w : -w;
		}
		if (scaleAnim) {
			// With both animations on, the offset is applied twice.
			off.x += (rateX > 0f) ? w : -w;
			transform.localScale = new Vector3(1f - rate, 1f, 1f);
		}
		transform.localPosition = off;
		// These fire on every drag event past the threshold while isEnable stays true.
		if (rateX >= 1f) {
			if (onPrev != null) {
				onPrev(this, icon);
			}
		} else if (rateX <= -1f) {
			if (onNext != null) {
				onNext(this, icon);
			}
		} else if (rateY >= 1f && icon != null) {
			transform.localPosition = Vector3.zero;
			transform.localScale = Vector3.one;
			if (onDrag != null) {
				onDrag(this, icon);
			}
		}
	}

	public void DragEnd(IconDragObject obj) {
		if (!isEnable) return;
		transform.localPosition = Vector3.zero;
		transform.localScale = Vector3.one;
	}
}
