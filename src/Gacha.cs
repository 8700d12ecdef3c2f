using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Gacha top scene: the draws on offer ("gacha/"), one GachaListItem each, and the stamp card a
/// draw's sheet opens.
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

	private GachaData.GachaTopData topData;
	private List<GachaListItem> items = new List<GachaListItem>();

	void Awake()
	{
		main.gameObject.SetActive(false);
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
			GachaListItem item = NGUITools.AddChild(table.gameObject, itemPrefab).GetComponent<GachaListItem>();
			item.Init(i, i, topData.gachaList[i], null, null, imageLoader, loader);
			item.onClickStamp = stamp.Show;
			items.Add(item);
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
}
