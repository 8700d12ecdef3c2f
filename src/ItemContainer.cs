using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One row of a recycled scroll list: a plain object holding a few items (icons or list frames)
/// side by side. The lists build a handful of rows with Create and AddItem and refill them as they
/// scroll, reaching the items by index with Item or all at once with Items.
/// </summary>
public class ItemContainer : MonoBehaviour
{
	/// <summary>
	/// Where the items sit against the row's origin: Center puts their middle on it, Top hangs
	/// them below it (list rows of varying height).
	/// </summary>
	public UIWidget.Pivot pivot = UIWidget.Pivot.Center;

	/// <summary>
	/// Height of one item; icons are laid out in squares of this size.
	/// </summary>
	public float itemHeight = 120f;

	private List<GameObject> items = new List<GameObject>();

	/// <summary>
	/// A new empty row under parent, on its layer.
	/// </summary>
	public static ItemContainer Create(GameObject parent)
	{
		GameObject go = new GameObject("ItemContainer");
		go.layer = parent.layer;
		go.transform.SetParent(parent.transform, false);
		go.transform.localPosition = Vector3.zero;
		go.transform.localRotation = Quaternion.identity;
		go.transform.localScale = Vector3.one;
		return go.AddComponent<ItemContainer>();
	}

	public int Count
	{
		get { return items.Count; }
	}

	/// <summary>
	/// Instantiates prefab under parent as the row's next item and returns its T.
	/// </summary>
	public T AddItem<T>(GameObject parent, GameObject prefab) where T : Component
	{
		GameObject go = NGUITools.AddChild(parent, prefab);
		items.Add(go);
		return go.GetComponent<T>();
	}

	public T Item<T>(int index) where T : Component
	{
		return items[index].GetComponent<T>();
	}

	/// <summary>
	/// The row's items that carry a T, in order.
	/// </summary>
	public IList<T> Items<T>() where T : Component
	{
		List<T> list = new List<T>();
		foreach (GameObject go in items)
		{
			T item = go.GetComponent<T>();
			if (item != null)
			{
				list.Add(item);
			}
		}
		return list;
	}

	/// <summary>
	/// Lays the items out left to right, centred on the row: each takes its widget's width, or
	/// itemHeight when it has no widget.
	/// </summary>
	public void ResetPosition()
	{
		List<float> widths = new List<float>();
		float total = 0f;
		foreach (GameObject go in items)
		{
			UIWidget widget = go.GetComponent<UIWidget>();
			float w = widget != null ? widget.width : itemHeight;
			widths.Add(w);
			total += w;
		}
		float y = pivot == UIWidget.Pivot.Top ? -itemHeight * 0.5f : 0f;
		float x = -total * 0.5f;
		for (int i = 0; i < items.Count; i++)
		{
			items[i].transform.localPosition = new Vector3(x + widths[i] * 0.5f, y, 0f);
			x += widths[i];
		}
	}
}
