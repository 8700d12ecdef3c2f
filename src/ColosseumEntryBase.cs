using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base of the entry panels of the party screen (BattleTeam): each builds its own entry request,
/// queues and loads its assets from the reply, and tells which party and tickets the battle uses.
/// </summary>
public abstract class ColosseumEntryBase : MonoBehaviour
{
	/// <summary>
	/// The party screen that shows this panel; set before the entry request is sent.
	/// </summary>
	[HideInInspector]
	public BattleTeam parent;

	/// <summary>
	/// What the colosseum top asked for (select or random entry).
	/// </summary>
	[HideInInspector]
	public ColosseumData.EntryBootParam entryParam;

	public abstract ProtocolService.DefaultService CreateRequest();

	public abstract void AddAssets(AssetBundleLoader loader, IDictionary<string, object> data);

	public abstract void LoadAssets(AssetBundleLoader loader);

	public abstract string GetTicketMessage();

	/// <summary>
	/// True when the battle is paid with energy instead of tickets.
	/// </summary>
	public virtual bool IsUseEnergy()
	{
		return false;
	}

	public abstract ColosseumData.Party GetPartyData();

	public virtual int GetPid()
	{
		return GetPartyData().pid;
	}
}
