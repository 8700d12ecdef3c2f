/*
 * Shared list of selected characters, keyed by slot number from 1 to maxSelectNum. It tracks
 * EmptyIndex, the slot the next pick should fill, and calls observer after every change so the
 * slot views can redraw.
 */
using System.Collections.Generic;
using UnityEngine;

public class PartyMemberData : MonoBehaviour
{
	public delegate void ChangeSelectValue();

	private Dictionary<int, CharacterIcon.Data> _selectData;

	[SerializeField]
	private int maxSelectNum = 5;

	public event PartyMemberData.ChangeSelectValue observer;

	private Dictionary<int, CharacterIcon.Data> selectData
	{
		get
		{
			if (this._selectData == null)
			{
				// Created on first use, with room for maxSelectNum entries.
				this._selectData = new Dictionary<int, CharacterIcon.Data>(this.maxSelectNum);
			}
			return this._selectData;
		}
	}

	public int EmptyIndex
	{
		get;
		set;
	}

	public void Reset()
	{
		// Slots are 1-based, and Reset makes every slot a key holding null.
		for (int i = 1; i <= this.maxSelectNum; i++)
		{
			this.selectData[i] = null;
		}
		this.SearchEmptyIndex();
		if (this.observer != null)
		{
			this.observer();
		}
	}

	public void Add(CharacterIcon.Data data)
	{
		// data.select is the target slot, and slots above maxSelectNum are ignored.
		if (data.select > this.maxSelectNum)
		{
			return;
		}
		this.selectData[data.select] = data;
		this.SearchEmptyIndex();
		if (this.observer != null)
		{
			this.observer();
		}
	}

	public void Remove(int index)
	{
		if (!this.selectData.ContainsKey(index))
		{
			return;
		}
		this.selectData[index] = null;
		// Sets the freed slot as EmptyIndex directly instead of searching, so the next pick fills
		// the slot just cleared.
		this.EmptyIndex = index;
		if (this.observer != null)
		{
			this.observer();
		}
	}

	public CharacterIcon.Data GetData(int index)
	{
		if (!this.selectData.ContainsKey(index))
		{
			return null;
		}
		return this.selectData[index];
	}

	public int GetIndex(CharacterIcon.Data data)
	{
		using (Dictionary<int, CharacterIcon.Data>.Enumerator enumerator = this.selectData.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				KeyValuePair<int, CharacterIcon.Data> current = enumerator.Current;
				if (data == current.Value)
				{
					return current.Key;
				}
			}
		}
		// Gives 0 when the object is not stored in any slot.
		return 0;
	}

	private void SearchEmptyIndex()
	{
		// Looks for the first null slot in the dictionary's enumeration order. If every slot is
		// full, it keeps the previous EmptyIndex. For example, with slots 1 and 2 filled and 3
		// null it gives 3, and with all slots filled it stays unchanged.
		int emptyIndex = this.EmptyIndex;
		this.EmptyIndex = -1;
		using (Dictionary<int, CharacterIcon.Data>.Enumerator enumerator = this.selectData.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				KeyValuePair<int, CharacterIcon.Data> current = enumerator.Current;
				if (current.Value == null)
				{
					this.EmptyIndex = current.Key;
					break;
				}
			}
		}
		if (this.EmptyIndex == -1)
		{
			this.EmptyIndex = emptyIndex;
		}
	}

	public List<CharacterIcon.Data> GetSelectedData()
	{
		List<CharacterIcon.Data> list = new List<CharacterIcon.Data>();
		// Non-null entries only, so the result may be shorter than maxSelectNum.
		using (Dictionary<int, CharacterIcon.Data>.ValueCollection.Enumerator enumerator = this.selectData.Values.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				CharacterIcon.Data current = enumerator.Current;
				if (current != null)
				{
					list.Add(current);
				}
			}
		}
		return list;
	}
}
