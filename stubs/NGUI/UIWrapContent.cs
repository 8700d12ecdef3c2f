// Stand-in for NGUI's UIWrapContent (NGUI, outside code): only the members the game's scripts call
// and what subclasses build on. Children are laid out itemSize apart along the scroll view's axis;
// as the panel scrolls, the ones that leave the window wrap to the other end, and onInitializeItem
// is told each child's place (wrapIndex) and the item it now shows (realIndex).
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UIWrapContent : MonoBehaviour
{
	public delegate void OnInitializeItem(GameObject go, int wrapIndex, int realIndex);

	public int itemSize = 100;
	/// <summary>The real indices allowed; equal = no limit.</summary>
	public int minIndex = 0;
	public int maxIndex = 0;
	public OnInitializeItem onInitializeItem;

	protected Transform mTrans;
	protected UIPanel mPanel;
	protected UIScrollView mScroll;
	protected bool mHorizontal = false;
	protected bool mFirstTime = true;
	protected List<Transform> mChildren = new List<Transform>();
	Vector2 mLastClipOffset;

	protected virtual void Start()
	{
		SortBasedOnScrollMovement();
		WrapContent();
		mFirstTime = false;
	}

	protected virtual void LateUpdate()
	{
		if (mPanel != null && mPanel.clipOffset != mLastClipOffset) WrapContent();
	}

	/// <summary>Orders the children by their place along the axis and lays them out from 0.</summary>
	public virtual void SortBasedOnScrollMovement()
	{
		CacheScrollView();
		mChildren = Children();
		mChildren = mHorizontal ? mChildren.OrderBy(t => t.localPosition.x).ToList() : mChildren.OrderByDescending(t => t.localPosition.y).ToList();
		ResetChildPositions();
	}

	public virtual void SortAlphabetically()
	{
		CacheScrollView();
		mChildren = Children().OrderBy(t => t.name, System.StringComparer.Ordinal).ToList();
		ResetChildPositions();
	}

	List<Transform> Children()
	{
		var list = new List<Transform>();
		for (int i = 0; i < mTrans.childCount; i++) list.Add(mTrans.GetChild(i));
		return list;
	}

	/// <summary>Finds the panel and scroll view above; without a scroll view the content runs vertically.</summary>
	protected bool CacheScrollView()
	{
		mTrans = transform;
		mPanel = NGUITools.FindInParents<UIPanel>(gameObject);
		mScroll = mPanel != null ? NGUITools.Get<UIScrollView>(mPanel) : null;
		mHorizontal = mScroll != null && mScroll.movement == UIScrollView.Movement.Horizontal;
		return mScroll != null;
	}

	protected virtual void ResetChildPositions()
	{
		for (int i = 0; i < mChildren.Count; i++)
		{
			var t = mChildren[i];
			t.localPosition = mHorizontal ? new Vector3(i * itemSize, 0f, 0f) : new Vector3(0f, -i * itemSize, 0f);
			UpdateItem(t, i);
		}
	}

	bool Allowed(int realIndex) { return minIndex == maxIndex || minIndex <= realIndex && realIndex <= maxIndex; }

	/// <summary>Moves the children that left the panel's window to the other end (within the allowed indices).</summary>
	public virtual void WrapContent()
	{
		if (mTrans == null) CacheScrollView();
		if (mPanel == null || mChildren.Count == 0) return;
		mLastClipOffset = mPanel.clipOffset;
		var clip = mPanel.baseClipRegion;
		if ((mHorizontal ? clip.z : clip.w) <= 0f) return;
		// The window's center in this content's space.
		Vector2 center = mTrans.InverseTransformPoint(mPanel.transform.TransformPoint(new Vector3(clip.x + mLastClipOffset.x, clip.y + mLastClipOffset.y)));
		float extents = itemSize * mChildren.Count * 0.5f;
		for (int i = 0; i < mChildren.Count; i++)
		{
			var t = mChildren[i];
			var pos = t.localPosition;
			float distance = mHorizontal ? pos.x - center.x : pos.y - center.y;
			float shift = 0f;
			if (distance < -extents) shift = extents * 2f;
			else if (distance > extents) shift = -extents * 2f;
			if (shift != 0f)
			{
				if (mHorizontal) pos.x += shift; else pos.y += shift;
				if (!Allowed(RealIndex(pos))) continue;
				t.localPosition = pos;
				UpdateItem(t, i);
			}
			else if (mFirstTime) UpdateItem(t, i);
		}
	}

	int RealIndex(Vector3 pos)
	{
		return Mathf.RoundToInt((mHorizontal ? pos.x : pos.y) / itemSize);
	}

	/// <summary>Tells onInitializeItem which item the child shows (vertically the real index counts down from 0, as in NGUI).</summary>
	protected virtual void UpdateItem(Transform item, int index)
	{
		if (onInitializeItem != null) onInitializeItem(item.gameObject, index, RealIndex(item.localPosition));
	}
}
