/*
 * Forwards press, release and drag events from this icon to the IconDragPanel on its parent,
 * passing itself so the panel can read it.
 */
using UnityEngine;

public class IconDragObject : MonoBehaviour {
	private IconDragPanel dragPanel;

	void Awake() {
		dragPanel = transform.parent.GetComponent<IconDragPanel>();
	}

	void OnDrag(Vector2 delta) {
		if (dragPanel != null && gameObject.activeSelf) {
			dragPanel.Drag(this);
		}
	}

	void OnPress(bool isDown) {
		if (dragPanel != null && gameObject.activeSelf) {
			if (isDown) {
				dragPanel.DragStart(this);
			} else {
				dragPanel.DragEnd(this);
			}
		}
	}
}
