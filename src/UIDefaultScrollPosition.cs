using UnityEngine;

/// <summary>
/// Starts its scroll list at a chosen child: on Start the UICenterOnChild on its object centres on
/// child number position.
/// </summary>
public class UIDefaultScrollPosition : MonoBehaviour {

	/// <summary>The index of the child shown first.</summary>
	public int position = 0;

	private void Start() {
		UICenterOnChild center = GetComponent<UICenterOnChild>();
		if (center != null && 0 <= position && position < transform.childCount) {
			center.CenterOn(transform.GetChild(position));
		}
	}
}
