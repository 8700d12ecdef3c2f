/*
 * Binds one sort toggle to a sort type, and greys it out by showing a cover sprite and turning off
 * its collider.
 */
using UnityEngine;

public class PresentSortButtonType : MonoBehaviour
{
	public PresentSortMenu.TYPE type;
	public UIToggle toggle;
	public UISprite disableSprite;
	public BoxCollider collider;

	public void Set(PresentSortMenu.TYPE type)
	{
		if (toggle)
		{
			toggle.Set(this.type == type);
		}
	}

	public void DisableButton(bool disable) {
		this.disableSprite.gameObject.SetActive(disable);
		this.collider.enabled = !disable;
	}
}
