using UnityEngine;

/// <summary>
/// A member slot of the party being edited, that its PartyDragIcon is dropped on. Dropping puts the
/// dragged data in the slot; a tap on the slot empties it.
/// </summary>
public abstract class PartyDropIcon : MonoBehaviour
{
	/// <summary>The drag icon whose targets this slot is among; set by that drag icon.</summary>
	[HideInInspector]
	public PartyDragIcon owner;

	/// <summary>Off, the slot takes no drop (the tutorial leaves one slot on).</summary>
	[HideInInspector]
	public bool isActive = true;

	public abstract object GetData();

	public abstract string GetID();

	public abstract void SetData(object data);

	/// <summary>
	/// NGUI: a drag ended over this slot.
	/// </summary>
	protected void OnDrop(GameObject go)
	{
		PartyDragIcon drag = (go != null) ? go.GetComponent<PartyDragIcon>() : null;
		if (drag != null && drag == owner && isActive)
		{
			drag.Drop(this);
		}
	}

	protected void OnClick()
	{
		if (owner != null && isActive && GetData() != null)
		{
			owner.Remove(this);
		}
	}
}
