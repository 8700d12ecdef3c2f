using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The party screen before a colosseum battle: shows the entry panel for the entry type, sends the
/// battle request with the chosen party and plays the battle.
/// </summary>
public class BattleTeam : MonoBehaviour
{
	public delegate void ReturnButtonHook();

	[SerializeField]
	private AssetBundleLoader loader;

	[SerializeField]
	private ColosseumEntrySelect selectEntry;

	[SerializeField]
	private ColosseumEntryShinou shinouEntry;

	[SerializeField]
	private BattleLoader battleLoader;

	private ColosseumData.EntryBootParam entryParam;

	private ColosseumEntryBase entry;

	private ReturnButtonHook returnHook;

	/// <summary>
	/// A select entry of the normal colosseum picks an opponent from the list; every other entry
	/// (random, and both entries of SHINOU) picks a battalion.
	/// </summary>
	public void OnStartScene(object param)
	{
		entryParam = param as ColosseumData.EntryBootParam;
		selectEntry.gameObject.SetActive(false);
		shinouEntry.gameObject.SetActive(false);
		if (entryParam.type == ColosseumData.ENTRYTYPE.SELECT && Colosseum.bootParam.mode != ColosseumData.MODE.SHINOU)
		{
			entry = selectEntry;
		}
		else
		{
			entry = shinouEntry;
		}
		entry.parent = this;
		entry.entryParam = entryParam;
		entry.gameObject.SetActive(true);

		ProtocolService.DefaultService request = entry.CreateRequest();
		request.onRecieveResponse += OnReceiveEntry;
		request.isLoading = false;
		ProtocolManager.Request(request);
		MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0f);
	}

	public void OnReceiveEntry(ProtocolService.ProtocolServiceBase service)
	{
		loader.Clear();
		entry.AddAssets(loader, service.responseObject.param);
		EventDelegate.Set(loader.onLoad, new EventDelegate.Callback(OnLoadAsset));
		loader.Load(true);
	}

	public void OnLoadAsset()
	{
		MonoSingleton<SceneManager>.instance.HideLoading(0f, false);
		entry.LoadAssets(loader);
	}

	/// <summary>
	/// While a hook is set the return button calls it instead of going back to the colosseum.
	/// </summary>
	public void SetReturnButtonHook(ReturnButtonHook hook)
	{
		returnHook = hook;
	}

	public void OnClickReturn()
	{
		if (returnHook != null)
		{
			returnHook();
			return;
		}
		MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.Colosseum, Colosseum.bootParam);
	}

	/// <summary>
	/// Starts a battle against the chosen opponent; pgid is the battalion, 0 for a single party.
	/// </summary>
	public void OnClickStartSelect(int pid, long uid, int type, int mainpid, int pgid)
	{
		ProtocolService.DefaultService request = new ProtocolService.DefaultService();
		request.url = "colosseum/battle/";
		request.onRecieveResponse += OnReceiveBattle;
		request.request.param.Add("evid", Colosseum.bootParam.eventID.ToString());
		request.request.param.Add("entry", ((int)entryParam.type).ToString());
		request.request.param.Add("pid", pid.ToString());
		request.request.param.Add("uid", uid.ToString());
		request.request.param.Add("type", type.ToString());
		request.request.param.Add("mainpid", mainpid.ToString());
		request.request.param.Add("pgid", pgid.ToString());
		request.request.param.Add("use", entryParam.useTotal.ToString());
		request.isLoading = false;
		ProtocolManager.Request(request);
		MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0f);
	}

	/// <summary>
	/// Starts a battle with the chosen battalion: against the event's top player for a select
	/// entry, against a random opponent otherwise.
	/// </summary>
	public void OnClickStartShinou(int pgid)
	{
		long uid = (entryParam.type == ColosseumData.ENTRYTYPE.SELECT) ? Colosseum.bootParam.uid : 0L;
		OnClickStartSelect(0, uid, 0, 0, pgid);
	}

	public void OnReceiveBattle(ProtocolService.ProtocolServiceBase service)
	{
		MonoSingleton<SceneManager>.instance.HideLoading(0f, false);
		object obj;
		if (service.responseObject.param.TryGetValue("battle", out obj) && obj != null)
		{
			battleLoader.BattleStart(new BattleData.BattleDirection(obj as IDictionary<string, object>));
		}
		else
		{
			OnBattleFinished();
		}
	}

	/// <summary>
	/// Sent up by the BattleLoader once the battle scene has closed.
	/// </summary>
	public void OnBattleFinished()
	{
		MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.Colosseum, Colosseum.bootParam);
	}
}
