using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The guild entry screen: it asks the server for the player's guild state; a player in a guild
/// goes on to the guild home with that reply, one without sees the search popup with the guilds
/// the server offers. Its popups load through the shared loader and build their rows from
/// guildPrefab; the scout count badge shows how many guilds have scouted the player.
/// </summary>
public class GuildEntry : MonoBehaviour
{
	public AssetBundleLoader loader;

	/// <summary>
	/// Row prefab of the guild lists (a GuildSearchList with a LongTap).
	/// </summary>
	public GameObject guildPrefab;

	[SerializeField]
	private GameObject popup;

	[SerializeField]
	private NoticeNumPrefab scoutNum;

	[SerializeField]
	private GuildPopupSearchList searchList;

	public BonusData.Loaders loaders;

	private void Awake()
	{
		loaders = new BonusData.Loaders(loader);
	}

	public void OnStartScene(object param)
	{
		ProtocolService.DefaultService service = new ProtocolService.DefaultService();
		service.url = "guild/";
		service.onRecieveResponse += OnReceiveEntry;
		service.isLoading = false;
		ProtocolManager.Request(service);
		MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0f);
	}

	/// <summary>
	/// A nonzero "status" means the player is in a guild: the reply is the guild home's start param.
	/// </summary>
	public void OnReceiveEntry(ProtocolService.ProtocolServiceBase service)
	{
		IDictionary<string, object> param = service.responseObject.param;
		object value;
		if (param.TryGetValue("status", out value) && int.Parse(value.ToString()) != 0)
		{
			MonoSingleton<SceneManager>.instance.ChangeScene(SceneId.GuildHome, param);
			return;
		}
		UpdateScoutCount(new GuildData.GuildEntryData(param).scoutCount);
		RequestSearch();
	}

	private void RequestSearch()
	{
		ProtocolService.DefaultService service = new ProtocolService.DefaultService();
		service.url = "guild/search/";
		service.onRecieveResponse += OnReceiveSearch;
		service.isLoading = false;
		ProtocolManager.Request(service);
	}

	public void OnReceiveSearch(ProtocolService.ProtocolServiceBase service)
	{
		MonoSingleton<SceneManager>.instance.HideLoading(0f, false);
		IDictionary<string, object> param = service.responseObject.param;
		object value;
		if (param.TryGetValue("guilds", out value))
		{
			popup.SetActive(true);
			searchList.gameObject.SetActive(true);
			searchList.Show(value, this);
		}
	}

	public void ClosePopup()
	{
		popup.SetActive(false);
	}

	public void UpdateScoutCount(int count)
	{
		scoutNum.Init(count);
	}
}
