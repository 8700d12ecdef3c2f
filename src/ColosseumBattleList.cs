using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Full-screen list of colosseum battles: the player's history, or the battles picked as movies.
/// </summary>
public class ColosseumBattleList : MonoBehaviour
{
	public enum TYPE
	{
		BATTLE,
		HISTORY,
		MOVIE,
	}

	[SerializeField]
	private AssetBundleLoader loader;

	[SerializeField]
	private UIScrollView scrollView;

	[SerializeField]
	private UIGrid grid;

	[SerializeField]
	private GameObject itemPrefab;

	[SerializeField]
	private UILabel titleLabel;

	private ColosseumData.MyData myData;

	private TYPE type;

	private EventDelegate.Callback onClose;

	private CharacterIconAsset iconAsset;

	private List<ColosseumData.HistoryData> list = new List<ColosseumData.HistoryData>();

	public void Init(ColosseumData.MyData data)
	{
		myData = data;
	}

	/// <summary>
	/// Shows the list and requests it for the event (0 for the normal colosseum); the rows are
	/// built once their icons have loaded. onClose runs when the list is closed.
	/// </summary>
	public void Show(TYPE type, int evid, bool shinou, EventDelegate.Callback onClose)
	{
		this.type = type;
		this.onClose = onClose;
		// The list's own loader loads the icons, so the list is shown from the start.
		gameObject.SetActive(true);
		ProtocolService.DefaultService request = new ProtocolService.DefaultService();
		request.url = (type == TYPE.MOVIE) ? "colosseum/movie/" : "colosseum/history/";
		request.onRecieveResponse += OnReceiveProtocol;
		request.request.param.Add("evid", evid.ToString());
		request.isLoading = false;
		ProtocolManager.Request(request);
		MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0f);
	}

	public void OnReceiveProtocol(ProtocolService.ProtocolServiceBase service)
	{
		loader.Clear();
		if (iconAsset == null)
		{
			iconAsset = new CharacterIconAsset(loader);
		}
		list.Clear();
		object obj;
		if (service.responseObject.param.TryGetValue("list", out obj))
		{
			foreach (object o in obj as object[])
			{
				list.Add(new ColosseumData.HistoryData(iconAsset, o as IDictionary<string, object>));
			}
		}
		EventDelegate.Set(loader.onLoad, new EventDelegate.Callback(OnLoadAsset));
		loader.Load(true);
	}

	public void OnLoadAsset()
	{
		MonoSingleton<SceneManager>.instance.HideLoading(0f, false);
		titleLabel.text = Localization.Get((type == TYPE.MOVIE) ? "BTL_MOVIE" : "BTL_HISTORY");
		NGUITools.DestroyChildren(grid.transform);
		foreach (var data in list)
		{
			ColosseumHistoryItem item = NGUITools.AddChild(grid.gameObject, itemPrefab).GetComponent<ColosseumHistoryItem>();
			item.asset = iconAsset;
			// type is set before data, since the data setter reads it.
			item.type = type;
			item.data = data;
		}
		grid.Reposition();
		scrollView.ResetPosition();
	}

	public void OnClickClose()
	{
		gameObject.SetActive(false);
		if (onClose != null)
		{
			onClose();
		}
	}
}
