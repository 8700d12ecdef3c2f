// Stand-in for NGUI's UIPanel (NGUI, outside code): only the members the game's scripts call.
// The clip region (center x, y and size z, w) and the clip offset are kept; nothing is drawn.
using UnityEngine;

public class UIPanel : UIRect
{
	[SerializeField] float mAlpha = 1f;
	[SerializeField] int mDepth = 0;
	[SerializeField] int mSortingOrder = 0;
	[SerializeField] Vector2 mClipOffset = Vector2.zero;
	[SerializeField] Vector4 mClipRange = Vector4.zero;

	public override float alpha { get { return mAlpha; } set { mAlpha = Mathf.Clamp01(value); } }
	public int depth { get { return mDepth; } set { mDepth = value; } }
	public int sortingOrder { get { return mSortingOrder; } set { mSortingOrder = value; } }
	public Vector2 clipOffset { get { return mClipOffset; } set { mClipOffset = value; } }
	public Vector4 baseClipRegion { get { return mClipRange; } set { mClipRange = value; } }

	/// <summary>The clip size, or the root's size when the panel does not clip.</summary>
	Vector2 GetViewSize()
	{
		if (mClipRange.z > 0f && mClipRange.w > 0f) return new Vector2(mClipRange.z, mClipRange.w);
		var root = NGUITools.FindInParents<UIRoot>(gameObject);
		return root != null ? new Vector2(root.manualWidth, root.manualHeight) : new Vector2(1280f, 720f);
	}
	/// <summary>The window: center (clip region moved by the clip offset) and size.</summary>
	public Vector4 finalClipRegion
	{
		get { var size = GetViewSize(); return new Vector4(mClipRange.x + mClipOffset.x, mClipRange.y + mClipOffset.y, size.x, size.y); }
	}
	public float width { get { return GetViewSize().x; } }

	public override void SetRect(float x, float y, float width, float height)
	{
		mClipRange = new Vector4(x + width * 0.5f - mClipOffset.x, y + height * 0.5f - mClipOffset.y, width, height);
	}
}
