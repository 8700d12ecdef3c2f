// Stand-in for NGUI's UIRect (NGUI, outside code): only the members the game's scripts call.
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
	public abstract float alpha { get; set; }
	/// <summary>Places and sizes the rectangle in its parent's space (x, y: bottom-left corner).</summary>
	public abstract void SetRect(float x, float y, float width, float height);
}
