using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The guild entry screen (for a player without a guild): it opens on the search popup with the
/// guilds the server offers. Its popups load through the shared loader and build their rows from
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
		service.url = "guild/search/";
		service.onRecieveResponse += OnReceiveSearch;
		service.isLoading = false;
		ProtocolManager.Request(service);
		MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0f);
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
