/*
 * Flips a zoom flag on each tap, swaps the button sprite to match and reports the new value to
 * onTap.
 */
using UnityEngine;

namespace Shinkou
{
public class ZoomBtn : MonoBehaviour
{
	public delegate void OnTapCallback (bool zoom);

	[SerializeField] private	UISprite		sprite;

	/// <summary>
	/// Starts true; only the zoom setter writes the sprite name.
	/// </summary>
	private	bool	isZoom = true;

	public	OnTapCallback	onTap;

	public bool
	zoom
	{
		get { return isZoom; }
		set
		{
			isZoom = value;
			sprite.spriteName = isZoom ? "mark_btn_zoomout" : "mark_btn_zoomup";
		}
	}

	public void
	OnTap ()
	{
		zoom = !zoom;

		if (onTap != null)
			onTap(zoom);
	}
}

}
