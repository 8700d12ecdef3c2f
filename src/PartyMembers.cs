/*
 * Owns the slot views and a shared character icon asset. Masters are queued with AddLoad and
 * loaded with StartLoad, then OnLoadAsset initializes each slot with a 1-based index.
 * SelectedIndex gives the first slot whose toggle is on, or 0 if none is.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PartyMembers : MonoBehaviour
{
	[SerializeField]
	private List<PartyMemberUI> members;

	[SerializeField]
	private AssetBundleLoader loader;

	private CharacterIconAsset _iconAsset;

	private CharacterIconAsset iconAsset
	{
		get
		{
			if (this._iconAsset == null)
			{
				// Created on first use so that AddLoad works before any load has started.
				this._iconAsset = new CharacterIconAsset(this.loader);
			}
			return this._iconAsset;
		}
	}

	public int SelectedIndex
	{
		get
		{
			foreach (PartyMemberUI current in this.members)
			{
				if (current.IsSelect)
				{
					return current.Index;
				}
			}
			return 0;
		}
	}

	public void AddLoad(long mid)
	{
		this.iconAsset.AddLoadMasterId(mid);
	}

	public void StartLoad()
	{
		this.loader.Load(true);
	}

	public void OnLoadAsset()
	{
		for (int i = 0; i < this.members.Count; i++)
		{
			PartyMemberUI partyMemberUI = this.members[i];
			// i + 1 matches the 1-based slot keys used by PartyMemberData.
			partyMemberUI.Init(i + 1, this.iconAsset);
		}
	}

	public void Reset()
	{
		using (List<PartyMemberUI>.Enumerator enumerator = this.members.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				PartyMemberUI current = enumerator.Current;
				// Clears only what the slots show and leaves PartyMemberData unchanged.
				current.SetMember(null);
			}
		}
	}
}
