using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The icon that follows the finger while a character or accessory is dragged from the list to a
/// member slot (dropTarget, in slot order). BeginDrag hands it the touch; the slot it is released
/// over gets the data, and a slot that already held the same card takes the target's old data, so
/// two slots swap.
/// </summary>
public abstract class PartyDragIcon : MonoBehaviour
{
	public delegate void OnChangeCallback(PartyDropIcon target);
	/// <summary>Something was dropped on target.</summary>
	public OnChangeCallback onDrop;
	/// <summary>target was emptied.</summary>
	public OnChangeCallback onRemove;

	[SerializeField]
	protected GameObject dragIcon;

	[SerializeField]
	protected List<PartyDropIcon> dropTarget = new List<PartyDropIcon>();

	protected virtual void Awake()
	{
		dragIcon.SetActive(false);
		foreach (var t in dropTarget)
		{
			t.owner = this;
		}
	}

	public abstract object GetData();

	public abstract string GetID();

	public abstract void InitIcon();

	/// <summary>
	/// Shows the icon at position (world) and takes over the current touch, so its drag and release
	/// come here and the drop goes to the slot under the finger.
	/// </summary>
	public void BeginDrag(Vector3 position)
	{
		InitIcon();
		dragIcon.SetActive(true);
		dragIcon.transform.position = position;
		if (UICamera.currentTouch != null)
		{
			UICamera.currentTouch.pressed = gameObject;
		}
	}

	void OnDrag(Vector2 delta)
	{
		if (dragIcon.activeSelf && UICamera.currentCamera != null)
		{
			dragIcon.transform.position = UICamera.currentCamera.ScreenToWorldPoint(UICamera.lastEventPosition);
		}
	}

	void OnPress(bool isDown)
	{
		// NGUI sends the drop after the release, and the data stays for it.
		if (!isDown)
		{
			dragIcon.SetActive(false);
		}
	}

	public void Drop(PartyDropIcon target)
	{
		object data = GetData();
		if (data == null || !dropTarget.Contains(target))
		{
			return;
		}
		string id = GetID();
		foreach (var t in dropTarget)
		{
			if (t != target && !string.IsNullOrEmpty(id) && t.GetID() == id)
			{
				t.SetData(target.GetData());
			}
		}
		target.SetData(data);
		dragIcon.SetActive(false);
		if (onDrop != null)
		{
			onDrop(target);
		}
	}

	public void Remove(PartyDropIcon target)
	{
		target.SetData(null);
		if (onRemove != null)
		{
			onRemove(target);
		}
	}

	/// <summary>
	/// The target at index (slot order) as T; null past the end.
	/// </summary>
	public T GetTarget<T>(int index) where T : PartyDropIcon
	{
		if (index < 0 || dropTarget.Count <= index)
		{
			return null;
		}
		return dropTarget[index].GetComponent<T>();
	}

	/// <summary>
	/// Leaves only the target at index taking drops (the tutorial's guided drag).
	/// </summary>
	public void SetOnlyActiveTarget(int index)
	{
		for (int i = 0; i < dropTarget.Count; i++)
		{
			dropTarget[i].isActive = (i == index);
		}
	}
}
