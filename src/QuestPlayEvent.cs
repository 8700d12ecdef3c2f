using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The stops on the quest field. While the party walks towards the next stop its outcome is asked
/// for in advance (AdvanceRequest); on arrival (StartEvent) a battle stop first reports
/// onBattleReady and plays the battle once the screen calls BattleStart, and every stop ends with
/// onEndEvent. A lost battle ends the quest through onRetire.
/// </summary>
public class QuestPlayEvent : MonoBehaviour
{
	public delegate void OnBattleReadyCallback(QuestData.PlayEvent ev);
	public delegate void OnEndEventCallback(bool boss, QuestData.PlayEvent ev);
	public delegate void OnEndBattleCallback();
	public delegate void OnRetireCallback();

	public BattleLoader battleLoader;

	[HideInInspector] public OnBattleReadyCallback onBattleReady;
	[HideInInspector] public OnEndEventCallback onEndEvent;
	[HideInInspector] public OnEndBattleCallback onEndBattle;
	[HideInInspector] public OnRetireCallback onRetire;

	public SpineUtility.SpineAsset TreasureBoxAsset { get; private set; }

	// Outcomes received, by event id; a battle stop also has its battle.
	private HashSet<int> received = new HashSet<int>();
	private Dictionary<int, BattleData.BattleDirection> battles = new Dictionary<int, BattleData.BattleDirection>();

	private QuestData.PlayEvent current;
	private bool isBoss;
	private bool waiting;

	public void AddAssets(AssetBundleLoader loader)
	{
		loader.Add("quest/treasure_box");
	}

	public void LoadAssets(AssetBundleLoader loader)
	{
		TreasureBoxAsset = SpineUtility.Load(new SpineUtility.SpineAssetDirect("quest/treasure_box", "motion"), loader);
	}

	/// <summary>
	/// Asks the outcome of the stop with the party order in ev.cids.
	/// </summary>
	public void AdvanceRequest(QuestData.PlayEvent ev)
	{
		ProtocolService.DefaultService service = new ProtocolService.DefaultService();
		service.url = "quest/play/next/";
		if (ev.cids != null)
		{
			service.request.param.Add("cids", ev.cids);
		}
		service.onRecieveResponse += response => OnReceiveAdvance(ev, response);
		service.isLoading = false;
		ProtocolManager.Request(service);
	}

	private void OnReceiveAdvance(QuestData.PlayEvent ev, ProtocolService.ProtocolServiceBase service)
	{
		IDictionary<string, object> param = service.responseObject.param;
		object obj;
		if (param.TryGetValue("quest_info", out obj))
		{
			ev.info = new QuestData.QuestInfo(obj as IDictionary<string, object>);
		}
		if (param.TryGetValue("party", out obj))
		{	// party:int/次のパーティ番号
			ev.nextPid = int.Parse(obj.ToString());
		}
		if (param.TryGetValue("changed_item", out obj))
		{	// changed_item:int/道具を消費した
			ev.changedItem = int.Parse(obj.ToString()) != 0;
		}
		if (param.TryGetValue("battle", out obj))
		{
			battles[ev.id] = new BattleData.BattleDirection(obj as IDictionary<string, object>);
		}
		received.Add(ev.id);

		if (waiting && current == ev)
		{
			Run();
		}
	}

	/// <summary>
	/// The party has reached the stop; it runs as soon as its outcome is known.
	/// </summary>
	public void StartEvent(bool boss, QuestData.PlayEvent ev)
	{
		current = ev;
		isBoss = boss;
		if (received.Contains(ev.id))
		{
			Run();
		}
		else
		{
			waiting = true;
			MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT);
		}
	}

	/// <summary>
	/// The stop the quest was left at when it is resumed: its outcome is asked again.
	/// </summary>
	public void RestartEvent(bool boss, QuestData.PlayEvent ev, QuestData.Play playData)
	{
		received.Remove(ev.id);
		AdvanceRequest(ev);
		StartEvent(boss, ev);
	}

	private void Run()
	{
		if (waiting)
		{
			waiting = false;
			MonoSingleton<SceneManager>.instance.HideLoading();
		}
		if (current.type == QuestData.EVENTTYPE.BATTLE && battles.ContainsKey(current.id))
		{
			if (onBattleReady != null)
			{
				onBattleReady(current);
			}
		}
		else if (onEndEvent != null)
		{
			onEndEvent(isBoss, current);
		}
	}

	/// <summary>
	/// Plays the battle of the current stop.
	/// </summary>
	public void BattleStart()
	{
		battleLoader.BattleStart(battles[current.id]);
	}

	// BattleLoader's report that the battle is over.
	void OnBattleFinished(QuestRetryParam param)
	{
		BattleData.BattleDirection direction = battles[current.id];
		if (onEndBattle != null)
		{
			onEndBattle();
		}
		if (direction.result == BattleData.BattleResult.TypeLose)
		{
			if (onRetire != null)
			{
				onRetire();
			}
		}
		else if (onEndEvent != null)
		{
			onEndEvent(isBoss, current);
		}
	}
}
