/*
 * View for one party slot, bound to the shared PartyMemberData at its Index. It redraws whenever
 * the data notifies observers, turns its toggle on when it is the data's EmptyIndex, and removes
 * its member when its icon is clicked.
 */
using System;
using UnityEngine;

public class PartyMemberUI : MonoBehaviour
{
	[SerializeField]
	private UIToggle toggle;

	[SerializeField]
	private CharacterIconBase icon;

	[SerializeField]
	private PartyMemberData data;

	private CharacterIconAsset asset;

	public bool IsSelect
	{
		get
		{
			return this.toggle.value;
		}
	}

	public int Index
	{
		get;
		private set;
	}

	public void Init(int index, CharacterIconAsset asset)
	{
		this.Index = index;
		this.asset = asset;
		// Each call to Init adds another handler to observer.
		this.data.observer += new PartyMemberData.ChangeSelectValue(this.OnChangeMember);
		this.OnChangeMember();
	}

	public void OnClickIcon(CharacterIconBase icon)
	{
		this.data.Remove(this.Index);
	}

	public void OnChangeMember()
	{
		this.SetMember(this.data.GetData(this.Index));
		// The toggle shows which slot the next pick will fill.
		this.toggle.Set(this.data.EmptyIndex == this.Index, true);
	}

	public void SetMember(CharacterIconBase.Data data)
	{
		if (data != null)
		{
			// Clears select on a new Data object, so the slot icon shows no selection number while
			// the stored entry keeps its slot.
			CharacterIconBase.Data data2 = new CharacterIconBase.Data(data);
			data2.select = 0;
			this.icon.Init(data2, this.asset, null);
			this.icon.onClickCallback = new CharacterIconBase.OnClickCallback(this.OnClickIcon);
		}
		else
		{
			this.icon.Init(null, this.asset, null);
			this.icon.onClickCallback = new CharacterIconBase.OnClickCallback(this.OnClickIcon);
		}
	}
}
