using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The guild's event view. Opening it tells the owner OPEN (so the home hides its top contents)
/// and lists the events the server names (guild/event/) as GuildEventItem rows, their banners
/// loaded first; a row's event button goes to that event's scene. Its return button tells RETURN;
/// the owner then calls Hide.
/// </summary>
public class GuildHomeEvent : MonoBehaviour
{
	public enum EVENT
	{
		OPEN,
		RETURN
	}

	public delegate void OnEvent(EVENT ev);

	[SerializeField]
	private AssetBundleLoader loader;

	[SerializeField]
	private ImageLoader imageLoader;

	[SerializeField]
	private UIGrid grid;

	/// <summary>
	/// Row prefab: a GuildEventItem.
	/// </summary>
	[SerializeField]
	private GameObject itemPrefab;

	private OnEvent onEvent;

	private List<GuildEventItem.Data> events = new List<GuildEventItem.Data>();

	public void Show(OnEvent onEvent)
	{
		this.onEvent = onEvent;
		gameObject.SetActive(true);
		if (onEvent != null)
		{
			onEvent(EVENT.OPEN);
		}
		ProtocolService.DefaultService service = new ProtocolService.DefaultService();
		service.url = "guild/event/";
		service.onRecieveResponse += OnReceiveEvent;
		service.isLoading = false;
		ProtocolManager.Request(service);
		MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0f);
	}

	/// <summary>
	/// Each event queues its banner on the loader as it is read; the last row has no bottom line.
	/// </summary>
	private void OnReceiveEvent(ProtocolService.ProtocolServiceBase service)
	{
		loader.Clear();
		events.Clear();
		object value;
		if (service.responseObject.param.TryGetValue("events", out value))
		{
			events = (value as object[]).Select(o => new GuildEventItem.Data(loader, o as IDictionary<string, object>)).ToList();
		}
		if (0 < events.Count)
		{
			events.Last().hideBorder = true;
		}
		EventDelegate.Set(loader.onLoad, OnLoadAsset);
		loader.Load(true);
	}

	private void OnLoadAsset()
	{
		MonoSingleton<SceneManager>.instance.HideLoading(0f, false);
		NGUITools.DestroyChildren(grid.transform);
		foreach (GuildEventItem.Data data in events)
		{
			GuildEventItem item = NGUITools.AddChild(grid.gameObject, itemPrefab).GetComponent<GuildEventItem>();
			item.Init(loader, imageLoader, data);
			item.onTapEvent = OnTapEvent;
		}
		grid.Reposition();
	}

	private void OnTapEvent(GuildEventItem.Data data)
	{
		data.ChangeEventScene();
	}

	public void Hide()
	{
		gameObject.SetActive(false);
	}

	public void OnClickReturn()
	{
		if (onEvent != null)
		{
			onEvent(EVENT.RETURN);
		}
	}
}
