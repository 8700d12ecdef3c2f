// Stand-in for NGUI's UIDragDropItem (NGUI, outside code): only the members the game's scripts call
// and override. A press then drag starts a drag (OnDragDropStart); the release ends it on the object
// under the finger (OnDragDropRelease).
using UnityEngine;

public class UIDragDropItem : MonoBehaviour
{
	public bool interactable = true;

	protected Transform mTrans;
	protected bool mDragging = false;

	protected virtual void Awake() { mTrans = transform; }
	protected virtual void Start() { }

	protected virtual void OnPress(bool isPressed)
	{
		if (!interactable) return;
		if (!isPressed && mDragging) StopDragging(UICamera.hoveredObject);
	}

	protected virtual void OnDragStart()
	{
		if (!interactable || !enabled || mDragging) return;
		mDragging = true;
		OnDragDropStart();
	}

	protected virtual void OnDrag(Vector2 delta)
	{
		if (!interactable || !mDragging || !enabled) return;
		mTrans.localPosition += (Vector3)delta;
	}

	protected virtual void OnDragEnd()
	{
		if (mDragging) StopDragging(UICamera.hoveredObject);
	}

	void StopDragging(GameObject surface)
	{
		mDragging = false;
		OnDragDropRelease(surface);
	}

	protected virtual void OnDragDropStart() { }
	protected virtual void OnDragDropRelease(GameObject surface) { }
}
