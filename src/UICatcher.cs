/*
 * Turns touch input into pinch and drag callbacks for a target object. Pinch comes either from
 * EasyTouch events or, when EasyTouch is switched off, from its own two-finger tracking in Update.
 * Both routes pass through OnPinch, which scales the value by frame time. Drags arrive as NGUI
 * drag events and are measured in the target's local space, and the pinch flag blocks them while
 * two fingers are down.
 */
using UnityEngine;

public class UICatcher : MonoBehaviour {
	public delegate void OnPinchCallback(float scaleRate);
	public delegate void OnDragCallback(Vector2 delta);

	/// <summary>
	/// A touch point and its movement this frame, both converted into the target's local space.
	/// </summary>
	private class LocalTouch {
		public	Vector2			position;
		public	Vector2			deltaPosition;
	}

	public	OnPinchCallback		onPinch;
	public	OnDragCallback		onDrag;
	public	GameObject			trgetObject;
	private	bool				pinch = false;

	private Vector2				deltaPosition;
	private bool				enableEasyTouch = true;
	private	LocalTouch			ltouch0	= new LocalTouch();
	private	LocalTouch			ltouch1	= new LocalTouch();

	public void EnableEasyTouch(bool on) {
		this.enableEasyTouch = on;
	}

	/// <summary>
	/// Subscriptions are paired with OnDisable, so a disabled catcher receives no EasyTouch events.
	/// </summary>
	void OnEnable() {
		EasyTouch.On_Pinch += OnEasyPinch;
		EasyTouch.On_TouchDown2Fingers += OnEasyPinchStart;
		EasyTouch.On_TouchUp2Fingers += OnEasyPinchEnd;
	}

	void OnDisable() {
		EasyTouch.On_Pinch -= OnEasyPinch;
		EasyTouch.On_TouchDown2Fingers -= OnEasyPinchStart;
		EasyTouch.On_TouchUp2Fingers -= OnEasyPinchEnd;
	}

	void OnEasyPinch(Gesture gesture) {
		if (this.enableEasyTouch) {
			OnPinch(gesture.deltaPinch);
		}
	}

	void OnEasyPinchStart(Gesture gesture) {
		if (this.enableEasyTouch) {
			OnPinchStart();
		}
	}

	void OnEasyPinchEnd(Gesture gesture) {
		if (this.enableEasyTouch) {
			OnPinchEnd();
		}
	}

	void OnPinch(float delta) {
		// Multiplying by Time.deltaTime makes the rate depend on frame time as well as on finger
		// movement.
		var scaleRate = delta * Time.deltaTime;
		if (this.onPinch != null) {
			this.onPinch(scaleRate);
		}
	}

	void OnPinchStart() {
		if (!this.pinch) {
			this.pinch = true;
		}
	}

	void OnPinchEnd() {
		this.pinch = false;
	}

	void OnDragStart() {
		if (!this.pinch && this.trgetObject != null) {
			var temp = UICamera.currentCamera.ScreenToWorldPoint(UICamera.lastTouchPosition);
			// Records where the drag began, in target-local coordinates, as the reference for
			// every later OnDrag.
			this.deltaPosition = this.trgetObject.transform.InverseTransformPoint(temp);
		}
	}

	void OnDrag(Vector2 delta) {
		if (!this.pinch && this.trgetObject != null) {
			Vector2 dt;
			var temp = UICamera.currentCamera.ScreenToWorldPoint(UICamera.lastTouchPosition);
			Vector2 temp2 = this.trgetObject.transform.InverseTransformPoint(temp);
			// dt is the offset from the drag start point to the current touch, both in
			// target-local space.
			dt.x = temp2.x - this.deltaPosition.x;
			dt.y = temp2.y - this.deltaPosition.y;
				

			if (this.onDrag != null) {
				this.onDrag(dt);
			}
		}
	}

	void Update() {
		// Manual tracking runs only with EasyTouch off and a target set.
		if (this.enableEasyTouch || this.trgetObject == null) {
			return;
		}
		if (Input.touchCount == 2) {
			OnPinchStart();
			ConvertLocalTouch(ref this.ltouch0, Input.GetTouch(0));
			ConvertLocalTouch(ref this.ltouch1, Input.GetTouch(1));
			var s1 = this.ltouch0.position - this.ltouch0.deltaPosition;
			var s2 = this.ltouch1.position - this.ltouch1.deltaPosition;
			float l1 = (s1 - s2).magnitude;
			var s3 = (this.ltouch0.position - this.ltouch1.position).magnitude;
			// s1 and s2 are last frame's finger positions, so the result is twice the growth in
			// finger distance: from 100 to 110 units it is 20, and a closing pinch gives a
			// negative value.
			var pinch    = (l1 - s3) * -2f;
			OnPinch(pinch);
		} else if (this.pinch){
			OnPinchEnd();
		}
	}

	private void ConvertLocalTouch(ref LocalTouch lt, Touch touch) {
		lt.position       = ScreenToTargetLocalPosition(touch.position);
		lt.deltaPosition  = ScreenToTargetLocalPosition(touch.deltaPosition);
	}

	private Vector2 ScreenToTargetLocalPosition(Vector2 spt) {
		var worldPos  = UICamera.currentCamera.ScreenToWorldPoint(spt);
		return trgetObject.transform.InverseTransformPoint(worldPos);
	}
}
