using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Gacha top scene: the draws on offer ("gacha/"), one GachaListItem each, the stamp card a
/// draw's sheet opens, the confirmation a draw may ask for, and the result of a draw.
/// </summary>
public class Gacha : MonoBehaviour
{
	[SerializeField]
	private AssetBundleLoader loader;
	[SerializeField]
	private ImageLoader imageLoader;
	[SerializeField]
	private GameObject main;
	[SerializeField]
	private UITexture bgTexture;
	[SerializeField]
	private UITable table;
	[SerializeField]
	private GameObject itemPrefab;
	[SerializeField]
	private GachaStamp stamp;
	[SerializeField]
	private GachaResult result;
	[SerializeField]
	private ConfirmPopup confirmPopup;

	private GachaData.GachaTopData topData;
	private List<GachaListItem> items = new List<GachaListItem>();
	private BonusData.Loaders loaders;

	void Awake()
	{
		main.gameObject.SetActive(false);
		loaders = new BonusData.Loaders(loader);
		result.onFinished = OnFinishedResult;
		confirmPopup.Hide();
	}

	public void OnStartScene(object param)
	{
		ProtocolService.DefaultService request = new ProtocolService.DefaultService();
		request.url = "gacha/";
		request.onRecieveResponse += OnReceive;
		request.isLoading = false;
		ProtocolManager.Request(request);

		MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0.0f);
	}

	private void OnReceive(ProtocolService.ProtocolServiceBase service)
	{
		topData = new GachaData.GachaTopData(service.responseObject.param);

		// Each item queues its banner on the loader; OnLoadAsset hands the loaded bundles back.
		loader.Clear();
		for (int i = 0; i < topData.gachaList.Count; i++)
		{
			// After a draw the list is read again and its items are reused.
			GachaListItem item = i < items.Count ? items[i] : NGUITools.AddChild(table.gameObject, itemPrefab).GetComponent<GachaListItem>();
			item.Init(i, i, topData.gachaList[i], null, OnExecute, imageLoader, loader);
			item.onClickStamp = stamp.Show;
			if (i == items.Count) items.Add(item);
		}
		loader.Add(Commons.AssetBundleNameUtility.GetBackGroundTexture(topData.bgTextureId, topData.collaboId));
		EventDelegate.Set(loader.onLoad, OnLoadAsset);
		loader.Load(true);
	}

	private void OnLoadAsset()
	{
		bgTexture.mainTexture = loader.LoadObject(Commons.AssetBundleNameUtility.GetBackGroundTexture(topData.bgTextureId, topData.collaboId), "bg.png") as Texture2D;
		foreach (GachaListItem item in items)
		{
			item.OnLoadAsset(loader, imageLoader);
		}
		table.Reposition();
		main.SetActive(true);

		MonoSingleton<SceneManager>.instance.HideLoading(0.0f, false);
	}

	/// <summary>
	/// A draw button's table: a gacha that asks for it ("preconfirm") is confirmed first.
	/// </summary>
	private void OnExecute(GachaData.GachaTable data)
	{
		if (data.gacha.isPreConfirm)
		{
			confirmPopup.onClickYes = () => { Execute(data); return true; };
			confirmPopup.Show();
			return;
		}
		Execute(data);
	}

	/// <summary>
	/// Sends the draw, then shows the cards and bonus of the reply. The reply's "player" updates the
	/// player's currencies (ApplicationManager).
	/// </summary>
	private void Execute(GachaData.GachaTable data)
	{
		// The first commit names no URL for the draw: "gacha/exec/", as shop/luckybox/exec/.
		ProtocolService.DefaultService request = new ProtocolService.DefaultService();
		request.url = "gacha/exec/";
		request.request.param.Add("gid", data.gid);
		request.request.param.Add("tid", data.tid);
		request.request.param.Add("num", data.count);
		request.onRecieveResponse += (ProtocolService.ProtocolServiceBase service) =>
		{
			result.AddAssets(data.gachaType, loaders, service.responseObject.param);
			EventDelegate.Set(loader.onLoad, OnLoadResult);
			loader.Load(true);
		};
		request.isLoading = false;
		ProtocolManager.Request(request);

		MonoSingleton<SceneManager>.instance.ShowLoading(true, Loading.TYPE.CONNECT, 0.0f);
	}

	private void OnLoadResult()
	{
		result.OnLoadAssets(topData, loaders);
		result.Show();

		MonoSingleton<SceneManager>.instance.HideLoading(0.0f, false);
	}

	/// <summary>Back to the list, read again for the tickets held and the draws' counts.</summary>
	private void OnFinishedResult()
	{
		result.Hide();
		OnStartScene(null);
	}
}
